using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// JavaScript equal assignment part.
    /// ex: var x = 10;
    /// Here ' = 10' is the initialization part
    /// with a '=' assignment operator.
    /// '=' is required, and the left side is 'VariableElement'
    /// called from 'VariableDeclarationElementList'
    /// </summary>
    public class InitializerElement : JavaScriptElement
    {
        public InitializerElement(Token token) : base(token)
        {
        }

        /// <summary>
        /// Writes the initializer as " = expr"; sub-element 1 is the expression after the '='
        /// token.
        /// </summary>
        public override void ToScript(ScriptBuilder scriptBuilder)
        {
            scriptBuilder.Append(" = ");
            var expr = this.GetSubElement(1);
            expr.ToScript(scriptBuilder);
        }
    }
}
