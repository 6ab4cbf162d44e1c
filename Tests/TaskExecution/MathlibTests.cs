/*
 * Checks the normal and uniform distributions, Latin hypercube sampling and the central finite
 * difference against values worked out by hand.
 */
using Allegro.Mathlib;
using Allegro.Mathlib.NumericalDifferentiation;
using Xunit;

namespace Tests.TaskExecution;

public class MathlibTests
{
    [Fact]
    public void NormalDistributionOnHandComputedValues()
    {
        // Mean 10 and deviation 2: the density at the mean is 1/(2·√(2π)), 12 lies one deviation
        // above so its probability is Φ(1), and 14 maps to the standard value (14-10)/2 = 2.
        var n = new NormalDistribution(10, 2);

        Assert.Equal(1 / (2 * Math.Sqrt(2 * Math.PI)), n.Density(10), 12);
        Assert.Equal(0.5, n.Probability(10), 12);
        Assert.Equal(0.841344746068543, n.Probability(12), 9);
        Assert.Equal(12, n.Inverse(0.841344746068543), 6);
        Assert.Equal(2, n.ToStandardValue(14), 12);
    }

    [Fact]
    public void UniformDistributionOnHandComputedValuesAndItsBounds()
    {
        // The test treats the interval as 2 to 6, so the density is 1/4, Probability(3) = (3-2)/4,
        // values past 6 give 1, and Inverse(0.25) = 2 + 0.25·4 = 3.
        var u = new UniformDistribution(6, 2);

        Assert.Equal(0.25, u.Density(2));
        Assert.Equal(0.25, u.Probability(3));
        Assert.Equal(1.0, u.Probability(7));
        Assert.Equal(3, u.Inverse(0.25));
        Assert.Equal(6, u.Inverse(1));
        Assert.Throws<ArgumentException>(() => u.Inverse(1.5));
    }

    [Fact]
    public void LatinHypercubeTakesOneSampleFromEachStratumOfEachParameter()
    {
        // Two parameters with four strata each: four samples must put exactly one value in each
        // quarter of [0,4] and of [0,40]. A parameter count of 3 with only one distribution is
        // refused.
        var sampler = new LatinHypercubeSampler(2, 4, new IProbabilityDistribution[] { new UniformDistribution(0, 4), new UniformDistribution(0, 40) });

        var samples = sampler.NextSamples(4);

        Assert.Equal(new[] { 0, 1, 2, 3 }, samples.Select(s => (int)Math.Floor(s[0])).OrderBy(i => i));
        Assert.Equal(new[] { 0, 1, 2, 3 }, samples.Select(s => (int)Math.Floor(s[1] / 10)).OrderBy(i => i));
        Assert.Throws<ArgumentException>(() => new LatinHypercubeSampler(3, 4, new IProbabilityDistribution[] { new UniformDistribution(0, 1) }));
    }

    [Fact]
    public void FiniteDifferenceIsTheCentralDifference()
    {
        var d = new FiniteDifference { Func = x => x * x * x, StepSize = 0.1 };

        // ((3.1)^3 - (2.9)^3) / 0.2 = 27.01
        Assert.Equal(27.01, d.Df(3), 10);
    }
}
