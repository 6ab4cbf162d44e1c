/*
 * Exported for composition, this reads an optional appsettings.json from the application base
 * directory once, at construction, and exposes the default log level it finds.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Core.Workflow.Network.Logging;

[Export(typeof(LoggingConfiguration))]
public class LoggingConfiguration
{
    [ImportingConstructor]
    public LoggingConfiguration()
    {
        var configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .Build();
        var logLevel = configuration.GetSection("Logging").Get<Logging>();
        // A missing file, section or LogLevel block yields null here, so the level falls back to
        // Information.
        LogLevel = logLevel?.LogLevel?.Default ?? Microsoft.Extensions.Logging.LogLevel.Information;
    }

    public Microsoft.Extensions.Logging.LogLevel LogLevel { get; set; }
}
