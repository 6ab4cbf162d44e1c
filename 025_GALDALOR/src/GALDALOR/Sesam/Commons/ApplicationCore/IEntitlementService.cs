using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IEntitlementService {
        /// <summary>
        /// Checks the licence.
        /// </summary>
        /// <param name="licenceKey">THe licence key.</param>
        /// <returns>The licence information.</returns>
        LicenceInfo CheckLicence (string licenceKey);

        /// <summary>
        /// Occupies the specified licence if a seat is available.
        /// </summary>
        /// <param name="licenceKey">The licence key.</param>
        /// <param name="isPrimary">True if the primary licence should be occupied.</param>
        /// <returns>The licence information.</returns>
        LicenceInfo OccupyLicence (string licenceKey, bool isPrimary = false);


        /// <summary>
        /// Gets the occupied licences.
        /// </summary>
        /// <param name="includeStartupLicences">True if the startup licences should be included.</param>
        /// <returns>A collection of licences.</returns>
        IEnumerable<LicenceInfo> GetOccupiedLicences (bool includeStartupLicences);

        /// <summary>
        /// Gets the extension licences.
        /// </summary>
        /// <returns>A collection of licences.</returns>
        IEnumerable<string> GetExtensionLicences ();

        /// <summary>
        /// Releases all licences.
        /// </summary>
        void ReleaseAll ();

        /// <summary>
        /// Releases the specified licence. 
        /// </summary>
        /// <param name="licenceInfo">The licence.</param>
        void ReleaseLicence (LicenceInfo licenceInfo);

        /// <summary>
        /// Determines whether the user has an execute licence that allows the target.
        /// </summary>
        /// <param name="target">The target e.g. web moudle, shape library, etc.</param>
        /// <returns>True if the user has an execute licence.</returns>
        bool HasExecuteLicence (object target);

        /// <summary>
        /// If not recognized as primary licence, will use it to check and add extension licences.
        /// </summary>
        /// <param name="assembly">The assembly holding the licence keys.</param>
        void RegisterExtensionLicenceKeys (Assembly assembly);

        /// <summary>
        /// Registers the licence keys considered to be primary.
        /// </summary>
        /// <param name="licenceKeys">The license keys.</param>
        /// <remarks>One of the registered primary licence keys are required in order to occupy licences.</remarks>
        void RegisterPrimaryKeys (IEnumerable<string> licenceKeys);

        /// <summary>
        /// Takes the licence keys the user selected.
        /// </summary>
        bool CanUnlock (List<string> selectedLicenceKeys);

        string GetNoLicencesAvailableMessage ();

        /// <summary>
        /// Returns a named tuple holding the company name and owner for the entitlement id.
        /// </summary>
        Task<(string CompanyName, string CompanyOwner)> ResolveCustomerNameAsync (string entitlementId);
    }
}
