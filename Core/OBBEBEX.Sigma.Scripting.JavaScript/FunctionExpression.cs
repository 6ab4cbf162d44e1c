/*
 * Evaluates an anonymous function expression to a ScriptFunction whose name is the fixed text
 * lamda. Unlike a declaration it is not bound in the context; the caller only receives it as the
 * result. Each Evaluate builds a fresh ScriptFunction and overwrites the stored one.
 */
using System;
using com.calitha.goldparser;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.Core;
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Function/lambda expression element in JavaScript
    /// </summary>
    public class FunctionExpression : JavaScriptElement
    {
        private ScriptFunction _function;
        public FunctionExpression(Token token) : base(token)
        {
        }

        public override object Evaluate(IContext context, object input)
        {
            NonterminalToken t = Token as NonterminalToken;
            switch (t.Rule.Id)
            {
                case (int)JavaScriptConstants.Rule_FunctionExpression_Function_Lparen_Rparen_Lbrace_Rbrace:
                {
                    // With no parameters the body is token 4; with a parameter list the list is
                    // token 2 and the body token 5.
                    var bodyElement = t.Tokens[4].UserObject as JavaScriptElement;
                    _function = new ScriptFunction("lamda", new FunctionArgument[0], bodyElement);
                    break;
                }
                case (int) JavaScriptConstants.Rule_FunctionExpression_Function_Lparen_Id_Rparen_Lbrace_Rbrace:
                {
                    ArgumentListElement arglistNode = t.Tokens[2].UserObject as ArgumentListElement;
                    ArgumentList argList = new ArgumentList();
                    // The argument list element fills argList, which supplies the parameter count
                    // and the values used as names.
                    arglistNode.Evaluate(context, argList);
                    FunctionArgument[] fargs = new FunctionArgument[argList.ArgumentValues.Count];
                    for (int i = 0; i < argList.ArgumentValues.Count; i++)
                    {
                        // Each parameter is named by the text of its evaluated value, typed object
                        // and marked In.
                        string argName = argList.ArgumentValues[i].ToString();
                        fargs[i] = new FunctionArgument(argName, typeof (object), ParameterAttributes.In);
                    }
                    var bodyNode = t.Tokens[5].UserObject as JavaScriptElement;
                    _function = new ScriptFunction("lamda", fargs, bodyNode);
                    break;
                }
                default:
                    throw new NotImplementedException("Unknown parsing rule used in FunctionExpression");
            }
            return _function;
        }
    }
}
