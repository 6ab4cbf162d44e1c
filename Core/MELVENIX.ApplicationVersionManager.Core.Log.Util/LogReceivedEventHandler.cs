/*
 * Delegate signature for events that carry a LogReceivedEventArgs payload.
 */
namespace MELVENIX.ApplicationVersionManager.Core.Log.Util
{
    internal delegate void LogReceivedEventHandler(object source, LogReceivedEventArgs e);
}
