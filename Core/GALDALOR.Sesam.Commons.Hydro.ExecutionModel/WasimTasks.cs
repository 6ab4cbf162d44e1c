// The context each Wasim step runs with, and the task that runs that step's program (a stand-in under
// stubs/AnalysisPrograms here), in namespaces GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts and
// .Tasks; used by the Wasim*SpecificCommand classes.
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts;

namespace GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts
{
    public class WasimSetupContext : SesamExecutableContext
    {
    }

    public class WasimSolveContext : SesamExecutableContext
    {
    }

    public class WasimStruContext : SesamExecutableContext
    {
    }

    public class WasimFourierContext : SesamExecutableContext
    {
    }

    public class WasimSnapshotContext : SesamExecutableContext
    {
    }
}

namespace GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Tasks
{
    /// <summary>
    /// Runs one program of the Wasim application, found through the application lookup, with the
    /// arguments and working folder of its context; a non-zero exit code fails the step.
    /// </summary>
    public abstract class WasimTask<TContext> : SesamExecutableTask<TContext> where TContext : SesamExecutableContext
    {
        protected WasimTask(string executableName)
        {
            Application = "Wasim";
            DefaultExecutableName = executableName;
            UseShellExecute = false;
        }
    }

    public class WasimSetupTask : WasimTask<WasimSetupContext>
    {
        public WasimSetupTask() : base("wasim_setup.exe")
        {
        }
    }

    public class WasimSolveTask : WasimTask<WasimSolveContext>
    {
        public WasimSolveTask() : base("wasim_solve.exe")
        {
        }
    }

    public class WasimStruTask : WasimTask<WasimStruContext>
    {
        public WasimStruTask() : base("wasim_stru.exe")
        {
        }
    }

    public class WasimFourierTask : WasimTask<WasimFourierContext>
    {
        public WasimFourierTask() : base("wasim_fourier.exe")
        {
        }
    }

    public class WasimSnapshotTask : WasimTask<WasimSnapshotContext>
    {
        public WasimSnapshotTask() : base("wasim_snapshots.exe")
        {
        }
    }
}
