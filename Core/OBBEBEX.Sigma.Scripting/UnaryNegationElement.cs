using System;
using System.Reflection;
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    public class UnaryNegationElement : JavaScriptElement
    {
        public UnaryNegationElement(Token token) : base(token) {}

        /// <summary>
        /// Reduce the operation to a single result
        /// </summary>
        /// <returns>The new expression or result.</returns>
        public override object Evaluate(IContext context, object input)
        {
            object obj;
            NonterminalToken nToken = Token as NonterminalToken;
            obj = (nToken.Tokens[1].UserObject as JavaScriptElement).Evaluate(context, input);
            // Only double, int, long and float are negated directly; other numeric types such as
            // decimal fall through to the operator lookup.
            if (obj is Double)
                    obj = -((double) obj);
            else if (obj is int)
                    obj = -((int)obj);
            else if (obj is long)
                    obj = -((long)obj);
            else if (obj is float)
                    obj = -((float)obj);
            else
            {
                // Try and calculate by looking for op_UnaryNegation method.
                var type = obj.GetType();
                // A type without a unary minus operator is returned unchanged rather than raising
                // an error.
                var negateMethod = type.GetRuntimeMethod("op_UnaryNegation", new Type[]{type});
                if(negateMethod != null)
                    obj = negateMethod.Invoke(null, new[]{obj});
            }
            return obj;
        }
    }
}
