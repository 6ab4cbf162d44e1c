/*
 * Supplies a command context from an assembly and the raw arguments, deriving the program and
 * product names from that assembly.
 */
using System.IO;
using System.Reflection;
using GALDALOR.Sesam.Commons.IO;

namespace MELVENIX.Sesam.Core.CLI.Commands
{
    internal class HostContext : ICommandContext
    {
        private readonly Assembly asm;

        internal HostContext(Assembly asm, string[] commandLineArguments)
        {
            this.asm = asm;
            CommandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Strips folder and extension from the assembly path, so "/opt/app/score.dll" gives
        /// "score".
        /// </summary>
        public string ProgramName => Path.GetFileNameWithoutExtension(asm.Location);

        public string ProductName => asm.GetProductName();

        public string[] CommandLineArguments { get; }
    }
}
