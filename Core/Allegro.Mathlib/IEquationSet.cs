namespace Allegro.Mathlib;

using System.Collections.Generic;

/// <summary>
/// Represents a set of equations which contains at least one
/// differential equation (one equation with dependent variables
/// as well as their differentials).  ITs role is to provide
/// the computation of equation set object.
/// </summary>
public interface IEquationSet
{
    /// <summary>
    /// The name of the equation set.  Used for debugging purposes mostly.
    /// </summary>
    string Name
    {
        get;
    }

    /// <summary>
    /// Perform a variable bind on the equation set.
    /// </summary>
    /// <param name="context">the context for which the equation set
    /// shall be mapped.</param>
    /// <param name="taskMap">the variable binding provider.</param>
    void MapVariables( IODEIntegrationContext context, ITaskMap taskMap );

    /// <summary>
    /// Binds the results of a mapping procedure to the components of the
    /// equeation set.  Internally this is how the equation system refers
    /// to the input variables and the variables with derivatives/which
    /// need final computation.
    /// </summary>
    /// <param name="context">the context on which the equation set is to operate.</param>
    /// <param name="taskMap">the task mapping which provides the necessary
    /// variable names and the absolute index into the context where those variables
    /// can be retrieved.</param>
    void BindVariables( IODEIntegrationContext context, ITaskMap taskMap );

    /// <summary>
    /// Gives a list of all needed variables to successfully compute it.
    /// </summary>
    /// <param name="neededVariableIds">The list to which the needed variables will
    /// be added.</param>
    void ListNeededVariables( List<string> neededVariableIds );

    /// <summary>
    /// Give the equation set a change to initialize itself
    /// before computations are requested.  Transmit the outside
    /// variables as named in the resultset.
    /// </summary>
    /// <param name="context">the context in which the operation shall be computed.</param>
    /// <param name="parameters">the parameter array to use during the equation solution.</param>
    /// <param name="taskInput">the task input as seen from at the top so as to be able to
    /// separate global parameter setting issues from initial task values.</param>
    /// <returns>true if the initialize request could be processed, false otherwise.</returns>
    bool Initialize( IODEIntegrationContext context, ITaskData parameters, ITaskData taskInput );

    /// <summary>
    /// Called before the next step in the integration is computed.
    /// </summary>
    /// <param name="context">the context in which the operation is to be computed.
    /// </param>
    /// <returns>true if the operation could be computed, false otherwise.</returns>
    bool PreStep( IODEIntegrationContext context );

    /// <summary>
    /// Computes the values of the derivative for the dependent
    /// variables.  This step is requested at least one time per iteration step.
    /// </summary>
    /// <param name="context">the context in which the operation is to be computed.</param>
    /// <param name="dydx">the previous values in the dependent variable</param>
    /// <param name="completed">boolean values indicating whether a component equation
    /// has been fully integrated or not.</param>
    void DyDx( IODEIntegrationContext context, ref double[] dydx, ref bool[] completed );

    /// <summary>
    /// Called to give the equation set the chance
    /// to finalize a value and and register it with
    /// the integration context.
    /// </summary>
    /// <param name="context">the context in which the operation shall be computed.</param>
    /// <param name="yOut">the dependent variable to process.</param>
    /// <param name="integrated">boolean values indicating whether a component equation
    /// has been fully integrated or not.</param>
    /// <param name="completed">the outgoing booleans that the equation set can fill in to
    /// indicate that it has completed that variable.  If the user chooses not to set the
    /// finalized variable in this pass, the integrator is at liberty to request the
    /// done signal again, while still leaving the x and y ode variables to be integrated.
    /// </param>
    /// <remarks>
    /// It is necessary to call this method at least one loop before the quantity
    /// is solved for for the first time.  Further computation of the value may be requested
    /// if the done signal is not set in this computation and another pass at the same
    /// z-point is requested.  This may happen during integration of ode systems.
    /// </remarks>
    void ComputeValues( IODEIntegrationContext context, ref double[] yOut, bool[] integrated, ref bool[] completed );

    /// <summary>
    /// Call after a complete step is done.  All computation cycles for yOut are
    /// requested so that the update can be post processed.
    /// </summary>
    /// <param name="context">the context in which the operation shall be computed.</param>
    /// <returns>true if the operation could be processed, false otherwise.</returns>
    bool PostStep( IODEIntegrationContext context );
}
