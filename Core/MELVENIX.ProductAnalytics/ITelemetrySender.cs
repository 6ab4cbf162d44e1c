using System.Collections.Generic;

namespace MELVENIX.ProductAnalytics;

/// <summary>
/// Interface for sending events to a telemetry server.
/// </summary>
public interface ITelemetrySender {
    /// <summary>Method for sending an event to the Telemetry Server</summary>
    void SendData(string name, IDictionary<string, string> props = null, IDictionary<string, double> metrics = null);

    /// <summary>
    /// Flush the data being collected at the application
    /// </summary>
    void FlushData();

    /// <summary>
    /// Sets the userspecific parameters to True
    /// </summary>
    void OptIn();

    /// <summary>
    /// Sets the userspecific parameters to False. This will disable data sending
    /// </summary>
    void OptOut();

    /// <summary>
    /// Get a string representation of the sender's state
    /// </summary>
    string GetStateMessage();

    /// <summary>
    /// Accepts a name and, unless isEncrypted is true, hashes it before setting the account id.
    /// </summary>
    void SetUsername(string usr, bool isEncrypted = false);

    /// <summary>
    /// Gets a data object representation of the sender's state 
    /// </summary>
    TelemetrySenderState GetState();

    /// <summary>
    /// Only the real sender gates sending, flushing, consent changes and heartbeat checks on this
    /// flag.
    /// </summary>
    void Enable();
    void Disable();
}
