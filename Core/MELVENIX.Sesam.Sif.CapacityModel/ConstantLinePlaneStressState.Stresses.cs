namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public readonly partial struct ConstantLinePlaneStressState
    {
        /// <summary>Real parts of the stress components.</summary>
        public double[] StressesReal => _stresses.ListA;

        /// <summary>Imaginary parts of the stress components; null when none were given.</summary>
        public double[] StressesImag => _stresses.ListB;
    }
}
