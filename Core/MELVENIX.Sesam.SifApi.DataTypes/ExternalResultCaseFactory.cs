/*
 * Creates result-case references from a raw record array and returns them as IExternalResultCase.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ExternalResultCaseFactory
    {
        public static IExternalResultCase Create(double[] data)
        {
            return new ExternalResultCase(data);
        }
    }
}
