/*
 * Exposes a settable ILogger that a wrapper sends its log calls to.
 */
namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    interface ILoggerWrapper
    {
        ILogger Logger { get; set; }
    }
}
