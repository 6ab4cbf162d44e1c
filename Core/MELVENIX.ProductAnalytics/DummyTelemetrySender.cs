/*
 * Records each interface call as one line of text in a single buffer, and GetStateMessage returns
 * that buffer whole, so the order of calls can be checked afterwards. GetState ignores the buffer
 * and always returns the same fixed Ready state with consent on.
 */
using System.Text;
using System.Collections.Generic;

namespace MELVENIX.ProductAnalytics {
    // Mock implementation that records the calls as text
    internal class DummyTelemetrySender : ITelemetrySender {
        readonly StringBuilder eventStorage = new StringBuilder();

        public void FlushData() {
            eventStorage.AppendLine("Flushed");
        }

        public void OptIn() {
            eventStorage.AppendLine("OptedIn");
        }

        public void OptOut() {
            eventStorage.AppendLine("OptedOut");
        }

        public void SetUsername(string usr, bool isEncrypted = false) {
            eventStorage.AppendLine("setUsr");
        }

        public string GetStateMessage() {
            return eventStorage.ToString();
        }

        public TelemetrySenderState GetState() {
            return new TelemetrySenderState() {
                ActiveFlag = true,
                ErrorMessage = "Error message",
                State = TelemetrySender.States.Ready,
                StateMessage = "State message",
                UserConsent = true
            };
        }

        public void Enable() {
            eventStorage.AppendLine("Enabled");
        }

        public void Disable() {
            eventStorage.AppendLine("Disable");
        }

        public void SendData(string name, IDictionary<string, string> props = null, IDictionary<string, double> metrics = null) {
            // Writes the event name followed directly by the two counts, with a null collection
            // counted as zero; for example, "open" with 2 props and no metrics records "open20".
            eventStorage.AppendLine(name + (props?.Count ?? 0) + (metrics?.Count ?? 0));
        }
    }
}
