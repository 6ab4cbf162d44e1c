using MELVENIX.Sesam.Vtfx.Model;
using OBBEBEX.One.Geometry;

namespace MELVENIX.Sesam.Vtfx.Utilities;

/// <summary>The factor that draws the largest displacement as a given share of the model's size.</summary>
internal class ScaleCalculator(Rect3D boundingBox)
{
    /// <summary>
    /// percent of the bounding box diagonal divided by the largest translation over all states; 1 when
    /// nothing moves.
    /// </summary>
    internal float CalculateScaleFactorFromMultipleStates(IDictionary<int, IList<DisplacementResult>> displacementsOnStates, int percent)
    {
        var largest = displacementsOnStates.Values.SelectMany(d => d)
            .Select(d => Math.Sqrt(Enumerable.Range(0, 3).Sum(i => d.GetValueByIndex(i) * d.GetValueByIndex(i))))
            .DefaultIfEmpty(0).Max();
        var diagonal = Math.Sqrt(boundingBox.SizeX * boundingBox.SizeX + boundingBox.SizeY * boundingBox.SizeY + boundingBox.SizeZ * boundingBox.SizeZ);
        return largest > 0 && diagonal > 0 ? (float)(percent / 100.0 * diagonal / largest) : 1f;
    }
}
