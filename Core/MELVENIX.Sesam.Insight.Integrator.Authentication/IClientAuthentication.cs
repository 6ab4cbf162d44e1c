using SesamInsight.Explore.WebApi.Client.Client;

namespace MELVENIX.Sesam.Insight.Integrator.Authentication
{
    /// <summary>
    /// Implementations add authentication data to an existing Insight Models configuration rather
    /// than building a new one.
    /// </summary>
    public interface IClientAuthentication
    {
        /// <summary>
        /// Generates authentication headers for Insight Models configuration.
        /// </summary>
        /// <param name="connectionConfig">Configuration providing information about Insight Models.</param>
        void AuthenticateWith(Configuration connectionConfig);
    }
}
