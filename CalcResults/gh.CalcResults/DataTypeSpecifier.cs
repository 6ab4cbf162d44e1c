namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration to control how data series should be read - whether using its serialiased type as in the data file, or when it was cached, or in a downcast
    /// </summary>
    public enum DataTypeSpecifier
    {
        /// <summary>
        /// Reading as the serialised type is 0 and therefore the default value; the other two
        /// members convert the data on read.
        /// </summary>
        ReadAsSerialisedType,
        ReadAsFloat32,
        ReadAsFloat64
    };
}
