/*
 * Dialog view model for the telemetry data-collection choice. It stores the user's choice and a
 * timestamp through the preferences service, reads the choice back as a TelemetryPreference value,
 * and exposes the opt-in address taken from the application constants.
 */
using System;
using System.Globalization;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.ConceptCore;


namespace GALDALOR.Sesam.Commons.PresentationCore;

public class DataCollectionViewModel : DialogViewModel
{
    /// <summary>
    /// The member name is the lookup key for the dialog's title format string.
    /// </summary>
    private enum LocalizationKeys
    {
        TitleFormatString
    }

    private readonly IPreferencesService preferencesService;

    private Uri telemetryServiceUrl;

    public Uri TelemetryServiceUrl
    {
        get => telemetryServiceUrl;
        set => SetValue(ref telemetryServiceUrl, value);
    }

    public DataCollectionViewModel(ILocalizationService localizationService,
                                   IPresentationPreferences presentationPreferences,
                                   IPreferencesService preferencesService,
                                   IApplicationConstants applicationConstants)
        : base(localizationService, presentationPreferences, includeSubmitCommand: false)
    {
        Width = 500;
        Height = 600;

        // Dynamic title/header
        Title = this.FormatLocalizedString(LocalizationKeys.TitleFormatString);
        this.preferencesService = preferencesService;
        // An unconfigured route falls back to a placeholder address. A configured one must be an
        // absolute URI, because the Uri(string) constructor throws on relative or malformed text.
        telemetryServiceUrl = applicationConstants.TelemetryServiceOptInRoute != null
            ? new Uri(applicationConstants.TelemetryServiceOptInRoute)
            : new Uri("http://urlnotconfigured");
    }

    /// <summary>
    /// The value is stored as given, with no validation, so only strings that match a
    /// TelemetryPreference name read back as that value. The timestamp is local time formatted with
    /// the current culture.
    /// </summary>
    public void ProcessTelemetryPreference(String preference)
    {
        preferencesService.Set<string>(PreferenceKeys.DataCollectionPreference, preference);
        preferencesService.Set<String>(PreferenceKeys.DataCollectionPreferenceTimestamp,
                                       DateTime.Now.ToString(CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Parsing ignores case; an empty, missing or unrecognised stored value gives Unset rather
    /// than an exception.
    /// </summary>
    public TelemetryPreference GetTelemetryPreference()
    {
        var storedPref = preferencesService.Get<String>(PreferenceKeys.DataCollectionPreference);
        // Enum.TryParse also accepts numeric text, so a stored "2" parses to the value 2 whether
        // or not a member has that value.
        if (!String.IsNullOrEmpty(storedPref) &&
            Enum.TryParse(storedPref, true, out TelemetryPreference parsed))
        {
            return parsed;
        }

        return TelemetryPreference.Unset;
    }
}
