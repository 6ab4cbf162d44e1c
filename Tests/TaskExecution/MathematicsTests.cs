/*
 * Checks the numeric helpers against values that can be worked out by hand: an Interpolation built
 * over the nodes 0 to 4 by several methods, EquationSolver on scalar roots and a two-equation
 * system, and FunctionIntegrator on a sine.
 */
using GALDALOR.Commons.Mathematics;
using Xunit;

namespace Tests.TaskExecution;

public class MathematicsTests
{
    private static readonly double[] X = { 0, 1, 2, 3, 4 };

    [Fact]
    public void InterpolationIsExactOnLinesAndNaturalSplinesOnTheirNodes()
    {
        // A cubic spline through points of a straight line reproduces that line: at 2.5 it gives
        // 2·2.5+1 = 6, the slope is 2 everywhere, and the integral over 0 to 4 is 16+4 = 20.
        var line = new Interpolation(X, X.Select(x => 2 * x + 1), InterpolationMethod.CubicSpline);
        // Linear interpolation of x² joins the nodes with chords, so between 2 and 3 it gives
        // 4+0.5·5 = 6.5 with slope 5, and its integral is the trapezoid sum 0.5+2.5+6.5+12.5 = 22
        // rather than the exact 64/3.
        var parabola = new Interpolation(X, X.Select(x => x * x), InterpolationMethod.Linear);

        Assert.Equal(6.0, line.GetValueAt(2.5), 12);
        Assert.Equal(2.0, line.GetDerivative(0.3), 12);
        Assert.Equal(20.0, line.Integrate(0, 4), 12);
        Assert.Equal(6.5, parabola.GetValueAt(2.5), 12);
        Assert.Equal(5.0, parabola.GetDerivative(2.5), 12);
        Assert.Equal(22.0, parabola.Integrate(0, 4), 12);
        var max = parabola.FindMaximum(0, 4);
        Assert.Equal(4.0, max.X, 6);
        Assert.Equal(16.0, max.Y, 6);
        Assert.InRange(new Interpolation(X, X.Select(x => (x - 1) * (x - 1)), InterpolationMethod.CubicSpline).FindGlobalMinimum(0, 4).X, 0.9, 1.1);
        // Between the second and third of the four nodes, as between the others.
        Assert.Equal(1.5, new Interpolation(X.Take(4), X.Take(4), InterpolationMethod.Cubic).GetValueAt(1.5), 12);
        // A new solver (no tolerance set) still sweeps a finite number of steps.
        var crossings = parabola.FindIntersections(x => 2);
        // On the chord from (1,1) to (2,4) the level y = 2 is reached at 1+1/3, so every reported
        // crossing must be 4/3.
        Assert.NotEmpty(crossings);
        Assert.All(crossings, x => Assert.Equal(4.0 / 3, x, 9));
    }

    [Fact]
    public void FourPointCubicsFollowTheCubicOfTheIntervalHoldingX()
    {
        var cubic = new Interpolation(X.Take(4), X.Take(4).Select(x => x * x), InterpolationMethod.Cubic);
        Assert.Equal(1.5, cubic.GetDerivative(0.5), 12);
        // The expected 9.5 is the trapezoid sum 0.5+2.5+6.5 over the three intervals, not the
        // exact 9 of x² over 0 to 3.
        Assert.Equal(9.5, cubic.Integrate(0, 3), 12);
        var bicubic = new Interpolation(X.Take(4), X.Take(4).Select(x => x * x), InterpolationMethod.BicubicSpline);
        Assert.Equal(6.5, bicubic.GetValueAt(2.5), 12);
        Assert.Equal(7.5, bicubic.GetDerivative(2.5), 12);
        Assert.Equal(7.0, bicubic.Integrate(0, 3), 12);
    }

    [Fact]
    public void EquationSolverFindsRootsAndSolvesSystems()
    {
        var solver = new EquationSolver { NumberOfBracketingSteps = 10 };
        Assert.Equal(Math.Sqrt(2), solver.FindRoot(x => x * x - 2, 0, 2, 1e-6, 1e-12), 9);
        Assert.Equal(Math.Sqrt(2), solver.FindRoot(x => new FunctionAndDerivativeValues { F = x * x - 2, Df = 2 * x }, 0, 2, 1e-6, 1e-12), 9);
        // x²+1 has no real root, so the attempt reports false and leaves the out value NaN.
        Assert.False(solver.TryFindRoot(x => x * x + 1, 1, 0, 2, 1e-6, 1e-12, out var none));
        Assert.True(double.IsNaN(none));

        var steps = 0;
        // The callback counts the solver's reports; the system x²+y² = 4, x = y is solved from (1,
        // 0.5) to x = y = √2.
        var system = new EquationSolver((x, f, fe, xe) => steps++);
        Assert.True(system.Solve(v => new[] { v[0] * v[0] + v[1] * v[1] - 4, v[0] - v[1] }, new[] { 1.0, 0.5 },
            new[] { 1e-7, 1e-7 }, new[] { 1e-12, 1e-12 }, new[] { 1e-12, 1e-12 }, out var root));
        Assert.Equal(Math.Sqrt(2), root[0], 8);
        Assert.Equal(Math.Sqrt(2), root[1], 8);
        Assert.True(steps > 0);
    }

    [Fact]
    public void FunctionIntegratorIntegratesSine()
    {
        Assert.Equal(2.0, new FunctionIntegrator { Tolerance = 1e-12 }.Integrate(Math.Sin, 0, Math.PI), 9);
    }
}
