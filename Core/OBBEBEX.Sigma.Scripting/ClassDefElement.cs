/*
 * Builds a class-definition element from a parsed nonterminal token by reading its child elements
 * at fixed positions: the modifier at 0, the signature at 1, the optional inheritance clause at 2
 * and the body at 4. The scope passed in at construction is kept alongside, and what the
 * constructor reads is exposed through properties that only the element itself can set.
 */
using System;
using System.Linq;
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    public class ClassDefElement : JavaScriptElement
    {
        private IScope _scope;

        /// <summary>
        /// The constructor extracts the grammar rules from the Token
        /// </summary>
        public ClassDefElement(Token token, IScope scope) : base(token)
        {
            NonterminalToken tok = token as NonterminalToken;
            _scope = scope;

            // Class modifiers, used to indicate public/private/interface
            string mod = (tok.Tokens[0].UserObject as JavaScriptElement).Expression;
            // Only the exact modifier text "publicclass" counts as public; any other modifier text
            // leaves IsPublic false.
            IsPublic = mod == "publicclass";
            
            // Class signature
            JavaScriptElement classSig = tok.Tokens[1].UserObject as JavaScriptElement;
            ClassName = classSig.Expression;

            // Optional Inheritance
            Inheritance = tok.Tokens[2].UserObject as InheritanceElement;

            // Class body
            ClassBody = tok.Tokens[4].UserObject as JavaScriptElement;
        }


        public bool IsPublic { get; private set; }

        public string ClassName { get; private set; }

        /// <summary>
        /// Null when the child at position 2 carries no InheritanceElement.
        /// </summary>
        public InheritanceElement Inheritance { get; private set; }

        public JavaScriptElement ClassBody { get; private set; }

        public override object Evaluate(IContext context, object input)
        {

            throw new NotImplementedException("ClassDefElement.Evaluate not implemented");
        }

        /// <summary>
        /// Splits a dotted ClassName at its last dot, so "A.B.C" gives namespace "A.B" and class
        /// "C"; a name without a dot gives an empty namespace and the whole name as the class.
        /// </summary>
        void _GetNamespaceAndClassName(out string ns, out string className)
        {
            if (ClassName.Contains("."))
            {
                int i = ClassName.LastIndexOf('.');
                ns = ClassName.Substring(0, i);
                className = ClassName.Substring(i + 1);
            }
            else
            {
                className = ClassName;
                ns = "";
            }
        }
    }
    
}
