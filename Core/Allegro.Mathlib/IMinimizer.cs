namespace Allegro.Mathlib;

using System;

public interface IMinimizer
{
    /// <summary>
    /// The function being minimised.
    /// </summary>
    Func<double[], double> ObjectiveFunction { get; }

    /// <summary>
    /// Minimize a function.
    /// </summary>
    ///
    /// <param name="initialValues">the initial estimate.</param>
    /// <returns>the found minimum.</returns>
    double[] Minimize(double[] initialValues);
}
