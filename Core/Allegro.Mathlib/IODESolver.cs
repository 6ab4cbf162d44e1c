namespace Allegro.Mathlib;


/// <summary>
/// Solves an ode system over an interval and stores the
/// results in a resultset.
/// </summary>
public interface IODESolver
{
    /// <summary>
    /// Compute the values of the ode solution
    /// from x1 to x2, starting with ystart, and write these values to
    /// the resultset.
    /// </summary>
    /// <param name="stepComputationProvider">the provider of the step computations.</param>
    /// <param name="resultset">the resultset that receives the solution.</param>
    /// <param name="x1">the x start value of the ode solution.</param>
    /// <param name="x2">the x end value of the ode solution.</param>
    /// <param name="ystart">the y start value of the ode solution.</param>
    void Solve(
        Allegro.Integrator.IStepComputation stepComputationProvider,
        IResultset resultset,
        double x1,
        double x2,
        double[] ystart
        );

    /// <summary>
    /// get or sets the settings to use for the integration.
    /// </summary>
    IntegrationSettings
    Settings
    {
        get; set;
    }
}

public enum IntegrationMethod
{
    AdaptiveRungeKutta,
    BulirschStoer
}

public enum InterpolationMethod
{
    Linear = 1,
    Cubic = 2
}

/// <summary>
/// Callback that receives each solution point.
/// </summary>
public delegate void ProcessResult(
    double x,
    double[] y
    );
