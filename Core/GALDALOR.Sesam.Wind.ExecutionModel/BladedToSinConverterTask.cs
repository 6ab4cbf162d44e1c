using System.IO;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Wind.Bladed.BladedToSesamBackgroundWorkers;
using MELVENIX.Sesam.Wind.Bladed.Reader;
using MELVENIX.Sesam.Wind.Helpers.Feature;
using MELVENIX.Sesam.Wind.Helpers.File;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// Converts a load case's simulation project and results to a SIN file (SinConverterThreadStarter
    /// over BladedDataReader): the run named in the combination's output folder and name, with its
    /// project file beside it, becomes the load case's results file &lt;prefix&gt;R&lt;n&gt;.SIN in its folder.
    /// </summary>
    public class BladedToSinConverterTask : SesamExecutableTask<SesamWindLoadcase>
    {
        protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
        {
            var folder = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, lc.Combination.BladedOutputFilesFolder);
            var run = Path.Combine(folder, lc.Combination.BladedOutputFilesName);
            var sinFile = Path.Combine(lc.WorkingDirectory, $"{lc.RootPrefix}R{lc.WindMergeData.FemFileNumber}.SIN");

            var messages = SinConverterThreadStarter.ConvertToSinFile(
                new BladedDataReaderSettings { BladedProjectFile = run + ".$PJ", BladedLoadFile = run }, sinFile, Features.IncludeBladedLineLoads);

            if (!File.Exists(sinFile))
                LogAndThrowException(string.Join(" ", messages), lc.WorkingDirectory, Name, nameof(ExecuteTask));
            scope.Status = string.Join(" ", messages);
        }
    }
}
