/*
 * Read-only contract exposing one integer n and four doubles.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Helper {
    public interface IShapeFunctionData {
        int n { get; }
        double f { get; }
        double f_lin { get; }
        double dx { get; }
        double dy { get; }
    }
}
