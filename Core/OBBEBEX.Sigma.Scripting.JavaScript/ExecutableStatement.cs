/*
 * Statement base element that only passes the parse token to JavaScriptElement.
 */
using com.calitha.goldparser;
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class ExecutableStatement : JavaScriptElement
    {
        public ExecutableStatement(Token token) : base(token)
        {
        }
    }
}
