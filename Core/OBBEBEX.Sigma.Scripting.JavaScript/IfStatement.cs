using System;
using System.Linq.Expressions;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// If Statement
    /// </summary>
    public class IfStatement : JavaScriptElement
    {
        public IfStatement(Token token) : base(token)
        {
            // Condition and Then are at fixed token positions for both rules; only the else form
            // adds token 6.
            NonterminalToken t = Token as NonterminalToken;
            // Condition:
            Condition = t.Tokens[2].UserObject as JavaScriptElement;
            // Then, Else
            Then = t.Tokens[4].UserObject as JavaScriptElement;
            switch (t.Rule.Id)
            {
                case (int) JavaScriptConstants.Rule_IfStatement_If_Lparen_Rparen_Else:
                    break;
                case (int) JavaScriptConstants.Rule_IfStatement_If_Lparen_Rparen_Else2:
                    Else = t.Tokens[6].UserObject as JavaScriptElement;
                    break;
            }
        }

        public override object Evaluate(IContext context, object input)
        {
            object result = null;
            NonterminalToken t = Token as NonterminalToken;
            // Evaluate re-reads Condition and Then from the token and stores them again, so the
            // properties reflect the parse tree after each run.
            var ifCondition =
                Condition = t.Tokens[2].UserObject as JavaScriptElement;
            var thenBlock =
                Then = t.Tokens[4].UserObject as JavaScriptElement;
            // Condition is evaluated with null input, not the caller's input.
            result = ifCondition.Evaluate(context, result);
            // Null is false and nonzero numbers are true; "true"/"false" strings keep their value,
            // other strings are true when non-empty, and other objects are true.
            if (IsTruthy(result))
            {
                result = thenBlock.Evaluate(context, input);
            }
            else
            {
                switch (t.Rule.Id)
                {
                    // For the rule without else, a false condition returns the condition's value
                    // instead of null.
                    case (int) JavaScriptConstants.Rule_IfStatement_If_Lparen_Rparen_Else:
                        break;
                    case (int) JavaScriptConstants.Rule_IfStatement_If_Lparen_Rparen_Else2:
                        result = Else.Evaluate(context, input);
                        break;
                }
            }
            return result;
        }

        private static bool IsTruthy(object value)
        {
            if (value == null) return false;
            string s = value as string;
            if (s != null)
            {
                bool parsed;
                return bool.TryParse(s, out parsed) ? parsed : s.Length > 0;
            }
            try
            {
                return Convert.ToBoolean(value);
            }
            catch (InvalidCastException)
            {
                return true;
            }
        }

        /// <summary>
        /// Boolean condition for if evaluation
        /// </summary>
        public JavaScriptElement Condition { get; internal set; }

        /// <summary>
        /// If Condition is true, 'Then' statement is evaluated
        /// </summary>
        public JavaScriptElement Then { get; internal set; }

        /// <summary>
        /// If Condition is false, 'Else' statement is evaluated.
        /// Else element can be empty (not supplied).
        /// </summary>
        public JavaScriptElement Else { get; internal set; }
    }
}
