using System;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Constant literal element like string, number, true, false and null.
    /// Strings are processes for Unicode-in-C#-string (\uXXXXXXXX \UXXXXXXXX)
    /// escape sequence processing.
    /// </summary>
    public class LiteralElement : JavaScriptElement
    {
        private object _literal;
        
        public LiteralElement(Token token) : base(token)
        {
            // Unquoting is enabled before Literal is set, so the second constructor always
            // unescapes string literals.
            UnQuoteStringLiteral = true;
        }

        public LiteralElement(Token token, object literal) : base(token)
        {
            UnQuoteStringLiteral = true;
            Literal = literal;
        }

        public bool UnQuoteStringLiteral { get; set; }

        public override object Evaluate(IContext context, object input)
        {
            return _literal;
        }

        public override Type ComputeType(IScope scope, Type inputType)
        {
            // A null literal has no runtime type, so it is typed as object.
            return _literal != null ? _literal.GetType() : typeof(object);
        }

        public object Literal
        {
            get { return _literal; }
            // Only strings are unescaped, and only while UnQuoteStringLiteral is true; turning it
            // off later does not restore a value already stored.
            set
            {
                var s = value as string;
                if (s != null && this.UnQuoteStringLiteral)
                {
                    _literal = EscapeSequenceHelper.Unescape(s);
                }
                else _literal = value;
            }
        }

    }
}
