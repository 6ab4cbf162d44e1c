using System;
using System.Diagnostics;
using Sesam.Connector.Interfaces;
using MELVENIX.Sesam.Core.CLI.Commands;

namespace McMaster.Extensions.CommandLineUtils
{

    /// <summary>
    /// Marks a class as host model, and therefore will have the metadata generated. This class is defined, and it also has to compile for the generated
    /// code to be valid
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class GenerateMetadataAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateMetadataAttribute"/> class.
        /// </summary>
        public GenerateMetadataAttribute()
        {
        }
    }
}

namespace MELVENIX.Sesam.Core.CLI.Host
{
    public class Program
    {
        public static int Main(string[] args)
        {
            Process currentProcess = Process.GetCurrentProcess();
            // Raising the whole process to High priority lets long analysis runs preempt normal
            // desktop work; setting it can throw if the OS denies the change, and nothing here
            // catches that.
            currentProcess.PriorityClass = ProcessPriorityClass.High;

            // The context takes the host assembly, so program and product names come from this
            // executable rather than from the shared command library.
            HostContext context = new HostContext(typeof(Program).Assembly, args);

            // The processor's return value becomes the process exit code unchanged.
            return new CommandProcessor().Run(args, context, null);
        }
    }
}
