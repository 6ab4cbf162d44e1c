/*
 * Contract for a scalar function of a vector whose result depends on a settable parameter array.
 */
namespace Allegro.MathInterface;

public interface IParametricVectorFunction
{
    double[] Parameters
    {
        get; set;
    }

    double Value(double[] x);

}
