namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public readonly partial struct BeamForceAndResultants
    {
        /// <summary>Real parts of the beam forces.</summary>
        public double[] ForcesReal => _forces.ListA;

        /// <summary>Imaginary parts of the beam forces; null when none were given.</summary>
        public double[] ForcesImag => _forces.ListB;

        /// <summary>Real parts of the resultants.</summary>
        public double[] ResultantsReal => _resultants.ListA;

        /// <summary>Imaginary parts of the resultants; null when none were given.</summary>
        public double[] ResultantsImag => _resultants.ListB;
    }
}
