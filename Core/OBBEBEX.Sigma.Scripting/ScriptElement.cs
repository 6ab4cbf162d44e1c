using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting
{
    /// <summary>
    /// An element of a parsed script: the object built for one token (a terminal or a grammar
    /// reduction). Without an override a reduction evaluates its sub-elements in order and gives
    /// the last result, so a pass-through rule gives the value of its only child; a terminal gives
    /// its text.
    /// </summary>
    public class ScriptElement
    {
        public ScriptElement(Token token)
        {
            Token = token;
        }

        public Token Token { get; }

        /// <summary>Zero-based place in the script.</summary>
        public Location ElementLocation => Token.Location;

        /// <summary>One-based line.</summary>
        public int LineNo => ElementLocation.LineNr + 1;

        /// <summary>One-based column.</summary>
        public int ColumnNo => ElementLocation.ColumnNr + 1;

        /// <summary>The script text of the element.</summary>
        public string Expression => Token.Text;

        /// <summary>Elements of the child tokens (null for a terminal).</summary>
        public IEnumerable<ScriptElement> SubElements
        {
            get
            {
                if (Token is NonterminalToken nt)
                    foreach (var t in nt.Tokens)
                        if (t.UserObject is ScriptElement e)
                            yield return e;
            }
        }

        public ScriptElement GetSubElement(int index) =>
            Token is NonterminalToken nt && index < nt.Tokens.Length ? nt.Tokens[index].UserObject as ScriptElement : null;

        /// <summary>
        /// Adds this element and its descendants that match, in script order: a match before its
        /// sub-elements, or after them with childrenFirst (so that the last match found is the
        /// outermost). Below a match the search goes on only when recursive.
        /// </summary>
        public void FindElements(IList<ScriptElement> elements, Func<ScriptElement, bool> predicate, bool recursive = false, bool childrenFirst = false)
        {
            bool match = predicate(this);
            if (match && !childrenFirst)
                elements.Add(this);
            if (!match || recursive)
                foreach (var e in SubElements)
                    e.FindElements(elements, predicate, recursive, childrenFirst);
            if (match && childrenFirst)
                elements.Add(this);
        }

        public virtual object Evaluate(IContext context, object input)
        {
            if (!(Token is NonterminalToken))
                return Token.Text;
            var subElements = SubElements.ToList();
            if (subElements.Count == 1)
                return subElements[0].Evaluate(context, input);
            object result = null;
            foreach (var e in subElements)
                if (!_IsPlainTerminal(e))
                    result = e.Evaluate(context, input);
            return result;
        }

        /// <summary>Assigns through a pass-through rule to its only sub-element.</summary>
        public virtual void Assign(IContext context, object input)
        {
            var only = _OnlyReduction();
            if (only == null)
                throw new ScriptException($"Expression {Expression} can not be assigned. Line {LineNo}, column {ColumnNo}", LineNo, ColumnNo);
            only.Assign(context, input);
        }

        public virtual void EvaluateLiteral(IContext context, ref StringBuilder input)
        {
            if (!(Token is NonterminalToken))
            {
                input.Append(Token.Text);
                return;
            }
            bool first = true;
            foreach (var e in SubElements)
            {
                if (!first)
                    input.Append(' ');
                e.EvaluateLiteral(context, ref input);
                first = false;
            }
        }

        public string ComputeLiteralValue(IContext context)
        {
            var sb = new StringBuilder();
            EvaluateLiteral(context, ref sb);
            return sb.ToString();
        }

        public virtual Type ComputeType(IScope scope, Type inputType)
        {
            var only = _OnlyReduction();
            return only?.ComputeType(scope, inputType);
        }

        /// <summary>Writes the element back as script text.</summary>
        public virtual void ToScript(ScriptBuilder scriptBuilder)
        {
            if (!(Token is NonterminalToken))
            {
                scriptBuilder.Append(Token.Text);
                return;
            }
            bool first = true;
            foreach (var e in SubElements)
            {
                if (!first)
                    scriptBuilder.Append(" ");
                e.ToScript(scriptBuilder);
                first = false;
            }
        }

        public virtual void CollectVariables(IList<string> variableList)
        {
            foreach (var e in SubElements)
                e.CollectVariables(variableList);
        }

        public override string ToString() => Expression;

        private ScriptElement _OnlyReduction()
        {
            ScriptElement only = null;
            foreach (var e in SubElements)
            {
                if (_IsPlainTerminal(e))
                    continue;
                if (only != null)
                    return null;
                only = e;
            }
            return only;
        }

        /// <summary>A keyword, punctuation or name token with no element class of its own.</summary>
        private static bool _IsPlainTerminal(ScriptElement e) =>
            e.Token is TerminalToken && (e.GetType() == typeof(ScriptElement) || e.GetType().BaseType == typeof(ScriptElement));

        protected internal static bool _IsNumeric(object value) =>
            value is double || value is float || value is decimal || _IsIntegral(value);

        protected internal static bool _IsIntegral(object value) =>
            value is int || value is long || value is short || value is byte || value is sbyte || value is uint || value is ulong || value is ushort;

        protected static object NegateNumericValue(object value)
        {
            switch (value)
            {
                case int i: return -i;
                case long l: return -l;
                case float f: return -f;
                case decimal m: return -m;
                default: return -Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
