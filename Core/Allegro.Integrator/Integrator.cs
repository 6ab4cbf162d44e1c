namespace Allegro.Integrator;

using Allegro.Mathlib;

/// <summary>
/// Derivative callback that fills dydx and completed; the bool result reports whether the
/// evaluation succeeded.
/// </summary>
public delegate bool Derivative(double x, double[] yIn, ref double[] dydx, ref bool[] completed);

/// <summary>
/// integrated marks components already computed by integration; completed is filled in by the
/// callee.
/// </summary>
public delegate bool ComputeValues(
    double x, double[] yIn, ref double[] yOut,
    bool[] integrated, ref bool[] completed
    );

/// <summary>
/// This interface represents a generic algorithm that solves
/// ordinary differential equations of the form dy(i)/dx = f(x, y), where x is a scalar
/// and y is a vector.  Implementing algorithms for solution of ode systems
/// (which are given in this form typically)  are the Runge-Kutta adaptive
/// method, or the Bulirsch Stoer algorithm.
/// </summary>
/// <remarks>
/// Integrators are a tool for coordinating and optimizing ode-system
/// execution.  The integrator is initialized, and
/// then subsequently the Integrate method is called to move one step further
/// along the independant variable x.  Since the
/// valid dimensions that can be integrated may change with each iteration, the
/// integrator is allowed to signal which of the components have actually been
/// computed.  This process is repeated until the entire
/// interval of x has been covered by the iterations and the ode system is complete.
/// </remarks>
public interface IODEIntegrator
{
    /// <summary>
    /// The accuracy to which the integration shall be carried out.
    /// </summary>
    double Accuracy
    {
        get;
        set;
    }

    /// <summary>
    /// Callback invoked with x and y during integration; its bool result is defined by
    /// implementations.
    /// </summary>
    InterceptIntegration ScaleVectorAccessor
    {
        get; set;
    }

    /// <summary>
    /// Performs one iteration step along the independent variable of the ode system.
    /// </summary>
    /// <param name="x">the independent variable along which the integration is done</param>
    /// <param name="y">the result vector of the dependent variables</param>
    /// <param name="htry">the step length on the x-dimension to use for the first step.</param>
    /// <param name="hdid">the lenght of the last xStep that was performed, giving the client an
    /// oppurtunity to see whether the algorithm got trapped somewhere.</param>
    /// <param name="hnext">what the algorithm suggests the step size to be on
    /// the x-dimension for the next step.
    /// </param>
    /// <param name="f">computes the derivatives of the dependent variables.</param>
    /// <param name="V">computes the values of the dependent variables.</param>
    void Integrate(
        ref double x,
        ref double[] y,
        double htry,
        out double hdid,
        out double hnext,
        Derivative f,
        ComputeValues V
    );
}

/// <summary>
/// Selects a Romberg integration variant.
/// </summary>
public enum RombergIntegrationImplementation
{
    Simple,
    Mofa
}

/// <summary>
/// Hooks around each integration step; the bool results report success.
/// </summary>
public interface IStepComputation
{
    bool PrestepComputation(double x, double[] y);

    bool PoststepComputation(double x, double[] y);

    bool DyDx(double x, double[] yIn, ref double[] dydx, ref bool[] completed);

    bool ComputeValues(double x, double[] yIn, ref double[] yOut,
        bool[] integrated, ref bool[] completed);
}
