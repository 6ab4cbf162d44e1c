using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Factory that creates instances of <c>SifSequentialModelBuilder</c>. Instances of
    /// that class imlements the <c><see cref="ISifModelBuilder"/></c> interface.
    /// </summary>
    public static class SifModelBuilderFactory
    {
        /// <summary>
        /// <para>This method returns an <c>ISifModelBuilder</c> with <paramref name="userFolder"/> pointing to a user specific folder</para>
        /// <para>that can be shared with others as the working folder for the calling user</para>
        /// </summary>
        public static ISifModelBuilder Create(string userFolder)
        {
            // A new builder is returned on each call, and nothing is cached or shared between
            // builders.
            return new SifSequentialModelBuilder(userFolder);
        }
    }
}
