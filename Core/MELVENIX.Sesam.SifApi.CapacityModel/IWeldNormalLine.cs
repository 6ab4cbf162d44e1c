/*
 * Describes a weld normal line by sector method, name, angle and direction.
 * TransformToTangentPlane writes the line, transformed by a point transformation matrix, into an
 * array supplied by the caller. FindMaximalPrincipalStressAxis takes that transformed array,
 * together with the principal stress directions and values, and returns an axis index.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IWeldNormalLine
{
    SesamFatigueSectorMethod Method { get; }

    string Name { get; }

    double Angle { get; }

    double[] Direction { get; }

    void TransformToTangentPlane(double[] rdpointsTransformationMatrix, double[] weldNormalLineTransformed);

    int FindMaximalPrincipalStressAxis(int numberOfPrincipalStressDirections, double[] principalStressDirections,
        double[] weldNormalLineTransformed, double[] principalStresses);
}
