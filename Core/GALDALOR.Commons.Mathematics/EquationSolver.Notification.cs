namespace GALDALOR.Commons.Mathematics
{
    /// <summary>
    /// Reports each iteration of EquationSolver.Solve: the current x, f(x) and the largest |f| and
    /// |dx|.
    /// </summary>
    public delegate void EquationSolverNotification(double[] x, double[] fx, double fError, double xError);

    public partial class EquationSolver
    {
        /// <summary>
        /// Receives the iterations of Solve; null when none is wanted.
        /// </summary>
        public EquationSolverNotification ErrorCallbackMethod { get; set; }
    }
}
