namespace Allegro.TaskExecution;

using System;

/// <summary>
/// Names a licence that must be checked out through ExecutableTaskBase.TaskLicenseService while a
/// task of the marked class runs (see TaskLicenseChecker).
/// </summary>
[AttributeUsage( AttributeTargets.Class, AllowMultiple = true, Inherited = true )]
public sealed class RequiredLicenseAttribute : Attribute
{
    public RequiredLicenseAttribute( string licenseKey )
    {
        LicenseKey = licenseKey;
    }

    public string LicenseKey { get; }
}
