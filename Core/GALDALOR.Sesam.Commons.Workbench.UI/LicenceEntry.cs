using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Represents a licence entry to be displayed to the user
    /// </summary>
    public class LicenceEntry : ObservableObject
    {
        private readonly string licenceKey;
        private readonly string warningMessage;
        private readonly bool isEnabled;
        private readonly LicenceWarningLevel warningLevel;
        /// <summary>
        /// Holds true only when the licence is enabled, because the setter combines the value with
        /// isEnabled.
        /// </summary>
        private bool useLicence;

        /// <param name="licenceKey">A licence key, e.g. "SESAMGuiDime"</param>
        /// <param name="isEnabled">Whether or not the licence is enabled for selection</param>
        /// <param name="useLicence">Default flag for whether or not the licence is used on start-up</param>
        public LicenceEntry(string licenceKey, bool isEnabled, string warningMessage, bool useLicence, LicenceWarningLevel warningLevel = LicenceWarningLevel.None)
        {
            this.licenceKey = licenceKey;
            this.isEnabled = isEnabled;
            this.warningMessage = warningMessage;
            this.warningLevel = warningLevel;
            // Assigned through the property so a disabled entry never starts out selected,
            // whatever the default passed.
            UseLicence = useLicence;
        }

        /// <summary>
        /// Gets the licence key
        /// </summary>
        public string Name {get { return licenceKey; }}

        /// <summary>
        /// Gets the warning message for a warning level of higher than <see cref="LicenceWarningLevel.None"/>
        /// </summary>
        public string WarningMessage {get { return warningMessage; }}

        /// <summary>
        /// Gets/Sets whether or not the licence is used on start-up
        /// </summary>
        public bool UseLicence
        {
            get { return useLicence; }
            // A disabled licence always reads false: setting true on it stores false.
            set { SetValue(ref useLicence, value && isEnabled);}
        }

        /// <summary>
        /// Gets flag for whether the licence is enabled for selection
        /// </summary>
        public bool IsEnabled { get { return isEnabled; } }

        /// <summary>
        /// Gets flag for whether entry has one or more warnings
        /// </summary>
        public bool HasWarning { get { return WarningLevel != LicenceWarningLevel.None;} }

        /// <summary>
        /// Gets entry warning level
        /// </summary>
        public LicenceWarningLevel WarningLevel { get { return warningLevel; } }
    }
}
