using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    // Factory classes for creating PrincipalStressAngle instances
    public static class PrincipalStressAngleFactory
    {
        // Creates a new PrincipalStressAngle instance with specified parameters
        public static IPrincipalStressAngle Create(
            bool collectAllAnglesAndDirections = false,
            bool ignorePureStates = false,
            int numberOfBuckets = 9,
            double sizeOfBucket = 20,
            bool oneDecimalPlace = true)
        {
            // Returns the default reference-vector variant, in which 3D angles are measured from
            // the [1, 1, 1] diagonal.
            return new PrincipalStressAngle(collectAllAnglesAndDirections, ignorePureStates, numberOfBuckets, sizeOfBucket, oneDecimalPlace);
        }

        // Creates a new PrincipalStressAngle instance with a custom reference direction
        public static IPrincipalStressAngle Create(
            double[] referenceDirection,
            bool collectAllAnglesAndDirections = false,
            bool ignorePureStates = false,
            int numberOfBuckets = 9,
            double sizeOfBucket = 20,
            bool oneDecimalPlace = true)
        {
            // Throws ArgumentException from the constructor for a null, short or near-zero
            // reference direction.
            return new PrincipalStressAngle(referenceDirection, collectAllAnglesAndDirections, ignorePureStates, numberOfBuckets, sizeOfBucket, oneDecimalPlace);
        }

        // Creates a result snapshot of an existing PrincipalStressAngle instance
        public static IPrincipalStressAngleResult Create(IPrincipalStressAngle principalStressAngle)
        {
            // Copies only the mean, min, max and count; the histogram and the recorded directions
            // are not part of the result.
            return new PrincipalStressAngleResult(principalStressAngle);
        }
    }
}
