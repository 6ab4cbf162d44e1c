/*
 * Turns Sentinel RMS integer status codes into display text using a fixed lookup table that is
 * built once, when the class is first used. GetErrorMessage is the single lookup path: it reads
 * the table and falls back to a generic string carrying the code for anything not listed.
 * GetFormattedErrorMessage wraps that result with an "Error N:" prefix. IsKnownErrorCode asks the
 * same table whether a code has an entry, so it is true exactly when GetErrorMessage returns a
 * table entry rather than the fallback. IsSuccess ignores the table and only compares against
 * zero. No method writes to the table, so the methods need no particular call order.
 */
using System.Collections.Generic;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components
{
    /// <summary>
    /// Static class to translate Sentinel RMS licensing error codes to human-readable error messages.
    /// </summary>
    public static class ThalesErrorCodeTranslator
    {
        /// <summary>
        /// Dictionary mapping Sentinel RMS error codes to their descriptions.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorCodeMap = new Dictionary<int, string>
        {
            // Success
            { 0, "Successful operation." },

            // Common Error Codes (210001-210241)
            { 210001, "Generic error when a licence is denied by a server. If reasons are known, more specific errors are given." },
            { 210002, "Feature name or version cannot be NULL." },
            { 210003, "Failed to find the specified Licence Manager host. Check your DNS settings and the hosts file." },
            { 210004, "Failed to figure out the Licence Manager correctly. Set the environment variable (LSHOST or LSFORCEHOST) to the name(s) of Licence Manager(s)." },
            { 210005, "The Licence Manager on the specified host is not available for processing the licence operation requests." },
            { 210006, "The specified feature is not licenced to run on this machine due to locking code mismatch of the Licence Manager or client." },
            { 210007, "Failed to release the token issued for the specified feature." },
            { 210008, "No more clients exist for this feature." },
            { 210009, "No more features available on the Licence Manager." },
            { 210011, "Error in calling the API function. Check the calling parameters." },
            { 210012, "Can be vendor ID mismatch. Check if the licensing libraries and licence generator belong to the same vendor." },
            { 210013, "The possible causes are: The internal encryption operation has failed. The default function for obtaining the hostname on which the licenced application is running has failed. Check hostname-IP resolution on a UNIX machine. The system call fails while calculating time (localtime and localtime_r function on UNIX OSes and time function on Windows). The licensing library is unable to construct a message." },
            { 210014, "The Licence Manager on the specified host is not responding to the client request. Check if the Licence Manager is up and running." },
            { 210015, "This user/machine has been excluded from accessing the specified feature." },
            { 210016, "Unknown shared ID given for the specified feature." },
            { 210017, "Probably no Licence Managers are running in this subnet." },
            { 210018, "The requested feature does not exist on the Licence Manager host. Diagnose further for locking mismatch and similar issues to understand why the licence failed to load." },
            { 210019, "The given licence code could not be added to the specified Licence Manager." },
            { 210020, "Failed to delete the specified licence from the Licence Manager on host." },
            { 210021, "The last update was done locally." },
            { 210022, "The last update was done by the Licence Manager." },
            { 210023, "This error can occur under the following scenarios: The vendor of the requesting application does not match with the Licence vendor. The Licence addition failed due to a mismatch between the vendor of the licence and the vendor of the isolated Licence Manager." },
            { 210024, "The specified feature is licenced by multiple vendors other than your vendor." },
            { 210025, "Could not understand the message received from the Licence Manager on the specified host. The versions of the client and Licence Manager are incompatible." },
            { 210026, "The following scenarios are possible: In case of a network licence, if the system clock of the Licence Manager host is tampered with. In case of a standalone licence, if the system clock is tampered with. When the standalone system is not initialized for handling a time tamper-enabled licence (commuter grace repository time tamper-enabled), and the application requests a licence. If the time tamper persistence files are deleted or corrupted, privileges are lowered when a user does not have sufficient permissions on the persistence path. When the Sentinel RMS persistence files are locked by security software and anti-virus programs running on the customer's machine. In such cases, whitelisting the persistence path is the recommended workaround. If the serial number information mismatches with the corresponding standalone persistence initialization licence string and client library." },
            { 210027, "You are not authorized to perform the requested operation." },
            { 210028, "Cannot perform this operation on the domain name specified." },
            { 210035, "Cannot change the specified log filename on the specified Licence Manager host." },
            { 210036, "Machine's fingerprint mismatch for this feature." },
            { 210037, "The duration of the specified trial licence is exhausted." },
            { 210038, "The attempts to update licence have failed to reach the Licence Manager." },
            { 210039, "Returned all the tokens for this feature." },
            { 210040, "The specified client handle is associated with a queued request." },
            { 210041, "The specified client handle is associated with an active request. It is not a queued request." },
            { 210042, "Ambiguous client handle. The specified client handle is not associated with any request." },
            { 210043, "Queued request denied for this application since the queue is already full." },
            { 210044, "Could not find the specified client for this feature." },
            { 210045, "Client not authorized for the specified action for this feature." },
            { 210047, "Processing not done because the current leader is not known." },
            { 210048, "The Licence Manager already exists in the redundant Licence Manager pool." },
            { 210049, "The given Licence Manager name does not exist in the redundant Licence Manager pool." },
            { 210050, "The file open error." },
            { 210051, "The specified host name is either not valid or cannot be resolved." },
            { 210052, "The Licence Manager fails to identify the client application version. The versions of the client and Licence Manager are incompatible." },
            { 210053, "A non-redundant Licence Manager contacted for redundant Licence Manager-related information." },
            { 210054, "Message forwarded to the leader Licence Manager." },
            { 210055, "Update Failure. Contact another failover Licence Manager." },
            { 210056, "IP address given cannot be resolved." },
            { 210057, "Hostname given is unresolved." },
            { 210058, "Invalid IP address format." },
            { 210059, "Licence Manager is synchronizing the distribution table." },
            { 210060, "The redundant Licence Manager pool already has the maximum number of Licence Managers. No more Licence Managers can be added." },
            { 210061, "The redundant Licence Manager pool has only one Licence Manager. It cannot be deleted." },
            { 210062, "This feature is either unavailable on the Licence Manager or the Licence Manager is non-redundant." },
            { 210063, "The token for this feature cannot be issued because of the majority rule failure." },
            { 210064, "Configuration file modifications failed. Check the given parameters." },
            { 210065, "A non-redundant feature given for redundant feature-related operation." },
            { 210066, "Cannot find trial usage information for the given feature." },
            { 210067, "Failure in retrieving the trial usage information for the given feature." },
            { 210069, "Application is not linked with the integrated library." },
            { 210070, "When the licenced application fails to find the commuter licence token on the target system. A few possible reasons can be: The commuter licence token is not checked out for this client. The commuter licence token has expired. The RMS files on the system are tampered with." },
            { 210072, "No more checked-out commuter code exists on the client." },
            { 210073, "Failed to get client commuter info on this Licence Manager." },
            { 210074, "Unable to uninstall the client commuter licence." },
            { 210075, "The possible causes are: If the client or Licence Manager-side commuter persistence data is corrupt, then the local/remote checkout returns this error. To resolve this condition, clean up the corrupt persistence. If the refresh call is delayed and the client does not receive a message from the Licence Manager while licence check-out, this error is returned. To resolve this, you can increase the time-out interval. When an attempt is made to check out a newer version licence for an application licenced using an older version of the licensing library, this error is returned." },
            { 210076, "A non-commuter licence is requested for commuter-related operation by this client." },
            { 210078, "Invalid commuter information from the client." },
            { 210079, "The client already exists on this Licence Manager." },
            { 210081, "The client commuter licence already exists on this system." },
            { 210082, "Error specific to the redundant Licence Manager pool setup." },
            { 210083, "Error in installing the commuter authorization code." },
            { 210085, "Error in obtaining the locking information of the client." },
            { 210086, "The remote locking code string is invalid." },
            { 210087, "Cannot issue commuter code. Licence expiration is earlier than the number of days requested for the commuter code." },
            { 210088, "Operating in standalone mode using a terminal client is not allowed by the vendor." },
            { 210089, "Feature is not supported in network-only licensing library." },
            { 210090, "The specified file type is not supported." },
            { 210091, "The requested operation is not supported on the Licence Manager." },
            { 210092, "The given licence code is invalid. Hence, it could not be added to this Licence Manager." },
            { 210093, "The given licence code is already added to the specified Licence Manager." },
            { 210097, "Licence upgrade feature is not allowed for redundant commuter and trial licences." },
            { 210098, "The specified feature exists on this machine and it is already marked for check-in." },
            { 210102, "A network Licence Manager is contacted for standalone-related information." },
            { 210103, "The contacted feature is a repository licence." },
            { 210104, "A commuter token has already been checked out for this licence." },
            { 210105, "Licence with given feature/version is either not available on the Licence Manager or belongs to a different vendor." },
            { 210106, "Corrupt revocation message." },
            { 210107, "The received number of licences to revoke is out of range." },
            { 210108, "MD5 plugin load failure." },
            { 210109, "MD5 plugin execution failure." },
            { 210110, "This feature has less number of total licences." },
            { 210111, "Default group does not has sufficient licences reconfigure your user reservation file." },
            { 210112, "Currently required number of licences are not free for revocation in the default group." },
            { 210113, "Invalid session ID." },
            { 210114, "Invalid password for revocation." },
            { 210115, "Internal server error." },
            { 210116, "Infinite revocation is not possible with enabled group distribution." },
            { 210117, "Infinite licence in use." },
            { 210118, "Licence has infinite keys. Only an infinite licence revocation request is allowed for this licence." },
            { 210119, "Ticket generation error." },
            { 210120, "Revocation feature is not supported for the given licence version." },
            { 210121, "Redundant licence unsupported." },
            { 210123, "Failure occurred due to unexpected challenge packet received from the Licence Manager." },
            { 210124, "Revocation feature is not supported for trial licences." },
            { 210125, "Required locking criteria for local request is not available on your machine." },
            { 210126, "Minimum number of locking criteria for local request is not found." },
            { 210127, "Remote checkout is not available for a repository licence." },
            { 210128, "This feature cannot run as installation of grace licence is failed." },
            { 210130, "No active client handle exists." },
            { 210131, "The licensing library is not initialized." },
            { 210132, "The licensing library is already in the initialized state." },
            { 210133, "Resource lock failure - concurrent access conflict. Retry the operation." },
            { 210139, "No more licences." },
            { 210140, "No licence found with the specified feature/version/hash." },
            { 210141, "Licence in use." },
            { 210142, "Set licence precedence failed." },
            { 210143, "Store access error." },
            { 210147, "Lock selector invalid." },
            { 210148, "Lock code not supported." },
            { 210149, "Lock code version invalid." },
            { 210150, "Lock code invalid." },
            { 210151, "No available machine ID." },
            { 210152, "Failure in initializing the Licence Generator library." },
            { 210153, "The specified trial feature is not accessible." },
            { 210154, "Trial licence data inconsistent for this feature." },
            { 210155, "Trial licence date restriction error for this feature." },
            { 210156, "When the trial licence precedence is zero or the trial licence persistence data is corrupted." },
            { 210165, "No network library." },
            { 210186, "No update required." },
            { 210188, "Licence start date not reached." },
            { 210210, "Grace code length exceeds maximum limit. The grace licence installation fails on the customer's computer if you have specified lengthy values for properties like feature name, feature version, vendor information, and secret text." },
            { 210211, "No more fingerprint information is available." },
            { 210212, "No fingerprint information is available on the specified index." },
            { 210213, "Licence deletion is not supported for the following licences: Checked out commuter licence tokens residing on the local computers Grace licences being used on the non-networked computers Licences in the redundant licence files (lservrlf)" },
            { 210215, "Expired commuter code." },
            { 210216, "Commuter code start date not yet reached." },
            { 210217, "The matching record is not found in the usage log file." },
            { 210235, "Older permission tickets (earlier than v8.5.3) are not supported in the new network revocation API (introduced in v8.5.3)." },
            { 210237, "A deferred revocation has been scheduled successfully." },
            { 210238, "A deferred revocation request has already been executed for this licence." },
            { 210239, "Deferred revocation is not allowed if any commuter tokens are already issued or a repository licence has been successfully requested for the given feature-version." },
            { 210240, "Licence resource is locked by another process." },
            { 210241, "Rate limit breached." },

            // Internal API Errors (214097-214114)
            { 214097, "The client handle refers to an invalid licensing system context." },
            { 214098, "Could not locate enough licensing resources to licence this feature. Check if enough licence tokens are available for the feature." },
            { 214099, "The licensing system is not available. No longer applicable." },
            { 214100, "Default error for licence update-related API. When the API cannot update the licence because the key lifetime has expired and licence renewal has failed." },
            { 214101, "No licence code is available for this feature on the specified host." },
            { 214102, "All licence tokens with the Licence Manager for this feature are already in use." },
            { 214103, "Insufficient system resources (like memory) are available to complete the request." },
            { 214104, "Unable to talk to this host. Diagnose for network availability." },
            { 214105, "When the API could not find the error message." },
            { 214106, "When the API deals with an unknown error code. Hence, it cannot print the error message." },
            { 214107, "Bad index. No longer applicable." },
            { 214108, "No additional units are available for this feature. No longer applicable." },
            { 214109, "The feature cannot run as the licence expiration date has been reached." },
            { 214110, "Input buffer too small string may be truncated." },
            { 214111, "Failed in performing the requisite operation." },
            { 214112, "The feature cannot run as the total number of days allowed in the grace period has been consumed." },
            { 214113, "This feature cannot run as the grace period cannot be determined." },
            { 214114, "The feature cannot run as the total number of hours allowed in the grace period has been consumed." },
        };

        /// <summary>
        /// Gets the human-readable error message for a Sentinel RMS error code.
        /// </summary>
        /// <param name="errorCode">The Sentinel RMS error code.</param>
        /// <returns>A human-readable error message.</returns>
        public static string GetErrorMessage(int errorCode)
        {
            // TryGetValue does a single hash lookup and sets message only when the key exists.
            // Codes inside the commented ranges but absent from the table, such as 210010 or
            // 210029, miss here just like codes outside those ranges. The table is filled by a
            // collection initializer, which calls Add for each entry. A repeated key would
            // therefore throw while the class is first initialized, and every method would then
            // fail with a TypeInitializationException.
            if (ErrorCodeMap.TryGetValue(errorCode, out string message))
            {
                // For example, 210139 returns "No more licences." and 0 returns "Successful
                // operation.", so callers get text even for the success code.
                return message;
            }

            // The fallback means the result is never null for any int, including negative values;
            // for example, 999 yields "Unknown Sentinel error (code: 999)". IsKnownErrorCode
            // answers whether a code is listed, so callers don't have to match this text.
            return $"Unknown Sentinel error (code: {errorCode})";
        }

        /// <summary>
        /// Checks if the error code represents a successful operation.
        /// </summary>
        /// <param name="errorCode">The Sentinel RMS error code.</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public static bool IsSuccess(int errorCode)
        {
            // Only the exact value 0 counts as success. Table entries that read as informational,
            // such as 210021 (last update done locally) or 210054 (message forwarded to the
            // leader), still return false here. Because this check ignores the table, 0 is the
            // only code for which both IsSuccess and IsKnownErrorCode are true.
            return errorCode == 0;
        }

        /// <summary>
        /// Gets a formatted error message with the error code included.
        /// </summary>
        /// <param name="errorCode">The Sentinel RMS error code.</param>
        /// <returns>A formatted string with error code and message.</returns>
        public static string GetFormattedErrorMessage(int errorCode)
        {
            // Reusing GetErrorMessage keeps the lookup and the fallback text in one place. As a
            // result, an unknown code appears twice in the output: 42 gives "Error 42: Unknown
            // Sentinel error (code: 42)".
            string message = GetErrorMessage(errorCode);
            // Known codes come out as "Error <code>: <text>"; for example, 210139 gives "Error
            // 210139: No more licences.". Code 0 also gets the prefix and becomes "Error 0:
            // Successful operation.", so the word "Error" here does not by itself mean the
            // operation failed.
            return $"Error {errorCode}: {message}";
        }

        /// <summary>
        /// Checks if the error code is a recognized Sentinel RMS error code.
        /// </summary>
        /// <param name="errorCode">The Sentinel RMS error code.</param>
        /// <returns>True if it's a known error code, false otherwise.</returns>
        public static bool IsKnownErrorCode(int errorCode)
        {
            // This checks key presence only, so it agrees exactly with whether GetErrorMessage
            // returns a table entry. Because 0 is a key, the success code also counts as known,
            // and any code missing from the table returns false.
            return ErrorCodeMap.ContainsKey(errorCode);
        }
    }
}
