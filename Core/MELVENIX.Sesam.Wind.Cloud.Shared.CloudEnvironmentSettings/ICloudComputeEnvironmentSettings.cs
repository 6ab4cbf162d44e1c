/*
 * Contract for one compute service environment's connection and sign-in settings, plus a display
 * name.
 */
namespace MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings
{
    public interface ICloudComputeEnvironmentSettings
    {
        string EnvironmentName { get; }
        string ServiceBaseUrl { get; }
        string AuthenticationClientId { get; }
        string ApiId { get; }
        string AuthenticationReplyUrl { get; }
    }
}
