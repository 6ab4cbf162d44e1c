/*
 * Declares the operations a script host offers: importing a namespace, including, requiring or
 * loading script files, parsing or evaluating script text, and reading or setting a working
 * directory.
 */
using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.Sigma.Scripting.JavaScript;
using System.Security;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public interface IScriptFunctions
    {
        void Using(string ns);
        object Include(string scriptPath);
        IExpression LoadScript(string path);
        IExpression Expression(string expressionString);
        object eval(string script);
        void SetWorkingDirectory(string directoryPath);
        string WorkingDirectory();
        object require(string scriptPath);
    }
}
