/*
 * Contract for a scalar function of one double whose result depends on a settable parameter array.
 */
namespace Allegro.MathInterface;

public interface IParametricFunction
{
    double[] Parameters
    {
        get; set;
    }

    double Value(double x);
}
