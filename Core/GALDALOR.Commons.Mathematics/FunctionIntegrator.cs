using System;
using Allegro.Mathlib;
using Allegro.MathInterface;

namespace GALDALOR.Commons.Mathematics
{
    /// <summary>
    /// Numerical integration of functions of a single variable.
    /// </summary>
    public class FunctionIntegrator : IFunctionIntegrator
    {
        /// <summary>
        /// All tolerance and integration work goes to this one inner integrator, so Tolerance set
        /// here is the value it uses.
        /// </summary>
        private IIterativeFunctionIntegrator _integrator;

        /// <summary>
        /// Construct a FunctionIntegrator.
        /// </summary>
        public FunctionIntegrator()
        {
            _integrator = new IterativeFunctionIntegrator();
        }

        /// <summary>
        /// Gets/Sets the tolerance used by the integrator.
        /// </summary>
        public double Tolerance
        {
            get
            {
                return _integrator.Tolerance;
            }
            set
            {
                _integrator.Tolerance = value;
            }
        }

        /// <summary>
        /// Integrate the function f between a and b.
        /// </summary>
        /// <param name="f">A function of a single variable returning a real value.</param>
        /// <param name="a">Lower integration bound.</param>
        /// <param name="b">Upper integration bound.</param>
        /// <returns>The integral of f over [a,b].</returns>
        public double Integrate(Func<double, double> f, double a, double b)
        {
            // No check is made on the order of a and b; they go to the inner integrator unchanged.
            return _integrator.Integrate(f, a, b);
        }
    }
}
