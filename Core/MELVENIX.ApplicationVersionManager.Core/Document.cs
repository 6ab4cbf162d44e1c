/*
 * Keeps registered application versions in one in-memory list that every method reads or changes.
 * Names are matched case-insensitively, and registering or deleting finds entries through
 * Application.Equals, which compares name, product type, version and platform. FindAllApplications
 * returns the live list, so changes made through it reach later lookups.
 */
namespace MELVENIX.ApplicationVersionManager.Core
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;

  using JetBrains.Annotations;
  using NotNull = JetBrains.Annotations.NotNullAttribute;

  /// <summary>
  /// Implementation of <see cref="IDocument" /> interface.
  /// </summary>
  public class Document : IDocument
  {
    /// <summary>
    /// This is the application version list.
    /// </summary>
    private readonly List<Application> _applications = new List<Application>();

    /// <inheritdoc />
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
    public IList<string> GetApplicationVersions([NotNull] string appName)
    {
      // Versions come back in registration order; a number registered for several platforms
      // appears once per entry.
      return this._applications
          .Where(sAppModel => sAppModel.Name.ToUpperInvariant() == appName.ToUpperInvariant())
          .Select(sAppModel => sAppModel.VersionNumber)
          .ToList();
    }

    /// <inheritdoc />
    public Application GetApplication(string appName, string version, string platform = null)
    {
      // Version must match exactly; a null platform accepts any platform.
      var seachedApps = this._applications.Where(sAppModel =>
        sAppModel.Name.ToUpperInvariant() == appName.ToUpperInvariant() && sAppModel.VersionNumber == version
        && (platform == null || sAppModel.Platform == platform));

      if (!seachedApps.ToList().Any())
      {
        return null;
      }

      // When several platforms match, the earliest registered entry wins.
      var app = seachedApps.FirstOrDefault();

      return app;
    }

    /// <inheritdoc />
    public Application GetLatestApplication(string appName, string productType)
    {
      // A request type "VD" admits apps typed "V" or "D", since the request must contain the app's
      // type.
      var resultApps
          = this._applications
              .Where(sAppModel => sAppModel.Name.ToUpperInvariant() == appName.ToUpperInvariant()
              && Application.IsProductTypeQualified(productType, sAppModel.ProductType)).ToList();

      // Sort uses CompareTo, so within one name "V" types come before "D", then higher versions
      // before lower; the first element is the latest.
      resultApps.Sort();

      if (!resultApps.Any())
      {
        return null;
      }

      var latestApp = resultApps.FirstOrDefault();

      // Can not put AppVersionLogger here since it has assocations to update resistry.
      // Can lead to infinite loops.

      return latestApp;
    }

    /// <inheritdoc />
    public void RegisterAppVersion(Application application)
    {
      // An equal entry is removed first, so re-registering replaces it and moves it to the end.
      if (this._applications.Contains(application))
      {
        this._applications.Remove(application);
      }

      this._applications.Add(application);
    }

    /// <inheritdoc />
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
    public void RegisterApplications(IList<Application> applications)
    {
      foreach (var appVersion in applications)
      {
        this.RegisterAppVersion(appVersion);
      }
    }

    /// <inheritdoc />
    public IList<Application> FindAllApplications()
    {
      return this._applications;
    }

    /// <inheritdoc />
    public void DeleteApplication(Application application)
    {
      this._applications.Remove(application);
    }

    /// <inheritdoc />
    public void DeleteAllApplications()
    {
      this._applications.Clear();
    }

    /// <inheritdoc />
    public Application GetDefaultApplication(string appName)
    {
      foreach (var application in this.FindAllApplications())
      {
        // Only UserSpecifiedDefault counts, and the first match in list order is returned.
        if (application.Name.Equals(appName, StringComparison.InvariantCultureIgnoreCase) && application.UserSpecifiedDefault)
        {
          return application;
        }
      }

      return null;
    }
  }
}
