using GALDALOR.Sesam.Commons.ExecutionModel;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// Converts a load case's Bladed project and results to a SIN file (077's SinConverterThreadStarter
    /// over 159's BladedDataReader). Both need BladedFile, the reader of Bladed results files, which is
    /// in no part of this tree; so a load case that asks for the conversion stops here with that said.
    /// </summary>
    public class BladedToSinConverterTask : SesamExecutableTask<SesamWindLoadcase>
    {
        protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
            => LogAndThrowException("The Bladed results reader (BladedFile) is not in this build: no Bladed to SIN conversion.", lc.WorkingDirectory, Name, nameof(ExecuteTask));
    }
}
