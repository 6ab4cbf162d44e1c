/*
 * Builds a TransformationMatrix from a point transformation matrix and a weld normal line lying in
 * the element plane.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IWeldNormalLineTransformation
{
    TransformationMatrix Transformation(double[] rdpointsTransformationMatrix,
        double[] weldNormalLineInElementPlane);
}
