namespace MELVENIX.Sesam.Wind.InputCreator
{
    /// <summary>
    /// The kinds of Wajac input file, one template each.
    /// </summary>
    public enum WajacWaveSpecification
    {
        Wajac,
        CalmSea,
        RegularWave,
        ConstrainedWave,
        IrregularDoublePeaked,
        BiDirectionalConstrainedSingle,
        BiDirectionalConstrainedDouble,
        BiDirectionalIrregularSingleSingle,
        BiDirectionalIrregularSingleDouble,
        BiDirectionalIrregularDoubleSingle,
        BiDirectionalIrregularDoubleDouble,
    }
}
