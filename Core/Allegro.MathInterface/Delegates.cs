namespace Allegro.MathInterface;


/// <summary>
/// A function that maps one double to another.
/// </summary>
/// <param name="x">the argument to the function.</param>
/// <returns>the function value of the function at x.</returns>
public delegate double Function(double x);

/// <summary>
/// A double valued function that takes a vector as an argument.
/// </summary>
/// <param name="x">the vector to be mapped to a double.</param>
/// <returns>the double value that corresponds to the vector argument.</returns>
public delegate double VectorFunction( double[] x );

/// <summary>
/// A double valued function that takes a vector and parameters as arguments.
/// </summary>
/// <param name="x">the vector to be mapped to a double.</param>
/// <param name="parameters">the parameters of the function.</param>
/// <returns>the double value that corresponds to the vector argument.</returns>
public delegate double ParametricVectorFunction(double[] x, double[] parameters);

/// <summary>
/// A double valued function that takes a double and parameters as arguments.
/// </summary>
/// <param name="x">the argument to be mapped to a double.</param>
/// <param name="parameters">the parameters of the function.</param>
/// <returns>the double value that corresponds to the argument.</returns>
public delegate double ParametricFunction(double x, double[] parameters);

/// <summary>
/// A function that maps a vector to another vector.
/// </summary>
/// <param name="x">mapping argument vector.</param>
/// <param name="result">the result of the mapping operation.</param>
public delegate void VectorMap(double[] x, double[] result);

/// <summary>
/// A function that maps a vector to another vector and a matrix, typically the mapping to the fValues
/// and the jacobi matrixes.
/// </summary>
/// <param name="x">the vector to be mapped.  It is assumed that the size of the vector
/// corresponds appropriately with the given jacobi matrix.</param>
/// <param name="j">the Jacobi matrix of the mapping function f.</param>
public delegate void VectorMatrixMap(double[] x, double[,] j);

/// <summary>
/// Describes a mapping that depends on an additional parameter.
/// </summary>
/// <param name="x">the primary argument of the mapping.</param>
/// <param name="result">the result of the mapping operation.</param>
/// <param name="parameters">addtional parameters that specifiy the mapping.</param>
public delegate void ParametricVectormap(double[] x, double[] result, double[] parameters);

/// <summary>
/// A function that maps a vector to a vector of the same length.
/// </summary>
/// <param name="x">the vector to be mapped.</param>
/// <returns>the mapped vector.</returns>
public delegate double[] VectorFunc(double[] x);
