namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// The model file whose beams are read, and the cross-section types that select them.
    /// </summary>
    public record ElementsReaderContext(int[] CrossSectionTypes, string FemFilePath);
}
