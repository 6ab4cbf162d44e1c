using System.Windows;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

/// <summary>The workbench's application service: exiting shuts the WPF application down with the exit code.</summary>
public class WpfApplicationService(IEventAggregator eventAggregator, IProcessService processService, IUndoRedoService undoRedoService)
    : ApplicationServiceBase(eventAggregator, processService, undoRedoService)
{
    protected override void ExitCore(int exitCode)
    {
        var application = Application.Current;
        application?.Dispatcher.Invoke(() => application.Shutdown(exitCode));
    }
}
