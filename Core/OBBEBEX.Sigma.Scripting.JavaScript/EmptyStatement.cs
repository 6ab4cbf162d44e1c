/*
 * Represents the empty statement; turned back into script text it writes a lone semicolon followed
 * by a line break.
 */
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class EmptyStatement : ExecutableStatement
    {
        public EmptyStatement(Token token) : base(token)
        {
        }

        public override void ToScript(OBBEBEX.Sigma.Scripting.Core.ScriptBuilder scriptBuilder)
        {
            scriptBuilder.Append(";")
                .NewLine();
        }
    }
}
