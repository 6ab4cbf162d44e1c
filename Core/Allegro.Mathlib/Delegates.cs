namespace Allegro.Mathlib;

/// <summary>
/// The way in which a quantity is obtained.
/// </summary>
public enum ComputationMethod
{
    None = 0,
    DirectComputation = 1,
    Integrate = 2
}

/// <summary>
/// Computes a quantity at abscissa x from the context.
/// </summary>
public delegate void ContextComputation( double x, IODEIntegrationContext context );

/// <summary>
/// Same signature as ScaleVectorAccessor.
/// </summary>
public delegate bool InterceptIntegration( double x, double[] y );

/// <summary>
/// Rotation of matrix a applied to the elements at the given indices.
/// </summary>
internal delegate void Rotation( double[,] a, int ii, int jj, int kk, int ll );
