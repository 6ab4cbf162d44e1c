namespace MELVENIX.Sesam.RecTool.MMF.Converter;

/// <summary>
/// Where the six (or twelve complex) values of a record begin in a card's data.
/// </summary>
internal static class StartIndex
{
    /// <summary>Values only, as built from the reaction force cards.</summary>
    public const int StartAtZero = 0;

    /// <summary>RSUMLOAD: after NFIELD, IRES and the set reference.</summary>
    public const int StartAfterIvalueAndSet = 3;

    /// <summary>RVNODDIS: after NFIELD, IRES, INOD, the reference and ITRANS.</summary>
    public const int StartAtIvalue = 5;
}
