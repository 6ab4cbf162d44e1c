/*
 * Reads a class's inheritance clause from a nonterminal token, using the grammar rule id to decide
 * which child positions hold the extended element and the implemented element.
 */
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    public class InheritanceElement : JavaScriptElement
    {
        public InheritanceElement(Token token) : base(token)
        {
            // Get the nonterminal rule
            var nt = token as NonterminalToken;

            // In these rules: Extends an Implements has direct objects
            int ruleID = nt.Rule.Id;
            // The keywords sit at child positions 0 and 2, so the named elements come from
            // positions 1 and 3; any other rule id leaves both properties null.
            switch (ruleID)
            {
                case 235: //: EXTENDS super
                    Extends = nt.Tokens[1].UserObject as JavaScriptElement;
                    break;
                case 236: // IMPLEMENTS interface_type
                    Implements = nt.Tokens[1].UserObject as JavaScriptElement;
                    break;
                case 237: // EXTENDS super IMPLEMENTS interface_type
                    Extends = nt.Tokens[1].UserObject as JavaScriptElement;
                    Implements = nt.Tokens[3].UserObject as JavaScriptElement;
                    break;
                default:
                    Extends = null;
                    Implements = null;
                    break;
            }
        }
        
        public JavaScriptElement Extends { get; private set; }

        public JavaScriptElement Implements { get; private set; }

    }
}
