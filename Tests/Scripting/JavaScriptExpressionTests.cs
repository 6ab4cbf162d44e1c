using OBBEBEX.Sigma.Scripting;
using OBBEBEX.Sigma.Scripting.JavaScript;
using Xunit;

namespace Tests.Scripting
{
    public class JavaScriptExpressionTests
    {
        private static object Run(string script, JavaScriptExecutionContext context = null, IEnumerable<string> namespaces = null)
        {
            var expression = new JavaScriptExpression(namespaces ?? new[] { "System", "System.Text" });
            expression.Parse(script);
            return expression.Evaluate(context ?? new JavaScriptExecutionContext());
        }

        [Fact]
        public void EvaluatesVariablesStatementsAndFunctions()
        {
            var context = new JavaScriptExecutionContext();
            var result = Run(@"
                var a = 2 + 3 * 4, b = (2 + 3) * 4;
                var total = 0;
                for (var i = 0; i < 5; i++) { if (i == 3) continue; total += i; }
                var n = 0;
                while (true) { n = n + 1; if (n >= 4) break; }
                do { n = n - 1; } while (n > 2);
                var sum = 0;
                for (var x in list) sum = sum + x;
                function add(p, q) { return p + q; }
                var twice = function (v) { return v * 2; };
                var o = { name: 'box', size: add(1, 2) };
                if (a > b) a = 0; else a = twice(a);
                a + b + total + n + sum + o.size;", context.With("list", new List<int> { 1, 2, 3 }));
            Assert.Equal(28 + 20 + 7 + 2 + 6 + 3, result);
            Assert.Equal("box", ((JsonObject)context.GetValue("o")).GetProperty("name"));
        }

        [Fact]
        public void CreatesClrObjectsAndCallsTheirMethods()
        {
            var result = Run("var sb = new StringBuilder('a') => { Append('b'); }; sb.Append(Math.Max(2, 7)); sb.Append('!').ToString().Length + System.Math.Abs(-1)");
            Assert.Equal(5, result);
        }

        [Theory]
        [InlineData("var n = 0; if ('yes') n = 1; n", 1)]
        [InlineData("var n = 0; for (var i = 0; ; i++) { n = i; if (i == 3) break; } n", 3)]
        [InlineData("-Convert.ToInt64(5)", -5L)]
        [InlineData("isNull(null)", true)]
        [InlineData("var e = new Exception('m') => { HelpLink = 'a'; HelpLink = null; }; e.HelpLink == null", true)]
        public void ConditionsLoopsNegationAndNullArguments(string script, object expected)
        {
            Assert.Equal(expected, Run(script, new JavaScriptExecutionContext().With("isNull", new Func<object, bool>(o => o == null))));
        }

        [Fact]
        public void AssigningADeclaredVariableKeepsItsDeclaredType()
        {
            var context = new JavaScriptExecutionContext();
            context.DeclareVariable("d", "Double");

            Run("d = 2.5;", context);

            Assert.Equal(2.5, context.GetValue("d"));
            Assert.Equal("Double", context.VariableDeclarations["d"].VarTypeName);
        }

        [Fact]
        public void MinusTimesAndDivideAssignmentsComputeWithTheVariable()
        {
            Assert.Equal(7.5, Run("var a = 10; a -= 4; a *= 5; a /= 4; a"));
        }

        [Fact]
        public void StaticClrMethodOfDoublesTakesIntegerArguments()
        {
            Assert.Equal(5.0, Run("Math.Sqrt(25)"));
        }
    }

    public class ScriptTextAndErrorTests
    {
        [Fact]
        public void QuantitiesWithUnitsAdd()
        {
            var expression = new JavaScriptExpression { QuantityProvider = new UnitQuantityProvider() };
            expression.Parse("var d = 5 m + 20 cm; d / 2 cm");

            Assert.Equal(260.0, (double)expression.Evaluate(new JavaScriptExecutionContext()), 9);
        }

        [Fact]
        public void ToScriptGivesTextThatParsesToTheSameResult()
        {
            const string script = "function f(a, b) { if (a > b) return a - b; else return b; } var s = 0; for (var i = 0; i < 4; i++) s += f(i, 1); s * 2";
            var first = new JavaScriptExpression();
            first.Parse(script);
            var builder = new OBBEBEX.Sigma.Scripting.Core.ScriptBuilder();
            first.ExpressionTree.ToScript(builder);

            var second = new JavaScriptExpression();
            second.Parse(builder.ToString());

            Assert.Equal(first.Evaluate(new JavaScriptExecutionContext()), second.Evaluate(new JavaScriptExecutionContext()));
            Assert.Equal(10, second.Evaluate(new JavaScriptExecutionContext()));
        }

        [Fact]
        public void SyntaxAndRuntimeErrorsRaiseScriptExceptionWithPlace()
        {
            var expression = new JavaScriptExpression();
            var syntax = Assert.Throws<ScriptException>(() => expression.Parse("var a = 1;\nvar b = (a + ;"));
            Assert.Equal((2, 14), (syntax.Line, syntax.Column));

            expression.Parse("var a = 1;\n  a = missing + 1;");
            var runtime = Assert.Throws<ScriptException>(() => expression.Evaluate(new JavaScriptExecutionContext()));
            Assert.Equal((2, 7), (runtime.Line, runtime.Column));
        }

        [Fact]
        public void AbortScriptExceptionStopsARunningScript()
        {
            var context = new JavaScriptExecutionContext();
            var expression = new JavaScriptExpression();
            expression.Parse("var n = 0;\nwhile (true) { n = n + 1; }");
            expression.NotifyBeforeStatementExecute((statement, line) =>
                context.HasVariable("n") && (int)context.GetValue("n") >= 3 ? throw new AbortScriptException("stopped", line, 0) : true);

            var abort = Assert.Throws<AbortScriptException>(() => expression.Evaluate(context));

            Assert.Equal(2, abort.Line);
            Assert.Equal(3, context.GetValue("n"));
        }

        /// <summary>Units and their arithmetic as the workspace's quantity provider (025) gives them.</summary>
        private class UnitQuantityProvider : OBBEBEX.Sigma.Scripting.Core.IScriptableQuantityProvider
        {
            public object FindUnit(string unit) => QuantityTypes.UnitProvider.Default.GetUnit(unit);
            public object Scale(object q, double f) => f * (dynamic)q;
            public object Multiply(object q1, object q2) => (dynamic)q1 * (dynamic)q2;
            public object Divide(object q1, object q2) => (dynamic)q1 / (dynamic)q2;
            public object Pow(object q, int n) => throw new NotSupportedException();
        }
    }

    internal static class ContextExtensions
    {
        public static JavaScriptExecutionContext With(this JavaScriptExecutionContext context, string name, object value)
        {
            context.BindVariable(name, value);
            return context;
        }
    }
}
