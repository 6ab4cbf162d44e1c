using System;
using System.Collections.Generic;
using System.Text;

using com.calitha.goldparser;

using OBBEBEX.Sigma.Scripting;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.One.Scripting.JavaScript.ExpressionParsing.JavaScriptParser.Elements
{
    /// <summary>
    /// Provides an server side element that supports parsing of variable literal.
    /// </summary>
    public class VarElement : JavaScriptElement
    {
        
        private string _varName;

        /// <summary>
        /// Sets up the instance with the specified token.
        /// </summary>
        /// <param name="token"> Token that is handed over from the parser.</param>
        /// <param name="varName">Name of the variable that this element handles.</param>
        public VarElement(Token token, string varName) : base(token)
        {
            _varName = varName;
        }

        /// <summary>
        /// Gets the value that is stored in the variable list.
        /// </summary>
        public override object Evaluate(IContext context, object input)
        {
            return context.GetValue(_varName);
        }

        /// <summary>
        /// Gets the string value from the input string.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="input">String passed by reference.</param>
        public override void EvaluateLiteral(IContext context, ref StringBuilder input)
        {
            // The literal form writes the variable as "?" plus its name, so "x" becomes "?x"; this
            // is the placeholder syntax used in rewritten expression strings.
            input.Append($"?{_varName}");
        }

        /// <summary>
        /// Resolution order is locals first, then parameters, then typed fields; a name found in an
        /// earlier list hides the same name in a later one. Returns null when the name is in none
        /// of them.
        /// </summary>
        public override Type ComputeType(IScope scope, Type inputType)
        {
            Type varType = null;

            VarTable locals = scope.TypedVariableList;
            if (locals.HasVariable(_varName))
            { varType = locals.TypeOfVariable(_varName); }
            else if (scope.HasParameter(_varName))
            {
                int i = scope.IndexOfParameter(_varName);
                varType = scope.Parameters[i].ParamType;
            }
            else if (scope.TypedFieldsList.ContainsKey(_varName))
            {
                int i = scope.TypedFieldsList.IndexOfKey(_varName);
                varType = scope.TypedFieldsList.GetByIndex(i) as Type;
            }
            return varType;
        }

        /// <summary>
        /// Binds the variable input to variable name.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="input">Input string.</param>
        public override void Assign(IContext context, object input)
        {
            try
            {
                context.BindVariable(_varName, input);
            }
            catch (Exception e)
            {
                // The original message is kept and this element's line and column are appended so
                // the script author can find the failing assignment.
                throw new ScriptException($"{e.Message}. Line {LineNo}, column {ColumnNo}", LineNo, ColumnNo);
            }
        }

        public override void CollectVariables(IList<string> variableList)
        {
            // An empty name is never collected, so callers do not receive a blank entry in the
            // variable list.
            if(_varName != "")
                variableList.Add(_varName);
        }
        
        public string VarName
        {
            get => _varName;
            // The setter is internal so that only code in this assembly can rename the variable
            // after parsing.
            internal set => _varName = value;
        }
    }
}
