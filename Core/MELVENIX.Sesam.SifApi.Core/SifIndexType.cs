/*
 * Defines how many index levels data uses, from none to three plus unknown, and whether indices
 * repeat. Each enum has extra names for the same underlying values.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    public enum SifIndexType
    {
        /// <summary>
        /// From NoIndex to ThreeIndex the numeric value equals the number of index levels, so
        /// (int)TwoIndex is 2 and casting a level count back gives the member.
        /// </summary>
        NoIndex = 0,
        OneIndex = 1,
        TwoIndex = 2,
        ThreeIndex = 3,
        UnknownIndex = 4,

        // The same values under the names the decoder (002/035) uses.
        ZeroIndex = NoIndex, Standard = NoIndex, IndexForNoIndexData = NoIndex, IndexTypeNoIndex = NoIndex,
        /// <summary>
        /// Aliases share values, so Single == OneIndex is true. A switch cannot hold case labels
        /// for both, because duplicate constants fail to compile, and ToString on such a value may
        /// return any of its names.
        /// </summary>
        Single = OneIndex, SingleValue = OneIndex, SingleIndex = OneIndex, FirstIndex = OneIndex, IndexForLRes = OneIndex, IndexTypeSingleIndex = OneIndex, ById = OneIndex, IndexOneLessMetadataAtEachLevel = OneIndex,
        Pair = TwoIndex, DoubleValue = TwoIndex, DoubleIndex = TwoIndex, FirstSecndIndex = TwoIndex, IndexForLResIres = TwoIndex, IndexTypeDoubleIndex = TwoIndex, ByRef = TwoIndex,
        Triplet = ThreeIndex, TripleValue = ThreeIndex, TreebleIndex = ThreeIndex, FirstSecndThirdIndex = ThreeIndex, IndexForLresIresIres = ThreeIndex, IndexTypeTripleIndex = ThreeIndex, BySR2 = ThreeIndex,
        IndexTypeUndefined = UnknownIndex
    }

    /// <summary>
    /// Unique is 0, so a default-initialized SifIndexRepeatCode is Unique.
    /// </summary>
    public enum SifIndexRepeatCode
    {
        Unique = 0,
        Repeated = 1,
        Unknown = 2,

        // The same values under the names the decoder (002) uses.
        IndexRepeatCodeKnownAndIndicesAreRepeated = Repeated, IndexRepeatCodeUnknown = Unknown
    }
}
