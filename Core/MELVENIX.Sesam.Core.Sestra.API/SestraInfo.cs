/*
 * A no-op ISestraInfoN that discards all progress values and status text passed to it.
 */
using OBBEBEX.Sestra.API;
namespace MELVENIX.Sesam.Core.Sestra.API
{

    public class SestraInfo : ISestraInfoN
    {
        public SestraInfo()
        {
        }

        public void ReportProgress(double a)
        {
        }

        public void SetStatus(string a)
        {
        }
    }
}
