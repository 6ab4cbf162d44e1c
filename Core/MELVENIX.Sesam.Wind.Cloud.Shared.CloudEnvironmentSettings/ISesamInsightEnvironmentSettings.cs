/*
 * Contract for one environment's insight service settings: API identifier, sign-in client id,
 * reply URL and main URI, plus a display name.
 */
namespace MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings
{
    public interface ISesamInsightEnvironmentSettings
    {
        string EnvironmentName { get; }
        string SesamInsightApiId { get; }
        string SesamInsightAuthenticationClientId { get; }
        string SesamInsightAuthenticationReplyUrl { get; }
        string SesamInsightMainUri { get; }
    }
}
