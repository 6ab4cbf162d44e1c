/*
 * Contract for occupying, checking and releasing licence keys, for testing whether an object's
 * type may run, and for registering primary and extension keys.
 */
using System.Reflection;
using MELVENIX.One.Licensing.Thales.Enums;

namespace GALDALOR.Sesam.Commons.ApplicationCore.Licensing;

public interface IEntitlementService
{
    LicenceInfo OccupyLicence(string licenceKey, bool isPrimaryLicence = false);
    LicenceInfo CheckLicence(string licenceKey);

    bool HasOccupiedLicence(string licenceKey);
    bool HasExecuteLicence(object target);

    void RegisterExtensionLicenceKeys(Assembly assembly);
    void RegisterPrimaryKeys(IEnumerable<string> licenceKeys);

    IEnumerable<string> GetExtensionLicences();

    bool CanUnlock(List<string> selectedLicences);

    /// <summary>
    /// In EntitlementService, the flag selects one group of occupied licences rather than adding a
    /// group to the result.
    /// </summary>
    IEnumerable<LicenceInfo> GetOccupiedLicences(bool includeSoftLicences);

    void ReleaseAll();
    void ReleaseLicence(LicenceInfo info);

    string GetNoLicencesAvailableMessage();

    Task<(string entitlementId, string customerName)> ResolveCustomerNameAsync(string entitlementId);
}
