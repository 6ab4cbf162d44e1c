using System.Reflection;
using OBBEBEX.Commons.CrashReporting.Wpf;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

public static class LocalizableExtensions
{
    public static (Assembly, string) TraceStartup(this ILocalizable localizable)
    {
        // Prefers the entry assembly; when there is none, falls back to the assembly that defines
        // the runtime type of the localizable object.
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetAssembly(localizable.GetType())!;
        var legalCopyright = OBBEBEX.Commons.CrashReporting.Wpf.AssemblyExtensions.GetLegalCopyright(assembly);
        var productName = OBBEBEX.Commons.CrashReporting.Wpf.AssemblyExtensions.GetProductName(assembly);
        var versionString = OBBEBEX.Commons.CrashReporting.Wpf.AssemblyExtensions.GetSesamVersionString(assembly);
        var buildDate = assembly.GetSesamBuildDate(true);
        localizable.TraceLine(productName + " " + versionString);
        localizable.TraceLine(legalCopyright);
        localizable.TraceLine("");
        // The build date string is not traced here, only returned along with the assembly.
        return (assembly, buildDate);
    }
}
