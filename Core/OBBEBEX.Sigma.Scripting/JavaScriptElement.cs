using System.Linq;
using OBBEBEX.Sigma.Scripting.Core;

using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.JavaScript;

namespace OBBEBEX.Sigma.Scripting
{
    public class JavaScriptElement : ScriptElement
    {
        private bool _isVariable;

        /// <summary>
        /// The constructor extracts the grammar rules from the Token
        /// </summary>
        public JavaScriptElement(Token token) : base(token)
        {
        }

        /// <summary>
        /// Tests whether the element is empty.
        /// Notice that an element that consists only of an empty element
        /// will test for empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // An element whose first sub-element is an empty statement also counts as empty,
                // but deeper nesting is not checked.
                if (this is EmptyStatement)
                    return true;
                if (SubElements.FirstOrDefault() is EmptyStatement)
                    return true;
                return false;
            }
        }
        
        protected internal bool IsVariable
        {
            // Computed from the token tree rather than the stored flag: it follows the first child
            // down until a primary expression is found.
            get 
            {
                bool isVar = false;
                // If rule reduced by a pass-through
                var nT = Token as NonterminalToken;
                // A terminal token or a rule with no children is never a variable.
                if ( nT != null && nT.Tokens.GetLength(0) > 0)
                {
                    var child = (nT.Tokens[0].UserObject as JavaScriptElement);
                    if (child != null && child is PrimaryExpression)
                        isVar = true;
                    else if (child != null)
                        isVar = child.IsVariable;
                }
                return isVar;
            }
            set
            {
                // The stored value is not used by the getter.
                _isVariable = value;
            }
        }

    }
}
