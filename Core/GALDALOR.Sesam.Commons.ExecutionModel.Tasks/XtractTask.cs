#nullable enable
using System.Runtime.CompilerServices;

namespace GALDALOR.Sesam.Commons.ExecutionModel.Tasks
{
    /// <summary>
    /// Task type for Xtract. It shares the Sesam executable context with the other task types.
    /// </summary>
    public class XtractTask
        : SesamExecutableTask<SesamExecutableContext>
    {
        /// <summary>
        /// Application name for Xtract
        /// </summary>
        public static readonly string ApplicationName;

        /// <summary>
        /// Command file name for Sesam Task Runner. Default is: "xtract_start.jnl"
        /// </summary>
        public static readonly string CommandFileName;

        /// <summary>
        /// Log file name for Xtract output. Default is: "xtract.jnl"
        /// </summary>
        public static readonly string LogFileName;

        /// <summary>
        /// File name containing the results from Xtract, used by downstream tasks. Default is: "G1" (binary output)
        /// </summary>
        public static readonly string ResultFileName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XtractTask()
        {
        }

        /// <summary>
        /// These fields are readonly, so they can only be assigned here. The static constructor
        /// runs before first use of the type, so the names are always set by then.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static XtractTask()
        {
            ApplicationName = "Xtract";
            CommandFileName = "xtract_start.jnl";
            LogFileName = "xtract.jnl";
            // The result file is binary, and downstream tasks read it under this name.
            ResultFileName = "G1";
        }
    }
}
