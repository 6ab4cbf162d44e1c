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
