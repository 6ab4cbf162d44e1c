namespace MELVENIX.Sesam.Sif.Decoder
{
    using MELVENIX.Sesam.SifApi.Core;

    /// <summary>
    /// An implementation of IUserDataTypes when no user data types are present.
    /// </summary>
    public class NoUserDataTypes : IUserDataTypes
    {
        /// <inheritdoc/>
        public bool HasUserSpecifiedDataTypes => false;

        /// <inheritdoc/>
        public bool IsUserSpecifiedDataType(string name)
        {
            // No type is ever user-specified, for any name.
            return false;
        }
    }
}
