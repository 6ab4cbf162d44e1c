/*
 * Element contract for a mass matrix relative to a parent super element, plus line and triangle
 * index arrays and membership keyed by llc.
 */
using OBBEBEX.One.Geometry;

// ReSharper disable once CheckNamespace
namespace GALDALOR.Sesam.Commons.ElementModel
{
    public interface IElement
    {
        MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, double? inputDensity = null);
        int[] GetLines(int llc = 0);
        int[] GetTriangles(int llc = 0);
        bool IsContainedInLoadCase(int llc);
    }
}
