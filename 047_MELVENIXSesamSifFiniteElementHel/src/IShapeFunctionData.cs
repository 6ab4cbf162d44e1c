namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Function space data: f = values (dx, dy are scales, at points x, y), f_lin = linear part of f.
    /// </summary>
    public interface IShapeFunctionData
    {
        /// <summary>
        /// Only read-only members are declared, so the values are fixed by the implementation.
        /// </summary>
        int n { get; }
        double f { get; }
        double f_lin { get; }
        double dx { get; }
        double dy { get; }
    }
}
