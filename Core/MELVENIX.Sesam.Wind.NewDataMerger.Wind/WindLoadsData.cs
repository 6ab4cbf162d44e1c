using System.Collections.Generic;

using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

/// <summary>
/// The result of reading loads from a file.
/// </summary>
public record WindLoadsData(
    int LoadsType,
    List<int> NodeIds,
    Dictionary<int, List<BNLoad>> RotatedWindLoads);
