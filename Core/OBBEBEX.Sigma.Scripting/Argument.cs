using System.Reflection;
using OBBEBEX.Sigma.Scripting.JavaScript;
using static OBBEBEX.Sigma.Scripting.JavaScript.MemberExpression;

namespace OBBEBEX.Sigma.Scripting
{
    public class Argument
    {
        private IExpression _expression;
        private ParameterAttributes _direction;

        private string _expressionString = "";

        /// <summary>
        /// Definition of an argument, with a given expression and 
        /// argument direction.
        /// </summary>
        public Argument(string expression, ParameterAttributes argDirection, ExpressionType syntax)
        {
            ExpressionSyntax = syntax;            
            // The expression is parsed at construction, so a syntax error surfaces here rather
            // than at evaluation.
            _expression = new JavaScriptExpression();
            _expression.Parse(expression);
            _expressionString = expression;
            _direction = argDirection;
        }

        /// <summary>
        ///  Gets or sets the type of expression stored in the Argument, could be ILCode or JavaScript
        /// </summary>
        public ExpressionType ExpressionSyntax { get; set; }

        /// <summary>
        /// Returns the expression with variables substituted to parameters as ?0 ?1 and so on.
        /// The string also contains $ sign when the property or field has a suffix.
        /// Example: "foo(?0, ?1$CurrentProperty)" 
        /// </summary>
        public string ExpressionString
        {
            get
            {
                return _expressionString;
            }
            set
            {
                // Setting the string reparses it, keeping the expression object and the string in
                // step.
                _expression = new JavaScriptExpression();
                _expression.Parse(value);
                _expressionString = value;
            }
        }
        
        public IExpression Expression
        {
            get { return _expression; }
            set
            {
                _expression = value;
                // Assigning an expression object copies its text and syntax type, so the three
                // members stay consistent.
                _expressionString = _expression.Expression;
                ExpressionSyntax = _expression.ExpressionType;
            }
        }
        
        public ParameterAttributes ArgumentDirection
        {
            get { return _direction; }
            set { _direction = value; }
        }


        internal void RenameVariableInExpression(string varName, string newName)
        {
            Expression.RenameVariable(varName, newName);
            // The string is refreshed from the expression after the rename, since the expression
            // holds the renamed text.
            _expressionString = Expression.Expression;
        }
    }
}
