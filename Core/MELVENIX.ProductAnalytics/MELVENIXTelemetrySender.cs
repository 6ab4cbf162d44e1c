/*
 * Sends analytics events through an Application Insights client whose connection string is fetched
 * from a remote function endpoint. The constructor hashes the user name and calls
 * SetFunctionState, which pings the heartbeat endpoint. When the heartbeat answers OK and no
 * usable client exists, it calls InitializeTelemetryConnection, which fetches the connection
 * string, builds the client and tracks a first "session state" event. The fields state, activeFlag
 * and userOptIn together gate sending, and SendData and GetState rerun the heartbeat so that an
 * Offline or failed sender can recover. Network and client errors are caught and stored in state
 * and errorMessage, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace MELVENIX.ProductAnalytics
{
    /// <summary>
    /// MELVENIX Product analytics sender for events. Enables activation and connectivity check via an Azure Function
    /// </summary>
    public class TelemetrySender : ITelemetrySender {
        /// <summary>
        /// Defines sender's internal states
        /// </summary>
        public enum States {
            /// <summary>
            /// Unset lasts only until the first heartbeat; InitializationError means the heartbeat
            /// answered but the connection setup failed; Offline means the heartbeat itself failed;
            /// Ready means a client exists and the last heartbeat succeeded.
            /// </summary>
            Unset,
            InitializationError,
            Offline,
            Ready
        }
        private TelemetryConfiguration config;
        /// <summary>
        /// Null until a non-empty connection string arrives; Ready is only reached once a client
        /// exists, because an Offline sender without a client is routed to initialization, so code
        /// that checks for Ready can use client.
        /// </summary>
        private TelemetryClient client;

        /// <summary>
        /// Sent as the code query parameter on both endpoint URLs; a null access key is replaced by
        /// a fixed placeholder.
        /// </summary>
        readonly string functionKey;
        readonly string functionBaseUrl;
        string user;

        /// <summary>
        /// Shared by all instances for the connection string fetch, with a 5 second timeout; the
        /// heartbeat builds its own client.
        /// </summary>
        static readonly HttpClient webClient = new HttpClient {
            Timeout = new TimeSpan(0, 0, 5),
        };

        /// <summary>
        /// While false, SendData drops every event; OptIn and OptOut change it only while
        /// activeFlag is set.
        /// </summary>
        bool userOptIn;
        readonly bool flgUserDomainEncode;
        string userOptMessage;

        readonly string sid;

        /// <summary>
        /// Set by Enable and Disable; while false, sending, flushing, consent changes and the
        /// heartbeat in GetState are all skipped.
        /// </summary>
        bool activeFlag;
        States state;
        string stateMessage;
        string errorMessage;

        public TelemetrySender(string accessKey, bool userOpt, bool encodeUserDomain) : this(accessKey, null, userOpt, encodeUserDomain) { }

        public TelemetrySender(string accessKey, string username = null, bool userOpt = false, bool encodeUserDomain = true, Guid sessionId = default(Guid), string baseUrl = null)
        {
            functionKey = accessKey == null ? "empty" : accessKey;
            functionBaseUrl = baseUrl ?? "https://analytics-gateway.example/api";
            // A default Guid means no session id was given, so a new random one is used.
            sid = sessionId != Guid.Empty ? sessionId.ToString() : Guid.NewGuid().ToString();
            user = username == null ? "unknown" : EncodeString(username, 10);
            // A null username first becomes "unknown", and this line then replaces that with the
            // hashed OS account name when one is available.
            user = Environment.UserName != null && user == "unknown" ? EncodeString(Environment.UserName, 10) : user;

            userOptIn = userOpt;
            userOptMessage = userOptIn ? "In - Analytics accepted" : "Out - Analytics not accepted";

            flgUserDomainEncode = encodeUserDomain;

            activeFlag = true;
            state = States.Unset;

            // Runs the heartbeat and, on success, the connection setup inside the constructor, so
            // construction blocks on up to two HTTP calls of 5 seconds each.
            SetFunctionState();
        }

        ~TelemetrySender() {
            // Flushes pending events on collection under the same state and active checks as
            // FlushData, plus the consent check.
            if (userOptIn && state == States.Ready && activeFlag) FlushData();
        }

        private void InitializeTelemetryConnection () {
            // Initialize configuration with Function App base URI
            var functionUrl = string.Format("{0}/{1}?code={2}", functionBaseUrl, "getAppConnectionString", functionKey);
            
            var appConnectionString = string.Empty;
            try {
                var request = new HttpRequestMessage( HttpMethod.Get, functionUrl );
                config = TelemetryConfiguration.CreateDefault();
                var systemVersion = Environment.OSVersion == null ? "unknown" : Environment.OSVersion.ToString();
                var domain = Environment.UserDomainName == null ? "unknown" : Environment.UserDomainName;
                var machine = Environment.MachineName == null ? "unknown" : Environment.MachineName;

                // Blocks until the response arrives; a timeout or network error throws, and the
                // catch below turns it into InitializationError.
                var response = webClient.SendAsync(request).Result;
                if (response.StatusCode == HttpStatusCode.OK) {
                    appConnectionString = response.Content.ReadAsStringAsync().Result;
                
                    if (!string.IsNullOrEmpty(appConnectionString)) {
                        // Set TelemetryConfiguration with ConnectionString
                        config.ConnectionString = appConnectionString;

                        client = new TelemetryClient(config);

                        client.Context.Device.OperatingSystem = systemVersion;
                        client.Context.Session.Id = sid;

                        // The machine name is hashed to 30 hex characters and the domain to 20
                        // when domain encoding is on; user was already hashed or was supplied
                        // pre-encrypted.
                        if (!string.IsNullOrEmpty(machine)) client.Context.Cloud.RoleInstance = EncodeString(machine, 15);
                        if (!string.IsNullOrEmpty(user)) client.Context.User.AccountId = user;
                        client.Context.User.AuthenticatedUserId = flgUserDomainEncode ? EncodeString(domain, 10) : domain;

                        state = States.Ready;
                        stateMessage = "Telemetry sender ready";

                        // This event is tracked and flushed even when userOptIn is false, because
                        // this path does not check consent; the user_consent value records the
                        // current choice.
                        var seed = new Dictionary<string, string> {
                            { "session_initialized", "true" },
                            { "user_encrypted", "true" },
                            { "user_consent", userOptIn ? "true" : "false" },
                            { "user_domain_encoded", flgUserDomainEncode ? "true" : "false" }
                            };
                        client.TrackEvent("session state", seed);
                        client.Flush();
                    }
                    else {
                        state = States.InitializationError;
                        stateMessage = "Application initialization error";
                        errorMessage = "Empty connection string returned for provided access key";
                    }
                }
                else {
                    state = States.InitializationError;
                    stateMessage = "Application initialization error";
                    errorMessage = string.Format("Function app response error: {0}", response.StatusCode.ToString());
                }
            } 
            catch (Exception ex) {
                state = States.InitializationError;
                stateMessage = "Application initialization error";
                errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Calls the Function heartbeat and sets the state to Ready or Offline, initializing the connection when needed
        /// </summary>
        private void SetFunctionState() {
            var functionUrl = string.Format("{0}/{1}?code={2}", functionBaseUrl, "heartbeat", functionKey);
        
            var client = new HttpClient {
                Timeout = TimeSpan.FromMilliseconds(5000),
            };

            var request = new HttpRequestMessage( HttpMethod.Get, functionUrl );

            try {
                var response = client.SendAsync(request).Result;
                if (response.StatusCode == HttpStatusCode.OK) {
                    // Initializes on the first success, after a failed initialization, or whenever
                    // no client exists; an Offline sender that already has a client returns to
                    // Ready without fetching again.
                    if (this.state == States.Unset || this.state == States.InitializationError || this.client == null) InitializeTelemetryConnection();
                    else if (this.state == States.Offline) {
                        this.state = States.Ready;
                        stateMessage = "Telemetry sender ready";
                    }
                }
                else {
                    // The client is kept, so a later OK heartbeat can go straight back to Ready.
                    state = States.Offline;
                    stateMessage = "Analytics function connectivity error";
                    errorMessage = string.Format("Function app responded with wrong code {0}", response.StatusCode.ToString());
                }
            }
            catch (Exception ex) {
                state = States.Offline;
                stateMessage = "Analytics function connectivity error";
                errorMessage = ex.Message;
            }
        }

        // Encodes string using SHA256 and only uses the first len bytes of the hash as hex chars
        private static string EncodeString(string strIn, int len) {
            byte[] bytesIn = Encoding.UTF8.GetBytes(strIn);
            // Each hash byte becomes two lowercase hex characters, so len 10 yields 20 characters
            // and len 15 yields 30.
            byte[] hashArray = SHA256.Create().ComputeHash(bytesIn);

            StringBuilder stringBuilder = new StringBuilder();
            int appendTimes = len > 64 ? 64 : len;
            for (int i = 0; i < appendTimes; i++)
                stringBuilder.Append(hashArray[i].ToString("x2"));

            // A len of zero or less appends nothing, so the result is "unknown".
            if (stringBuilder.Length > 0) return stringBuilder.ToString();

            return "unknown";
        }

        // Method for sending an event to the Telemetry Server
        public void SendData(string name, IDictionary<string, string> props = null, IDictionary<string, double> metrics = null) {
            // Retries the heartbeat before a send whenever the state is not Ready, which adds a
            // blocking HTTP call to that send.
            if (userOptIn && state != States.Ready && activeFlag) SetFunctionState();
            if (userOptIn && state == States.Ready && activeFlag) {
                try {
                    client.TrackEvent(name, props, metrics);
                } 
                catch (Exception ex) {
                    // Failures are stored instead of thrown, so callers only see them through
                    // GetStateMessage or GetState.
                    errorMessage = string.Format("(SendData) Application error: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Client is null unless initialization succeeded; the name is then kept for the client a
        /// later initialization creates. A null usr throws when it is not marked as encrypted.
        /// </summary>
        public void SetUsername(string usr, bool isEncrypted = false) {
            // The same hashing as the constructor applies, so a plain name becomes 20 hex
            // characters.
            user = isEncrypted ? usr : EncodeString(usr, 10);
            if (client != null) client.Context.User.AccountId = user;
        }

        // Sets the userspecific parameters to True
        public void OptIn() {
            try {
                if (!userOptIn && activeFlag) {
                    // Consent is set before sending, because SendData drops events without it.
                    userOptIn = true;
                    userOptMessage = "In - Analytics accepted";

                    var props = new Dictionary<string, string> {
                        { "user_encrypted", "true" },
                        { "user_consent", "true" }
                        };
                    SendData("session state", props);
                }
            }
            catch (Exception ex) {
                errorMessage = string.Format("(OptIn) Application error: {0}", ex.Message);
            }
        }

        // Sets the userspecific parameters to False. This will disable data sending
        public void OptOut() {
            try {
                if (userOptIn && activeFlag) {
                    var props = new Dictionary<string, string> {
                        { "user_encrypted", "true" },
                        { "user_consent", "false" }
                        };

                    // The withdrawal event is sent before userOptIn is cleared, because afterwards
                    // SendData would drop it.
                    SendData("session state", props);

                    userOptIn = false;
                    userOptMessage = "Out - Analytics not accepted";
                }
            }
            catch (Exception ex) {
                errorMessage = string.Format("(OptOut) Application error: {0}", ex.Message);
            }
        }

        // Flush the data being collected at the application
        public void FlushData() {
            // Unlike SendData, this does not check consent and does not retry the heartbeat.
            if (state == States.Ready && activeFlag) {
                try {
                    client.Flush();
                }
                catch (Exception ex) {
                    errorMessage = string.Format("(FlushData) Application error: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Reports only the last known values without contacting the endpoint; a null errorMessage
        /// is shown as empty.
        /// </summary>
        public string GetStateMessage() {
            return string.Format("ActiveFlag={0};StateMessage={1};ErrorMessage:{2};UserConsent:{3};DomainEncoded:{4}", 
                activeFlag ? "true" : "false",
                stateMessage,
                errorMessage == null ? string.Empty : errorMessage,
                userOptIn ? "true" : "false",
                flgUserDomainEncode ? "true" : "false");
        }

        public TelemetrySenderState GetState() {
            // Each call while active repeats the heartbeat, so the returned state is current but
            // the call can block.
            if (activeFlag) SetFunctionState();
            return new TelemetrySenderState {
                State = state,
                StateMessage = stateMessage,
                ErrorMessage = errorMessage,
                UserConsent = userOptIn, 
                ActiveFlag = activeFlag };
        }

        public void Enable() {
            // Only flips the flag; the state stays as last checked until the next SendData or
            // GetState.
            this.activeFlag = true;
        }

        public void Disable() {
            this.activeFlag = false;
        }
    }

    /// <summary>
    /// A snapshot of the sender's fields; the setters are internal, so only this assembly fills it.
    /// </summary>
    public class TelemetrySenderState {
        public TelemetrySender.States State { get; internal set; }
        public string StateMessage { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public bool UserConsent { get; internal set; }
        public bool ActiveFlag { get; internal set; }
    }
}
