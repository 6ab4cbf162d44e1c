namespace Allegro.Mathlib;

/// <summary>
/// An integration context is a provider of data that is exchanged
/// during the integration of an ode system.  It contains two
/// pieces of data: (1) the x and y  variables that are subject
/// to integration and (2) the dydx variables that represent the change
/// of the y variables along the x-dimension.
/// </summary>
public interface IODEIntegrationContext
{
    /// <summary>
    /// Bind variables that are used for computation to the given context.
    /// </summary>
    /// <param name="taskMap">the task mapping to take the variable bindings from.</param>
    void BindVariables( ITaskMap taskMap );

    /// <summary>
    /// Bind the x and y input variables to the current context.  This request
    /// the passage of new x and y values before any integration step or equation
    /// computation is performed.
    /// </summary>
    /// <param name="x">the value of the abscissa.</param>
    /// <param name="y">the values of the ordinates.</param>
    void BindInput( double x, double[] y );

    /// <summary>
    /// Bind the dydx attributes to the continuation context.
    /// </summary>
    /// <param name="dydx">he vector of derivative values.</param>
    /// <param name="integratedFlags">indicate if the components have
    /// already been integrated.</param>
    void BindDerivatives( double[] dydx, bool[] integratedFlags );

    /// <summary>
    /// Unbinds all session data from the context.
    /// </summary>
    void UnbindData();

    /// <summary>
    /// Indicates if a session is currently active.
    /// </summary>
    bool DataIsBound
    {
        get;
    }

    /// <summary>
    /// Binds task parameters to the context.
    /// </summary>
    /// <param name="parameters">the task parameter mapping.</param>
    void BindParameters( ITaskData parameters );

    /// <summary>
    /// The abscissa for the integration.
    /// </summary>
    double x
    {
        get;
    }

    /// <summary>
    /// The ordinates of the ode system
    /// </summary>
    double[] y
    {
        get;
    }

    /// <summary>
    /// The first derived of the ordinates with regard to the abscissa.
    /// </summary>
    double[] dydx
    {
        get;
    }
}
