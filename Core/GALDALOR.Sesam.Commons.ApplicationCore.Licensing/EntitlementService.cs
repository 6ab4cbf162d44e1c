/*
 * Tracks licence keys, checks whether they are available and holds login sessions for them through
 * an ILicenseService, keeping each acquired session in an in-memory list until it is released.
 * Construction reads a version string, a name and a release date from the entry assembly, then
 * builds a LicenceWarningGenerator that turns check results into localized warnings. OccupyLicence
 * checks availability, logs in and records the session. CheckLicence and HasOccupiedLicence read
 * that list first, and ReleaseLicence, ReleaseAll and Dispose log the sessions out. Separately
 * registered primary and extension key sets feed CanUnlock and the no-licence message.
 */
using System.Diagnostics;
using System.Reflection;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;

namespace GALDALOR.Sesam.Commons.ApplicationCore.Licensing;

public sealed class EntitlementService : IEntitlementService, ILocalizable, IDisposable
{
    /// <summary>
    /// Keys added through RegisterPrimaryKeys; the HashSet stores each key once however often it is
    /// registered. They are checked by CanUnlock and joined into the no-licence message.
    /// </summary>
    private readonly HashSet<string> primaryLicenceKeys = new();
    /// <summary>
    /// Keys gathered from extension assemblies by RegisterExtensionLicenceKeys, also stored once
    /// each.
    /// </summary>
    private readonly HashSet<string> extensionsLicences = new();
    /// <summary>
    /// One record per occupied key, holding the login session that LogOut needs. Lookups match on
    /// LicenceKey, and AcquireLicenceInfoAndLogIn adds no second record for a key already here.
    /// </summary>
    private readonly List<LicenceRecord> acquiredLicences = new();
    private const string Product = "Sesam";

    private double versionNumber;
    public ILocalizationService LocalizationService { get; private set; }
    private ILicenseService licenseService;
    private string versionNumberString;
    private string applicationName;
    /// <summary>
    /// Last write time of the executing assembly's file, passed to every availability check and
    /// login.
    /// </summary>
    private DateTime productReleaseDate;
    private LicenceWarningGenerator warningGenerator;

    /// <summary>
    /// Keys given to FormatLocalizedString. LicenceWarningGenerator uses them too, so renaming one
    /// affects both classes.
    /// </summary>
    public enum LocalizationKeys
    {
        NearExpiryMessage,
        ErrorMessage,
        LicenceNotAvailableMessage,
        NoLicencesAvailableMessage,
    }

    public EntitlementService(ILocalizationService localizationService)
    {
        Initialize(localizationService);
        // Initialize has run, but licenseService is still null at this point, so a new
        // LicenseService is created and configured.
        licenseService = GetOrCreateLicenceService();
    }

    public EntitlementService(ILocalizationService localizationService, ILicenseService licenseService)
    {
        Initialize(localizationService);
        this.licenseService = licenseService;
    }

    /// <summary>
    /// Order matters: versionNumberString must be set before the warning generator is built,
    /// because the generator keeps the string it is given. When there is no entry assembly, this
    /// type's own assembly is used instead.
    /// </summary>
    private void Initialize(ILocalizationService localizationService)
    {
        LocalizationService = localizationService;

        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetAssembly(GetType())!;

        versionNumber = GetVersionNumber(assembly);
        versionNumberString = GetVersionNumberString(assembly);
        applicationName = GetApplicationName(assembly);
        productReleaseDate = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
        warningGenerator = new LicenceWarningGenerator(this, versionNumberString);
    }

    /// <summary>
    /// A LicensingException raised while configuring is swallowed, so the service is still returned
    /// when reading the configuration file failed.
    /// </summary>
    private ILicenseService GetOrCreateLicenceService()
    {
        if (licenseService != null)
            return licenseService;

        licenseService = new LicenseService();
        try
        {
            licenseService.ConfigureLicenseModeFromConfigurationFile(Product, false);
        }
        catch (LicensingException)
        {
        }
        return licenseService;
    }

    public LicenceInfo OccupyLicence(string licenceKey, bool isPrimaryLicence = false)
        => AcquireLicenceInfoAndLogIn(licenceKey, isPrimaryLicence);

    /// <summary>
    /// For a key that is already occupied, this returns the stored info without contacting the
    /// service. Otherwise it only checks availability and does not log in. Any exception becomes a
    /// LicensingException with SystemError.
    /// </summary>
    public LicenceInfo CheckLicence(string licenceKey)
    {
        try
        {
            LicenceRecord record = acquiredLicences.FirstOrDefault(x => x.LicenceInfo.LicenceKey == licenceKey);
            return record != null ? record.LicenceInfo : CheckLicenceAvailability(licenceKey);
        }
        catch (Exception)
        {
            throw new LicensingException($"Licensing check failed for licence key: {licenceKey}", LicensingErrorCode.SystemError);
        }
    }

    /// <summary>
    /// Only records acquired with isPrimaryLicence true are searched, because
    /// GetOccupiedLicences(true) keeps just those records. The stored IsAvailable must also be
    /// true.
    /// </summary>
    public bool HasOccupiedLicence(string licenceKey)
    {
        LicenceInfo licenceInfo = GetOccupiedLicences(true).FirstOrDefault(l => l.LicenceKey == licenceKey);
        return licenceInfo != null && licenceInfo.IsAvailable;
    }

    /// <summary>
    /// A null target, or a type without the attribute, needs no licence. Only the first attribute
    /// found is used. With AllLicencesRequired, an empty key list passes, while Any over an empty
    /// list fails.
    /// </summary>
    public bool HasExecuteLicence(object target)
    {
        ExecutionRequiresLicenceAttribute? licenceAttribute = target?.GetType().GetCustomAttributes<ExecutionRequiresLicenceAttribute>().FirstOrDefault();
        if (licenceAttribute == null)
            return true;

        return licenceAttribute.AllLicencesRequired
            ? licenceAttribute.LicenceKeys.All(HasOccupiedLicence)
            : licenceAttribute.LicenceKeys.Any(HasOccupiedLicence);
    }

    public void RegisterExtensionLicenceKeys(Assembly assembly)
    {
        var (licenceKeys, _) = AssemblyExtender.GetRequiredLicenceSettings(assembly);
        foreach (string licenceKey in licenceKeys)
        {
            extensionsLicences.Add(licenceKey);
        }
    }

    public void RegisterPrimaryKeys(IEnumerable<string> licenceKeys)
    {
        foreach (string key in licenceKeys)
        {
            primaryLicenceKeys.Add(key);
        }
    }

    /// <summary>
    /// True only when the selection holds at least one registered extension key and at least one
    /// registered primary key. One key of each kind is enough.
    /// </summary>
    public bool CanUnlock(List<string> selectedLicenceKeys) => selectedLicenceKeys.Count > 0
        && selectedLicenceKeys.Any(key => extensionsLicences.Contains(key))
        && selectedLicenceKeys.Any(key => primaryLicenceKeys.Contains(key));

    public IEnumerable<string> GetExtensionLicences() => extensionsLicences.ToList();

    /// <summary>
    /// The flag picks the records whose IsStartupLicence equals it. True returns only primary
    /// acquisitions and false returns only the others, never both.
    /// </summary>
    public IEnumerable<LicenceInfo> GetOccupiedLicences(bool includeStartupLicences) =>
        acquiredLicences
            .Where(s => s.IsStartupLicence == includeStartupLicences)
            .Select(s => s.LicenceInfo);

    /// <summary>
    /// Iterates over a copy of the list. If a LogOut call throws, the remaining sessions are not
    /// logged out and the list is not cleared.
    /// </summary>
    public void ReleaseAll()
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        foreach (LicenceRecord record in new List<LicenceRecord>(acquiredLicences))
        {
            licenseService.LogOut(record.Session);
        }
        acquiredLicences.Clear();
        Trace.WriteLine($"Released all licences in {stopwatch.ElapsedMilliseconds} ms.");
    }

    /// <summary>
    /// Matches by key only and throws LicenceException when no record exists. The session is logged
    /// out before the record is removed, so a failed LogOut leaves the record in place.
    /// </summary>
    public void ReleaseLicence(LicenceInfo licenceInfo)
    {
        LicenceRecord record = acquiredLicences.FirstOrDefault(s => s.LicenceInfo.LicenceKey == licenceInfo.LicenceKey);
        if (record?.LicenceInfo.LicenceKey == null)
        {
            throw new LicenceException("Invalid licence key. The licence for " + licenceInfo.LicenceKey + " is not checked out.");
        }

        licenseService.LogOut(record.Session);
        acquiredLicences.Remove(record);
    }

    /// <summary>
    /// Arguments are the application name, the version string and the primary keys joined by
    /// commas, for example "A,B".
    /// </summary>
    public string GetNoLicencesAvailableMessage() => this.FormatLocalizedString(LocalizationKeys.NoLicencesAvailableMessage, applicationName, versionNumberString, string.Join(',', primaryLicenceKeys));

    public Task<(string entitlementId, string customerName)> ResolveCustomerNameAsync(string entitlementId) => licenseService.ResolveCustomerDataAsync(entitlementId);

    /// <summary>
    /// A key already held returns its stored info with no new login, and this call's
    /// isPrimaryLicence is ignored. Otherwise availability is checked before LogIn, and the record
    /// is added only after LogIn returns. A LicensingException from either step leaves the list
    /// unchanged and becomes a LicenceException carrying the localized error text.
    /// </summary>
    private LicenceInfo AcquireLicenceInfoAndLogIn(string licenceKey, bool isPrimaryLicence = false)
    {
        LicenceRecord? occupied = acquiredLicences.FirstOrDefault(x => x.LicenceInfo.LicenceKey == licenceKey);
        if (occupied?.LicenceInfo.LicenceKey != null)
        {
            return occupied.LicenceInfo;
        }

        Stopwatch stopwatch = Stopwatch.StartNew();
        LicenceInfo licenceInfo = null;

        try
        {
            licenceInfo = CheckLicenceAvailability(licenceKey);

            var session = licenseService.LogIn(licenceKey, productReleaseDate);
            var record = new LicenceRecord(licenceInfo, session, isPrimaryLicence);
            acquiredLicences.Add(record);
        }
        catch (LicensingException ex)
            {
                throw new LicenceException(GenerateErrorMessage(ex));
            }

        return licenceInfo;
    }

    /// <summary>
    /// The feature's lease expiration and entitlement id from the service's result go into the
    /// returned info.
    /// </summary>
    private LicenceInfo CheckLicenceAvailability(string licenceKey)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        (LicenseCheckResult licenseCheckResult, FeatureInfo featureInfo) = licenseService.CheckForLicenseAvailability(licenceKey, productReleaseDate);
        return CreateLicenceInfo(licenceKey, licenseCheckResult, featureInfo.LeaseExpirationDate, featureInfo.EntitlementId);
    }

    /// <summary>
    /// The expiry is normalised to UTC before the warning is computed, because
    /// LicenceWarningGenerator compares it with DateTime.UtcNow. IsAvailable is true only for
    /// LicenseCheckResult.Available; other results still yield info carrying a warning or error
    /// message.
    /// </summary>
    internal LicenceInfo CreateLicenceInfo(string licenceKey, LicenseCheckResult licenseCheckResult, DateTime expirationDate, string? entitlementId = null, string? customerName = null)
    {

        DateTime expirationDateInUtc = LicenceInfo.NormaliseExpirationDateToUtc(expirationDate);
        var (licenceWarningLevel, licenceWarningMessage) = warningGenerator.GetWarningLevelAndMessage(licenceKey, expirationDateInUtc, licenseCheckResult);
        return new LicenceInfo(licenceKey, licenseCheckResult == LicenseCheckResult.Available, expirationDateInUtc, licenceWarningMessage, licenceWarningLevel, entitlementId, customerName);
    }

    /// <summary>
    /// Fills ErrorMessage with the application name, the version string and the exception's error
    /// code name.
    /// </summary>
    private string GenerateErrorMessage(LicensingException ex)
    {
        return this.FormatLocalizedString(LocalizationKeys.ErrorMessage, applicationName, versionNumberString, ex.ErrorCode.ToString());
    }

    /// <summary>
    /// Formats the file's last write time as "yyyy.MMdd" in the invariant culture and parses the
    /// result, so month 3, day 7 gives a fractional part of .0307.
    /// </summary>
    private static double GetVersionNumber(Assembly assembly)
    {
        return double.Parse(File.GetLastWriteTime(assembly.Location).ToString("yyyy.MMdd", System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string GetVersionNumberString(Assembly assembly)
    {
        return assembly.GetVersionString()!;
    }

    private static string GetApplicationName(Assembly assembly) => assembly.GetName().Name!;

    /// <summary>
    /// Logs out every held session through ReleaseAll.
    /// </summary>
    public void Dispose()
    {
        ReleaseAll();
    }
}

/// <summary>
/// Session is the handle passed to LogOut. IsStartupLicence stores the isPrimaryLicence argument
/// given to OccupyLicence.
/// </summary>
internal record LicenceRecord(LicenceInfo LicenceInfo, com.sntl.licensing.LoginSession Session, bool IsStartupLicence);
