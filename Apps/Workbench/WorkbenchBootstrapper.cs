using GALDALOR.Sesam.Commons.Workbench.UI.Shell;

namespace MELVENIX.Sesam.Workbench;

/// <summary>The workbench's bootstrapper: the licence keys its work asks for (the workbench's and the wind tasks').</summary>
public class WorkbenchBootstrapper : Bootstrapper
{
    protected override List<string> GetValidSesamLicenceKeys() => ["HydroD", "WIND"];
}
