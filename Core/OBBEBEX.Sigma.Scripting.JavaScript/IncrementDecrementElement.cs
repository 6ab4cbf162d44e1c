/*
 * Evaluates the four ++ and -- forms on a variable: it reads the variable, converts the value to
 * int, writes the changed number back through Assign, and returns the old value for postfix forms
 * or the new value for prefix forms. Any other rule id returns null without touching the variable.
 */
using System;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Unary expression element
    /// </summary>
    public class IncrementDecrementElement : JavaScriptElement
    {
        public IncrementDecrementElement(Token token) : base(token)
        {
        }

        public override object Evaluate(IContext context, object input)
        {
            object value = null;
            NonterminalToken t = Token as NonterminalToken;
            switch (t.Rule.Id)
            {
                case (int) JavaScriptConstants.Rule_IncrementDecrementElement1_Id_Plus:
                {
                    var variableElement =
                        t.Tokens[0].UserObject as JavaScriptElement;
                    value = variableElement.Evaluate(context, input);
                    // Convert.ToInt32 turns null into 0 and rounds fractions to the nearest
                    // integer with ties to even, so 2.5 becomes 2 and the stored result is always
                    // an int.
                    int number = Convert.ToInt32(value);
                    // Postfix: with x = 5, x++ returns 5 and assigns 6.
                    value = number++;
                    variableElement.Assign(context, number);
                }
                    break;
                case (int) JavaScriptConstants.Rule_IncrementDecrementElement1_Id_Dash:
                {
                    var variableElement =
                        t.Tokens[0].UserObject as JavaScriptElement;
                    value = variableElement.Evaluate(context, input);
                    int number = Convert.ToInt32(value);
                    // With x = 5, x-- returns 5 and assigns 4.
                    value = number--;
                    variableElement.Assign(context, number);
                }
                    break;
                case (int) JavaScriptConstants.Rule_IncrementDecrementElement_Plus_Plus_Id:
                {
                    // Prefix forms have the operator first, so the variable is token 1 instead of
                    // 0.
                    var variableElement =
                        t.Tokens[1].UserObject as JavaScriptElement;
                    value = variableElement.Evaluate(context, input);
                    int number = Convert.ToInt32(value);
                    // Prefix: with x = 5, ++x returns and assigns 6.
                    value = ++number;
                    variableElement.Assign(context, number);

                    break;
                }
                case (int) JavaScriptConstants.Rule_IncrementDecrementElement_Dash_Dash_Id:
                {
                    var variableElement =
                        t.Tokens[1].UserObject as JavaScriptElement;
                    value = variableElement.Evaluate(context, input);
                    int number = Convert.ToInt32(value);
                    // With x = 5, --x returns and assigns 4.
                    value = --number;
                    variableElement.Assign(context, number);
                }
                    break;
            }
            return value;
        }
    }
}
