namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// A part of the structure picked in the 3D view: its element, assembly index and superelement numbers.
/// </summary>
public class PartReference
{
    public int ElementNumber { get; set; }

    public int AssemblyIndexNumber { get; set; }

    public int SuperElementNumber { get; set; }

    public override string ToString() => $"{SuperElementNumber}/{AssemblyIndexNumber}/{ElementNumber}";
}
