/*
 * Fills an Avalonia ResourceDictionary with the English (en-GB) text for the licence manager's
 * screens, menus, dialogs, status labels and error messages, each stored under a string key. The
 * one static method sets up a XAML loading context tied to the dictionary it is given and reserves
 * room for every entry. It then adds each key and value pair in a fixed order, and ends by
 * attaching and completing the name scope. The caller creates the dictionary and passes it in; it
 * is filled in place and nothing is returned. Many values are composite format templates with
 * numbered placeholders that whoever reads them must fill.
 */
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class ii
    {
        /// <summary>
        /// Loads the entries into rootInstance, the dictionary that is both the root and the target
        /// of this load. The serviceProvider is passed to the context so that markup services can
        /// be resolved during loading. The method keeps no state between calls. Running it twice on
        /// the same dictionary adds the same keys a second time.
        /// </summary>
        static public void bdw(global::System.IServiceProvider serviceProvider, global::Avalonia.Controls.ResourceDictionary rootInstance)
        {
            // The context carries the service provider, one extra parent-stack object, and the
            // avares URI of the source document. That URI names the application resource the
            // entries come from and acts as the base for any relative references made while
            // loading.
            var xamlIlctx = new global::XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>((global::System.IServiceProvider)serviceProvider, new object[]{(object)ip.Singleton}, "avares://MELVENIX.One.Licensing.Thales.LicenceManager/Lang/en-GB.axaml");
            // RootObject and IntermediateRoot are both the passed-in dictionary, so anything that
            // asks the context for the root during loading gets the same instance that is being
            // filled.
            xamlIlctx.RootObject = rootInstance;
            xamlIlctx.IntermediateRoot = rootInstance;
            
            var __parent1 = rootInstance;
            // The type pattern also fails when rootInstance is null, and in that case the capacity
            // step is skipped.
            if (__parent1 is global::Avalonia.Controls.ResourceDictionary __xamlIlParentDictionary0)
            {
                // The number 268 matches the count of Add calls that follow. On an empty
                // dictionary this reserves 0 + 268 slots, so the dictionary does not have to grow
                // partway through. If entries are added or removed, change this figure to match; a
                // wrong figure only affects how many times the dictionary resizes, not which
                // entries end up in it.
                __xamlIlParentDictionary0.EnsureCapacity(__xamlIlParentDictionary0.Count + 268);
            }
            // Entries are added one after another in source order. Every key below appears once,
            // and a lookup by key gets exactly one value. Keep new keys unique and use the same
            // key names in the other language dictionaries, so that switching language finds every
            // entry.
            __parent1.Add("NoActiveLicenseDetected", "No active licence detected for the software.");
            __parent1.Add("ForInformationOnObtaining", "For information on obtaining and installing your licence visit the:");
            // The \' escape is a plain apostrophe in C#. The \n puts a real line break into the
            // displayed text, so this message shows as two lines and ends with a colon, ready for
            // a link placed after it.
            __parent1.Add("ActivationWithAccessKeyInformationMessage", "You\'ll need an access key to activate the software.\nFor help obtaining your access key, please visit the:");
            __parent1.Add("IfThisIsUnexpected", "If this is unexpected, please contact support.");
            __parent1.Add("Reset", "Reset");
            __parent1.Add("Close", "Close");
            __parent1.Add("ActivateTextOnly", "Activate");
            // The four ActivateText keys cover each mix of version label and release date, with
            // one to three arguments. ActivateTextDescriptionVersionLabelVersionDate takes a
            // description, a label and a date string. Given "Suite", "X" and a date string D, it
            // gives "Activate Suite X (Released: D)". The shorter variants leave out the parts
            // they lack.
            __parent1.Add("ActivateTextDescriptionVersionLabelVersionDate", "Activate {0} {1} (Released: {2})");
            __parent1.Add("ActivateTextDescriptionVersionDate", "Activate {0} (Released: {1})");
            __parent1.Add("ActivateTextDescriptionVersionLabel", "Activate {0} {1}");
            __parent1.Add("ActivateTextDescription", "Activate {0}");
            // The portal name is literal text, so any change to where users get their keys means
            // editing this value in each language.
            __parent1.Add("EnterAccessKey", "Enter the access key from portal.example");
            __parent1.Add("Activate", "Activate");
            __parent1.Add("LockToDevice", "Lock to device");
            __parent1.Add("ActivateWithAccessKey", "Activate using an access key");
            __parent1.Add("Back", "Back");
            __parent1.Add("ActivationSuccessful", "Activation successful");
            __parent1.Add("Activated", "Activated");
            __parent1.Add("Locked", "Locked");
            __parent1.Add("NotLocked", "Not Locked");
            __parent1.Add("LockingNotPossible", "Locking not possible");
            __parent1.Add("LockedWithAnotherKey", "Locked with another key");
            __parent1.Add("ActivateLicense", "Activate Licence");
            // This string and the reset confirmation below use \n to split the warning into
            // separate lines inside a confirmation dialog.
            __parent1.Add("ActivationConfirmationMessage", "This activation operation can only be reverted by MELVENIX.\nAre you sure that you have selected the correct products for activation?");
            __parent1.Add("ResetLicense", "Reset Licence");
            __parent1.Add("ResetLicenseConfirmationMessage", "This reset will clear your licence on this device only and will not make it available for another user.\nTo release the licence for reassignment, you must contact MELVENIX directly.\nAre you sure you want to proceed with the reset?");
            __parent1.Add("ExpirationDate", "Expiration Date");
            __parent1.Add("SlaEndDate", "SLA End Date");
            __parent1.Add("LeaseExpirationDate", "Lease Expiration");
            __parent1.Add("SeatsAvailable", "Quantity");
            // A two-argument template: 3 and 5 give "3 of 5". The order of arguments matters,
            // because {0} comes first in the text.
            __parent1.Add("SeatsAvailableFormat", "{0} of {1}");
            __parent1.Add("KeyEnteredSuccessful", "Valid access key registered.");
            __parent1.Add("Products", "Products");
            __parent1.Add("ProductAddOns", "Product add-ons");
            __parent1.Add("ProductName", "Product Name");
            // The key and the value differ here: Information shows as "Status" and, below,
            // Concurrent shows as "Usage". So the displayed word cannot be found by searching for
            // the key name.
            __parent1.Add("Information", "Status");
            __parent1.Add("Actions", "Actions");
            __parent1.Add("Concurrent", "Usage");
            __parent1.Add("RestartApplication", "Restart application");
            __parent1.Add("SelectOneOrMoreProducts", "Select one or more products to lock to your device");
            __parent1.Add("SelectAll", "Select all");
            __parent1.Add("ChooseOneOfTheFollowing", "Choose one of the methods below to continue:");
            __parent1.Add("SelectProductGroup", "Select Product Group");
            __parent1.Add("SelectProductGroupDescription", "Multiple product groups are available.\nPlease select which product you would like to activate:");
            __parent1.Add("ActivateOfflineDisabled", "Activate on an offline computer (not currently available)");
            __parent1.Add("ActivateOffline", "Activate on an offline computer");
            __parent1.Add("Next", "Next");
            // A leading underscore in an Avalonia menu header marks the next letter as its
            // keyboard access key. So "_File" shows as "File", with F as the mnemonic.
            // SettingsTitle and AboutTitle keep the same words without the underscore, for places
            // where no access key is wanted.
            __parent1.Add("File", "_File");
            __parent1.Add("Exit", "_Exit");
            __parent1.Add("Language", "_Language");
            __parent1.Add("English", "English");
            __parent1.Add("Spanish", "Spanish");
            __parent1.Add("Chinese", "Chinese");
            __parent1.Add("Help", "_Help");
            __parent1.Add("Settings", "_Settings");
            __parent1.Add("SettingsTitle", "Settings");
            __parent1.Add("About", "_About");
            __parent1.Add("AboutTitle", "About");
            __parent1.Add("LicenceActivation", "Licence Activation");
            __parent1.Add("Version", "Version");
            __parent1.Add("OK", "OK");
            __parent1.Add("Save", "Save");
            __parent1.Add("Cancel", "Cancel");
            __parent1.Add("LogLevel", "Log level");
            __parent1.Add("LoggingToFileEnabled", "Basic logging to file enabled");
            __parent1.Add("LoggingToThalesFileEnabled", "Extended logging enabled (slow!)");
            __parent1.Add("LoggingToConsoleEnabled", "Logging to console enabled");
            __parent1.Add("DisablePingCheck", "Disable ping check (skip network reachability test)");
            // The range 1000-60000 is written out as literal text in both this label and the next
            // validation message. If the accepted range changes, both values must be edited, and
            // so must their translations. As a check, 60000 ms is the "60 seconds" the message
            // quotes.
            __parent1.Add("MaxRetryDelayMs", "Maximum retry delay (milliseconds, 1000-60000)");
            __parent1.Add("MaxRetryDelayMustBeBetween1And60Seconds", "Maximum retry delay must be between 1000 and 60000 milliseconds (1-60 seconds)");
            // The range 1 to 65,535 covers every valid TCP port number except 0. The thousands
            // separator is only for display.
            __parent1.Add("ServerPortMustBeBetween1And65535", "Server port must be between 1 and 65,535");
            __parent1.Add("AccessKey", "Access key");
            __parent1.Add("InvalidAccessKey", "Invalid access key. Please check and try again.");
            __parent1.Add("LicenceMode", "Licence type");
            __parent1.Add("SCPEnvironmentVariable", "Licensing System Environment Variable");
            __parent1.Add("Perpetual", "Perpetual");
            __parent1.Add("NotApplicable", "N/A");
            __parent1.Add("NotActivated", "Not Activated");
            __parent1.Add("ProductNotCheckedYet", "Product not checked yet");
            __parent1.Add("ActivationNotPossible", "Activation not possible");
            // ExpiresIn and ExpiresInHours differ only in their unit. Given 12 and a formatted
            // date string, the first gives "Expires in 12 days (...)", with the date string in the
            // brackets.
            __parent1.Add("ExpiresIn", "Expires in {0} days ({1})");
            __parent1.Add("ExpiresInHours", "Expires in {0} hours ({1})");
            // NotLicensed and NotActivated hold nearly the same text and differ only in capitals.
            // The two are kept separate so that each can be translated on its own.
            __parent1.Add("NotLicensed", "Not activated");
            __parent1.Add("ResetLicence", "Reset licence");
            __parent1.Add("ForceSynchronization", "Force synchronization");
            __parent1.Add("AreYouSureYouWouldLikeToReset", "Are you sure you would like to reset the licence?");
            __parent1.Add("LicenceSlaValid", "Valid until {0}");
            __parent1.Add("NoLicenceFileSelected", "No licence file selected");
            __parent1.Add("LicenceFileDoesNotExist", "Licence file does not exist");
            __parent1.Add("LicenceFileIsEmpty", "Licence file is empty");
            __parent1.Add("LogFilePath", "Log file path (including file name)");
            // The four log level labels each describe the level and everything more severe that it
            // includes, from Debug down to Error.
            __parent1.Add("Debug", "Debug (all messages)");
            __parent1.Add("LogLevelInformation", "Information (includes warnings and errors)");
            __parent1.Add("LogLevelWarning", "Warning (includes errors)");
            __parent1.Add("Error", "Error (errors only)");
            __parent1.Add("LogFilePathRequired", "Log file path is required");
            __parent1.Add("LogFilePathDirectoryDoesNotExist", "Log file path directory does not exist");
            __parent1.Add("LogFilePathMustBeAValidPath", "Log file path must be a valid path");
            __parent1.Add("LogFilePathMustHaveAnExtension", "Log file path must have an extension");
            __parent1.Add("ReturnLicense", "Return licence");
            __parent1.Add("ActivateANewLicense", "Add another access key");
            __parent1.Add("FeatureNotAvailable", "{0} is not activated");
            // The double space after each full stop in this value and several others is part of
            // the stored text and shows as written.
            __parent1.Add("LicenseVersionNotHighEnough", "This version is only compatible with SLA\'s expiring after {0}.  The current licence SLA expired on {1}");
            __parent1.Add("LicenseExpired", "Licence has expired.");
            // {0} takes an error code from the licensing library. The message only shows the code
            // and does not explain it.
            __parent1.Add("ThalesError", "Internal error.  Thales error code: {0}.");
            __parent1.Add("CloudLicenseError", "Cloud licence error. The access key may have expired or is invalid.");
            __parent1.Add("InvalidThalesErrorXml", "Internal error processing Thales Xml file");
            __parent1.Add("LicenceDoesNotSupportThisVersion", "The licence does not support this version");
            __parent1.Add("AllLicencesInUse", "All licences in use");
            __parent1.Add("ImportAnotherLicence", "Import another licence file");
            __parent1.Add("DisableTheLicenseInYourLocalConfiguration", "Disable this license in your local configuration");
            __parent1.Add("EnableTheLicenseInYourLocalConfiguration", "Enable this license in your local configuration");
            __parent1.Add("LicenceStatusTextOnly", "Licence status");
            // These mirror the four ActivateText variants, using the same argument order and
            // counts for the status heading.
            __parent1.Add("LicenceStatusTextDescriptionVersionLabelVersionDate", "Licence status for {0} {1} (Released: {2})");
            __parent1.Add("LicenceStatusTextDescriptionVersionDate", "Licence status for {0} (Released: {1})");
            __parent1.Add("LicenceStatusTextDescriptionVersionLabel", "Licence status for {0} {1}");
            __parent1.Add("LicenceStatusTextDescription", "Licence status for {0}");
            __parent1.Add("RemoteConnectionError", "This licence configuration does not support use over a remote connection");
            __parent1.Add("UnexpectedErrorConfiguringLicensing", "Unexpected error configuring licensing : {0}");
            __parent1.Add("FailedToUninstallNetworkLicenseLicenseInUse", "Failed to uninstall licence for feature {0} as licence is in use.  Please exit from the product and try again.");
            __parent1.Add("FailedToUninstallNetworkLicense", "Failed to uninstall licence : {0}");
            // The install and uninstall failure templates take one argument, except
            // FailedToInstallNetworkLicense, which takes two: a licence line and a reason. For
            // example, L and R give "Failed to install licence line : L - R".
            __parent1.Add("FailedToInstallNetworkLicenseDuplicateLine", "Failed to install licence.  Duplicate licence line detected : {0}");
            __parent1.Add("FailedToInstallNetworkLicenseInvalidLockingCode", "Failed to install licence. Invalid locking code : {0}");
            __parent1.Add("FailedToInstallNetworkLicense", "Failed to install licence line : {0} - {1}");
            __parent1.Add("FailedToCancelLease", "Failed to cancel lease: {0}");
            // Only the words differ from SeatsAvailableFormat: 2 and 10 give "2 of 10 seats
            // available".
            __parent1.Add("CloudUsage", "{0} of {1} seats available");
            __parent1.Add("NoCloudLicensesAvailable", "No cloud licences available");
            __parent1.Add("NoNetworkLicensesAvailable", "No network licences available");
            __parent1.Add("ActivateUsingNetworkServer", "Activate using a network server");
            __parent1.Add("EnterNetworkServer", "Enter the address of the network licence server.");
            __parent1.Add("EnterUnifiedActivationEntry", "Enter a cloud or device-locked key or the name of a licence server here.");
            __parent1.Add("NetworkServerUnreachable", "Could not connect to network server");
            __parent1.Add("CannotContactLicenseServer", "Cannot contact the licence server. Please check your network connection and try again.");
            // The single quotes around {0} are part of the text, so a server name S shows as 'S'.
            // The port message adds the port as {1}.
            __parent1.Add("NetworkServerNotReachablePing", "Network server \'{0}\' is not reachable (ping failed)");
            __parent1.Add("NetworkServerNotReachablePort", "Network server \'{0}\' is not reachable on port {1}");
            // The environment variable name is written into both messages as literal text. It is
            // not looked up or filled in at display time.
            __parent1.Add("MultipleScpConfigPaths", "Found multiple paths specified in the SCP_CONFIG_FILEPATH_DNVAS environment variable.  This will cause problems when checking for licenses.");
            __parent1.Add("NoScpEnvironmentVariableDefined", "The SCP_CONFIG_FILEPATH_DNVAS environment variable has not been set.  This will cause problems when checking for licenses.");
            __parent1.Add("UsageLimitReached", "All licences are currently in use.");
            __parent1.Add("LicenseModeNotSet", "Licence mode has not been set");
            __parent1.Add("FileError", "Error reading licence file");
            __parent1.Add("DownloadNotAllowed", "Activation not possible.");
            // The first version names both customers, with {0} as the new one and {1} as the
            // previous one. The second names only the new customer, for when there is no previous
            // one to show.
            __parent1.Add("NewAccessKeyDifferentCustomer1", "The new access key is related to customer {0}.  The previous access key was related to {1}, it is not possible to use a different customer access key.  Please contact support.");
            __parent1.Add("NewAccessKeyDifferentCustomer2", "The new access key is related to customer {0}, it is not possible to use a different customer access key.  Please contact support.");
            __parent1.Add("VendorUsageData", "Vendor usage data");
            __parent1.Add("EMSAvailabilityError", "Could not connect to cloud license server - {0}.  Please check your internet connection and firewall settings.");
            __parent1.Add("ConfigurationFileNotFound", "The configuration file \'{0}\' was not found.");
            __parent1.Add("ErrorReadingFile", "Error reading file: \'{0}\'.");
            __parent1.Add("LicenseSupport", "Licence Support Page");
            __parent1.Add("LinkToLogs", "Show Logfile");
            __parent1.Add("EnableLoggingInSettings", "Enable Logging in Settings");
            __parent1.Add("RemoteConnection", "Remote connection.");
            __parent1.Add("CheckingLicences", "Checking licences");
            __parent1.Add("ViewLicenceDetails", "View Licence Details");
            __parent1.Add("ServerNameLabel", "Server");
            __parent1.Add("ServerPortLabel", "Port");
            __parent1.Add("ServerNameColumnHeader", "Server Name");
            __parent1.Add("ConnectionTestColumnHeader", "Connection Test");
            __parent1.Add("PriorityColumnHeader", "Priority");
            __parent1.Add("ServerConnectionTestColumnHeader", "Server Connection Test");
            __parent1.Add("LicenceCheckColumnHeader", "Licence Check");
            __parent1.Add("SynchronizingLicencesPleaseWait", "Synchronizing licences, please wait...");
            __parent1.Add("LicencesSynchronized", "Licences synchronized.");
            __parent1.Add("UpdatePleaseWait", "Updating, please wait ...");
            __parent1.Add("OverlaySynchronizing", "Synchronizing device-locked licences");
            // A two-argument overlay line: a step name as {0} and the elapsed time as {1}. For
            // example, "Checking licence availability" and a time T give "Checking licence
            // availability - elapsed T".
            __parent1.Add("OverlaySynchronizingDetail", "{0} - elapsed {1}");
            __parent1.Add("OverlaySynchronizingStarting", "Contacting licence server ...");
            __parent1.Add("LicenceTypeDeviceLocked", "Device-locked");
            // The escaped \" puts double quotes around the server name in the shown text.
            __parent1.Add("OverlayCheckingServer", "Checking server \"{0}\"");
            __parent1.Add("OverlayCheckingCloudLicence", "Checking cloud licence");
            __parent1.Add("OverlayCheckingNetworkLicence", "Checking network licence");
            __parent1.Add("OverlayCheckingAvailability", "Checking licence availability");
            __parent1.Add("OverlayRefreshingView", "Refreshing licence view");
            __parent1.Add("CheckingAvailabilityPleaseWait", "Checking availability, please wait...");
            __parent1.Add("DownloadingLeaseLicencesPleaseWait", "Downloading lease licence(s), please wait...");
            __parent1.Add("DeviceLockedSynchronizationMayTakeMinutes", "Updating device-locked licences. Synchronization may take several minutes; please wait...");
            __parent1.Add("DeviceLockedSynchronizationInProgressRetryLater", "Synchronization is still in progress in the background. Please wait and restart the application later to retry.");
            __parent1.Add("RefreshingAvailabilityPleaseWait", "Refreshing availability, please wait...");
            __parent1.Add("RefreshingViewPleaseWait", "Refreshing view, please wait...");
            __parent1.Add("CheckingLeaseLicensesPleaseWait", "Checking Lease Licenses, please wait...");
            __parent1.Add("LeaseEntitlementRefreshUnavailable", "Internet connection unavailable. Using the last known device-locked licence information.");
            __parent1.Add("LeaseEntitlementRefreshFailed", "Unable to refresh the entitlement. Using the last known device-locked licence information.");
            __parent1.Add("LeaseEntitlementNotAvailable", "The entitlement is no longer available or you are not authorized to access it. The entitlement has been removed from this device.");
            // {0} is placed in the middle of the phrase. Given an entitlement number N, it reads
            // "Checking Entitlement N Licenses, please wait...".
            __parent1.Add("CheckingEntitlementLicensesPleaseWait", "Checking Entitlement {0} Licenses, please wait...");
            __parent1.Add("GettingProductKeysPleaseWait", "Getting product keys, please wait...");
            __parent1.Add("DownloadingProductKeysPleaseWait", "Downloading product keys, please wait...");
            __parent1.Add("UpdatingProductListPleaseWait", "Updating product list, please wait...");
            __parent1.Add("UpdatingViewPleaseWait", "Updating view, please wait...");
            // Together with the other "please wait" entries, these are progress messages for
            // long-running steps such as synchronising, resetting and downloading. They are kept
            // apart from the final confirmations like ResettingFinished.
            __parent1.Add("ResettingLeaseForEntitlementPleaseWait", "Resetting lease for entitlement number {0}, please wait...");
            __parent1.Add("ResettingSettingsPleaseWait", "Resetting settings, please wait...");
            __parent1.Add("UpdatingProductsPleaseWait", "Updating products, please wait...");
            __parent1.Add("RemovingProductsPleaseWait", "Removing products, please wait...");
            __parent1.Add("ResettingFinished", "Resetting finished.");
            __parent1.Add("ConfiguringNetworkServerPleaseWait", "Configuring the network server connection, please wait...");
            __parent1.Add("TestingNetworkServerPleaseWait", "Testing the network server connection, please wait...");
            __parent1.Add("ResettingNetworkPleaseWait", "Resetting, please wait...");
            __parent1.Add("ResettingAccessKeyPleaseWait", "Resetting access key, please wait...");
            // The key Entitlements is displayed as "Access key", the same wording used by
            // AccessKey and AccessKeyTabHeader.
            __parent1.Add("Entitlements", "Access key");
            // The angle brackets are plain characters in a C# string. They appear as written.
            __parent1.Add("NoProducts", "<No Products>");
            __parent1.Add("OpenLogfile", "Open Logfile");
            __parent1.Add("OpenNativeLogfile", "Open Native Logfile");
            __parent1.Add("OpenExtendedLogfile", "Open Extended Logfile");
            __parent1.Add("AnalyzeLogs", "Analyze Logs");
            __parent1.Add("LogAnalysisTitle", "Log Analysis");
            __parent1.Add("LogAnalysisHeader", "Licensing log analysis report");
            __parent1.Add("LogAnalysisInProgress", "Analyzing log files...");
            __parent1.Add("CopyToClipboard", "Copy to clipboard");
            __parent1.Add("NoProductsWithAvailableLicences", "There are no products with available licences.");
            __parent1.Add("AllProductsActivated", "All products are locked.");
            __parent1.Add("SomeProductsActivated", "Some products are locked.");
            __parent1.Add("AllProductsAvailableForActivation", "All products available for activation.");
            __parent1.Add("SomeProductsAvailableForActivation", "Some products available for activation.");
            __parent1.Add("ProductFeatures", "Product Features");
            __parent1.Add("FeatureAvailability", "Feature availability");
            __parent1.Add("FeatureAvailabilityNetwork", "Feature availability in Network mode");
            __parent1.Add("FeatureAvailabilityCloud", "Feature availability in Cloud mode");
            __parent1.Add("FeatureAvailabilityDeviceLocked", "Feature availability in Device-locked mode");
            __parent1.Add("RefreshServerTooltip", "Re-check this server");
            __parent1.Add("CheckingFeatures", "Checking feature availability...");
            __parent1.Add("Available", "Available");
            __parent1.Add("NotAvailable", "Not Available");
            __parent1.Add("AccessKeyTabHeader", "Access Key");
            __parent1.Add("NetworkServerTabHeader", "Network Server");
            // AddServerButton, AddEntryButton and AddKeyButton share the same text but are
            // separate keys, so each button can be reworded on its own.
            __parent1.Add("AddServerButton", "Add");
            __parent1.Add("AddEntryButton", "Add");
            __parent1.Add("DescriptionLabel", "Description (optional)");
            __parent1.Add("DescriptionWatermark", "(optional)");
            __parent1.Add("DescriptionColumnHeader", "Description");
            // The label states the priority rule shown to users: the first listed server is
            // highest. The move up and move down tooltips use the same wording.
            __parent1.Add("ConfiguredServersLabel", "Configured servers (first = highest priority)");
            __parent1.Add("NetworkLicenceTabLabel", "Network licences");
            __parent1.Add("MoveUpTooltip", "Move up (higher priority)");
            __parent1.Add("MoveDownTooltip", "Move down (lower priority)");
            __parent1.Add("RemoveServerTooltip", "Remove server");
            __parent1.Add("ActiveCloudKeyLabel", "Active cloud key");
            __parent1.Add("ChangeCloudKeyButton", "Change key");
            __parent1.Add("ActiveLeaseKeysLabel", "Activated access keys");
            __parent1.Add("RevokeKeyButton", "Revoke");
            __parent1.Add("RevokingLeaseKeyPleaseWait", "Revoking access key, please wait...");
            __parent1.Add("LeaseKeyRevoked", "Access key revoked successfully.");
            __parent1.Add("CloudKeyRemoved", "Cloud key removed successfully.");
            __parent1.Add("FailedToRevokeLeaseKey", "Failed to revoke access key: {0}");
            // The trailing colon is part of the value, so the label is shown with no extra
            // punctuation added.
            __parent1.Add("LicenseModePriorityLabel", "Licence Check Priority:");
            __parent1.Add("MoveModeUpTooltip", "Move up (higher priority)");
            __parent1.Add("MoveModeDownTooltip", "Move down (lower priority)");
            __parent1.Add("AllowChangePriorityCheckbox", "Change recommended default order");
            __parent1.Add("AddKeyButton", "Add");
            __parent1.Add("EnterAccessKeyDescription", "Enter a cloud or lease access key.");
            __parent1.Add("ConfiguredAccessKeysLabel", "Configured access keys");
            __parent1.Add("CloudLicenceTabLabel", "Cloud licences");
            __parent1.Add("KeyColumnHeader", "Access Key");
            __parent1.Add("AccessKeyOrServerNameLabel", "Access Key or Server Name");
            __parent1.Add("KeyTypeColumnHeader", "Type");
            __parent1.Add("OnlyOneCloudKeyAllowed", "Only one cloud key is allowed. Remove the existing cloud key first.");
            __parent1.Add("RemoveKeyTooltip", "Remove key");
            __parent1.Add("DeviceLockedListLabel", "Device-locked licences");
            // ResetDeviceLocked and ResetNetwork both show "Reset", and so does the plain Reset
            // key at the top. They are separate keys for different places.
            __parent1.Add("ResetDeviceLocked", "Reset");
            __parent1.Add("ResetNetwork", "Reset");
            __parent1.Add("ActivateNetworkServerButton", "Activate");
            // The Status entries are short labels for result columns such as connection and
            // licence checks. StatusOk shares its text with the OK button key but is kept
            // separate.
            __parent1.Add("StatusOk", "OK");
            __parent1.Add("StatusFailed", "Failed");
            __parent1.Add("StatusCheckFailed", "Check failed");
            __parent1.Add("StatusSkipped", "Skipped");
            __parent1.Add("StatusNoFeaturesConfigured", "No features configured");
            __parent1.Add("StatusNoProductsAvailable", "No products available");
            __parent1.Add("StatusCheckingPleaseWait", "Checking, please wait...");
            __parent1.Add("StatusDisabledInSettings", "Disabled in Settings");
            __parent1.Add("StatusExpiredActivationKey", "Expired Activation Key");
            __parent1.Add("StatusNoCloudLicenseAvailable", "No cloud licence is available for the configured products");
            // This is the last entry. It is number 268, which matches the capacity reserved above.
            __parent1.Add("CannotRemoveKeyWithDeviceLockedProducts", "Not possible to remove the key when one or more products are locked to the machine.");
            
            // The name scope is attached only when the root is a StyledElement. When it is not,
            // this step is skipped and the scope remains only in the context.
            if ((object)__parent1 is global::Avalonia.StyledElement __parent1StyledElement)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(__parent1StyledElement, xamlIlctx.AvaloniaNameScope);
            }
            // Completing the name scope marks the end of name registration for this load. That is
            // why it runs last, after every entry has been added and the scope has been attached.
            xamlIlctx.AvaloniaNameScope.Complete();
            
        }
    }
}
