/*
 * Evaluates a prefix unary operator. Evaluate computes the operand, which is the second child of
 * the parsed token, anew on each call. It then applies logical not, which demands a bool, or
 * negation, which _Minus handles by numeric type.
 */
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class UnaryOperatorElement : PredicateElement
    {
        private UnaryOperator _operator;
        internal UnaryOperatorElement(Token token, UnaryOperator op)
            : base(token)
        {
            _operator = op;
        }

        internal UnaryOperator Operator
        {
            get
            {
                return _operator;
            }
        }

        public override object Evaluate(IContext context, object input)
        {
            var retVal = default(object);
            var token = this.Token as NonterminalToken;
            var operand = token.Tokens[1].UserObject as JavaScriptElement;
            var value = operand.Evaluate(context, input);
            // Any operator other than Not and Minus throws, so each new UnaryOperator member needs
            // its own case here.
            switch (_operator)
            {
                case UnaryOperator.Not:
                {
                    // There is no truthiness conversion: 0 or null is not accepted as false, and a
                    // non-bool operand is logged and raised as an exception.
                    if (value is bool)
                    {
                        retVal = !(bool)value;
                    }
                    else
                    {
                        var message = string.Format("Expression {0} does not evaluate to a boolean", operand.Expression);
                        LogUtility.Error(message);
                        throw new Exception(message); 
                    }

                    break;
                }

                case UnaryOperator.Minus:
                    retVal = _Minus(value);
                    break;

                default:
                    throw new Exception("Unknown operator used");
            }

            return retVal;
        }

        /// <summary>
        /// Negates a numeric value and keeps its type where handled: 2.5 gives -2.5, 5L gives -5L,
        /// and other integral values are unboxed as int, so 7 gives -7. Null and non-numeric values
        /// throw.
        /// </summary>
        protected static object _Minus(object val)
        {
            if (val == null)
            {
                throw new Exception("Null reference used in unary operation. ");
            }

            var retVal = default(object);

            if (ScriptElement._IsNumeric(val))
            {
                if (val is double)
                {
                    retVal = -(double)val;
                }
                else if (ScriptElement._IsIntegral(val))
                {
                    if (val is long)
                    {
                        retVal = -(long)val;
                    }
                    else
                    {
                        retVal = -(int)val;
                    }
                }
            }
            else
            {
                throw new Exception("Unable to negate values of type " + val.GetType().Name);
            }

            return retVal;
        }
       
    }
}
