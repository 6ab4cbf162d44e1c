/*
 * Two-value choice between a linear and a logarithmic axis scale.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum AxisType
{
    Linear,
    Logarithmic
}
