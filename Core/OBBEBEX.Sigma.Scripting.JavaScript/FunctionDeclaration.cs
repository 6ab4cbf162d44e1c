/*
 * Turns a named function declaration into a ScriptFunction bound in the evaluation context. The
 * constructor reads the parse token once to record whether the declared scope is public, along
 * with the function name, argument list, body and return type, which defaults to object. Evaluate
 * reads the token again, builds FunctionArgument entries from the argument list, creates the
 * ScriptFunction, stores it and binds it to the name in the context, so Function stays null until
 * Evaluate has run.
 */
using System;
using System.Collections.Generic;
using OBBEBEX.Sigma.Scripting.Core;
using com.calitha.goldparser;
using System.Reflection;
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class FunctionDeclaration : JavaScriptElement
    {
        private ScriptFunction _function;
        private JavaScriptElement _functionBody;
        private IScope _scope;
        private string _returnType;
        private ArgumentListElement _arglistElement;
        
        public FunctionDeclaration(Token token, IScope scope) : base(token)
        {
            _scope = scope;
            JavaScriptElement functionName = null;
            JavaScriptElement returnTypeName = null;
            NonterminalToken t = token as NonterminalToken;
            // The first child is a scope element; the text of its own first token decides
            // IsPublic, and any text other than exactly public makes the function non-public.
            var scopeElement = t.Tokens[0].UserObject as JavaScriptElement;
            var scopeToken = scopeElement.Token as NonterminalToken;
            var scopeNameElement = scopeToken.Tokens[0].UserObject as JavaScriptElement;
            string scopeName = scopeNameElement.Expression;
            if (scopeName == "public")
                IsPublic = true;
            else IsPublic = false;

            // Token positions differ per rule: the rules ending in 2 have no argument list, so the
            // body moves one place left, and the typed rules put the return type name after the
            // colon, pushing the body two places right.
            switch (t.Rule.Id)
            {
                case (int)JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace:
                    functionName = t.Tokens[1].UserObject as JavaScriptElement;
                    _arglistElement = t.Tokens[3].UserObject as ArgumentListElement;
                    _functionBody = t.Tokens[6].UserObject as JavaScriptElement;
                    break;
                case (int) JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace2:
                    functionName = t.Tokens[1].UserObject as JavaScriptElement;
                    _functionBody = t.Tokens[5].UserObject as JavaScriptElement;
                    break;
                case (int) JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Colon_Id_Lbrace_Rbrace:
                    functionName = t.Tokens[1].UserObject as JavaScriptElement;
                    returnTypeName = t.Tokens[6].UserObject as JavaScriptElement;
                    _arglistElement = t.Tokens[3].UserObject as ArgumentListElement;
                    _functionBody = t.Tokens[8].UserObject as JavaScriptElement;
                    break;
                case (int) JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Colon_Id_Lbrace_Rbrace2:
                    functionName = t.Tokens[1].UserObject as JavaScriptElement;
                    returnTypeName = t.Tokens[5].UserObject as JavaScriptElement;
                    _functionBody = t.Tokens[7].UserObject as JavaScriptElement;
                    break;
                // This rule is rejected with NotImplementedException while the element tree is
                // being built.
                case
                    (int)JavaScriptConstants.Rule_FunctionDeclaration_Id_Lparen_Rparen_Colon_Id_Lbrace_Rbrace:
                    throw new NotImplementedException("Methods as functions not implemented");
            }
            if (functionName != null)
            {
                this.Name = functionName.Expression;
            }
            // Without a declared return type the type name is the string object.
            if (returnTypeName != null)
            {
                _returnType = returnTypeName.Expression;
            }
            else _returnType = "object";
        }

        public bool IsPublic { get; private set; }
        public string Name { get; private set; }

        public IFunctionExpression Function
        {
            get { return _function; }
        }

        public JavaScriptElement FunctionBody
        {
            get { return _functionBody; }
        }

        public string ReturnType
        {
            get { return _returnType; }
        }

        public ArgumentListElement Arguments
        {
            get { return _arglistElement; }
        }

        public override object Evaluate(IContext context, object input)
        {
            object retValue = null;
            NonterminalToken t = Token as NonterminalToken;
            // The name to bind is the identifier at token 1 in both supported rules, so it is read
            // before the switch.
            string functionName = (t.Tokens[1].UserObject as JavaScriptElement).Expression;
            // Only the two rules without a return type are handled here; the typed rules reach the
            // default branch and throw NotImplementedException, even though the constructor
            // accepted them.
            switch (t.Rule.Id)
            {
                case (int)JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace:
                {
                    string funcName = (t.Tokens[1].UserObject as JavaScriptElement).Expression;
                    ArgumentListElement arglistElement = t.Tokens[3].UserObject as ArgumentListElement;
                    ArgumentList argList = new ArgumentList();
                    // The argument list element fills argList; the loop expects ArgumentElements
                    // to have an entry for every index of ArgumentValues.
                    arglistElement.Evaluate(context, argList);
                    FunctionArgument[] fargs = new FunctionArgument[argList.ArgumentValues.Count];
                    for (int i = 0; i < argList.ArgumentValues.Count; i++)
                    {
                        // A PrimaryExpression parameter supplies its own name, declared type name
                        // and parameter attributes; any other element falls back to the text of
                        // its evaluated value as the name, typed object and marked In.
                        var fe = argList.ArgumentElements[i] as OBBEBEX.Sigma.Scripting.JavaScript.PrimaryExpression;
                        if (fe != null)
                        {
                            string argName = fe.Expression;
                            string typename = fe.TypeName;
                            ParameterAttributes Attrs = fe.Attributes;
                            fargs[i] = new FunctionArgument(argName, typename, Attrs);
                        }
                        else
                        {
                            string argName = argList.ArgumentValues[i].ToString();
                            fargs[i] = new FunctionArgument(argName, typeof(object), ParameterAttributes.In);
                        }
                    }
                    // The body field is read again from the token so it matches the function just
                    // built.
                    _functionBody = t.Tokens[6].UserObject as JavaScriptElement;
                    _function = new ScriptFunction(funcName, fargs, _functionBody);
                    break;
                }
                case (int)JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace2:
                {
                    string funcName = (t.Tokens[1].UserObject as JavaScriptElement).Expression;
                    _functionBody = t.Tokens[5].UserObject as JavaScriptElement;
                    // An empty argument array gives a function that takes no parameters.
                    _function = new ScriptFunction(funcName, new FunctionArgument[0], _functionBody);

                    break;
                }
                default:
                    throw new NotImplementedException("Unknown parsing rule used in FunctionDeclaration");
            }
            // Binding under the declared name lets later statements in the same context call the
            // function; the same ScriptFunction is also returned.
            if (_function != null)
            {
                retValue = _function;
                context.BindVariable(functionName, _function);
            }

            return retValue;
        }

        /// <summary>
        /// Adds no names of its own; collection is left entirely to the base element.
        /// </summary>
        public override void CollectVariables(IList<string> variableList)
        {
            base.CollectVariables(variableList);
        }
    }
}
