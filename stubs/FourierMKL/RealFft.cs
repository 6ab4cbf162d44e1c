// Stand-in for part 110's binding of oneMKL's real FFT (native mklfft.dll, which no registry serves), written
// from its callers in 061: the same in-place packed layout (N + 2 doubles for even N, N + 1 for odd N, real and
// imaginary parts interleaved), forward unscaled, backward scaled by 1/N. MathNet.Numerics does the transforms.
using FourierOptions = MathNet.Numerics.IntegralTransforms.FourierOptions;
using Transforms = MathNet.Numerics.IntegralTransforms.Fourier;

namespace MELVENIX.Sesam.RecTool.Fourier.MKL;

public static class RealFft
{
    public static void ForwardReal(double[] data, int N) => Transforms.ForwardReal(data, N, FourierOptions.AsymmetricScaling);

    public static void BackwardReal(double[] data, int N) => Transforms.InverseReal(data, N, FourierOptions.AsymmetricScaling);
}
