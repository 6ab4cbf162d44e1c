using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{

    /// <summary>
    /// Computes the principal stresses for a given stress array.
    /// </summary>
    public class PrincipalStressComputer: IPrincipalStressComputer
    {
        /// <summary>
        /// These buffers are reused on every call to avoid allocating them each time. Because of
        /// this, a single instance must not be shared by concurrent callers.
        /// </summary>
        readonly Matrix<Double> _stressMatrix;
        readonly Matrix<Double> _stressMatrix2D;
        readonly Double[] _stressArray;

        /// <summary>
        /// Constructor
        /// </summary>
        public PrincipalStressComputer()
        {
            // allocate .NET arrays and matrices

            _stressArray = new Double[6];
            _stressMatrix = Matrix<Double>.Build.Dense(3, 3);
            _stressMatrix2D = Matrix<Double>.Build.Dense(2, 2);
        }

        /// <summary>
        /// Computes the principal stresses and direction vectors for the given stress array.
        /// Results are available via the properties <see cref="NumberOfPrincipalStresses"/>, 
        /// <see cref="PrincipalStresses"/> and <see cref="DirectionVectors"/>.
        /// 
        /// The stress state is determined from the stress array components.
        /// </summary>
        /// <param name="stressArray">The stress array</param>
        /// <param name="stressArrayComponents">Information about the stress array components</param>
        public void ComputePrincipalStresses(
            Double[] stressArray,
            List<FiniteElementResultDescription> stressArrayComponents)
        {
            // The stress state is decided only from the component descriptions, never from the
            // length of the stress array.
            CoreDefinitions.StressState stressState = PrincipalStressComputerHelper.VerifyTheComponents(stressArrayComponents);

            switch (stressState)
            {
                case CoreDefinitions.StressState.Stress_2D_Element:
                    ComputePrincipalStresses2D(stressArray);
                    break;
                case CoreDefinitions.StressState.Stress_3D_Element:
                // An undetermined stress state goes down the 3D path. The component descriptions
                // then place each value, so partial arrays are allowed here.
                case CoreDefinitions.StressState.Stress_Undetermined:
                    ComputePrincipalStresses3D(stressArray, stressArrayComponents);
                    break;
                default:
                    // The switch covers every state the helper is expected to return, so reaching
                    // this line means an unhandled enum value.
                    throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: " + stressState.ToString());
            }
        }

        /// <summary>
        /// Computes the principal stresses and direction vectors for the given stress array.
        /// 
        /// The stress state is determined from the stress array components.
        /// </summary>
        /// <param name="stressArray">The stress array</param>
        /// <param name="stressArrayComponents">Information about the stress array components</param>
        /// <param name="principalStresses">Receives the principal stresses</param>
        public void ComputePrincipalStresses(
            Double[] stressArray,
            List<FiniteElementResultDescription> stressArrayComponents,
            Double[] principalStresses)
        {
            CoreDefinitions.StressState stressState = PrincipalStressComputerHelper.VerifyTheComponents(stressArrayComponents);

            switch (stressState)
            {
                case CoreDefinitions.StressState.Stress_2D_Element:
                    ComputePrincipalStresses2D(stressArray);
                    // PrincipalStresses here is the property filled by the call above, not the
                    // output parameter. In the 2D case the third principal stress is reported as
                    // zero, so the caller's array must hold at least three values.
                    principalStresses[0] = PrincipalStresses[0];
                    principalStresses[1] = PrincipalStresses[1];
                    principalStresses[2] = 0;
                    break;
                case CoreDefinitions.StressState.Stress_3D_Element:
                case CoreDefinitions.StressState.Stress_Undetermined:
                    ComputePrincipalStresses3D(stressArray, stressArrayComponents);
                    principalStresses[0] = PrincipalStresses[0];
                    principalStresses[1] = PrincipalStresses[1];
                    principalStresses[2] = PrincipalStresses[2];
                    break;
                default:
                    throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: " + stressState.ToString());
            }
        }

        /// <summary>
        /// Computes the principal stresses and direction vectors for the given stress array.
        /// 
        /// The stress state is determined from the stress array components.
        /// </summary>
        /// <param name="stressArray">The stress array</param>
        /// <param name="stressArrayComponents">Information about the stress array components</param>
        /// <param name="principalStresses">Receives the principal stresses</param>
        /// <param name="directionVectors">Receives the direction vectors, one after the other</param>
        /// <param name="sesamFatigueCheckPointElementMethod">The fatigue check point element method</param>
        public void ComputePrincipalStressesAndDirectionVectors(
            Double[] stressArray,
            List<FiniteElementResultDescription> stressArrayComponents,
            Double[] principalStresses,
            Double[] directionVectors,
            CoreDefinitions.SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod)
        {
            CoreDefinitions.StressState stressState = PrincipalStressComputerHelper.VerifyTheComponents(stressArrayComponents);

            switch (stressState)
            {
                case CoreDefinitions.StressState.Stress_2D_Element:
                    ComputePrincipalStresses2D(stressArray);
                    principalStresses[0] = PrincipalStresses[0];
                    principalStresses[1] = PrincipalStresses[1];
                    principalStresses[2] = 0;
                    // The 2D branch writes only four direction values, packed one vector after the
                    // other, and leaves slots 4 to 8 of the caller's array untouched. The 3D
                    // branch writes nine, so the caller's array must hold nine values whichever
                    // case runs.
                    directionVectors[0] = DirectionVectors[0][0];
                    directionVectors[1] = DirectionVectors[0][1];
                    directionVectors[2] = DirectionVectors[1][0];
                    directionVectors[3] = DirectionVectors[1][1];
                    break;
                case CoreDefinitions.StressState.Stress_3D_Element:
                case CoreDefinitions.StressState.Stress_Undetermined:
                    ComputePrincipalStresses3D(stressArray, stressArrayComponents);
                    principalStresses[0] = PrincipalStresses[0];
                    principalStresses[1] = PrincipalStresses[1];
                    principalStresses[2] = PrincipalStresses[2];
                    directionVectors[0] = DirectionVectors[0][0];
                    directionVectors[1] = DirectionVectors[0][1];
                    directionVectors[2] = DirectionVectors[0][2];
                    directionVectors[3] = DirectionVectors[1][0];
                    directionVectors[4] = DirectionVectors[1][1];
                    directionVectors[5] = DirectionVectors[1][2];
                    directionVectors[6] = DirectionVectors[2][0];
                    directionVectors[7] = DirectionVectors[2][1];
                    directionVectors[8] = DirectionVectors[2][2];
                    break;
                default:
                    throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: " + stressState.ToString());
            }

        }

        /// <summary>
        /// Indicates the number of principal stresses.
        /// 2 or 3 depending on whether the stressArray used in any of the compute methods
        /// holds 2D or 3D stresses: 
        /// 
        /// 2D=SigmaX, SigmaY, SigmaXY
        /// 3D=SigmaX, SigmaY, SigmaZ, SigmaXY, SigmaXZ, SigmaYZ
        /// </summary>
        public int NumberOfPrincipalStresses { get; private set; }

        /// <summary>
        /// The principal stresses.
        /// The position decides the order of the direction vectors in 
        /// the <see cref="DirectionVectors"/> property.
        /// </summary>
        public List<Double> PrincipalStresses { get; private set; }

        /// <summary>
        /// A list of the direction vectors.
        /// The vectors are ordered according to the order of the principal
        /// stresses in the <see cref="PrincipalStresses"/> property.
        /// </summary>
        public List<Double[]> DirectionVectors { get; private set; }

        /// <summary>
        /// Computes the principal stresses and direction vectors for the given 2D stress array.
        /// 
        /// </summary>
        /// <returns>
        /// <br>The principal stresses and their direction vectors.</br>
        /// </returns>
        public static (List<Double>, List<Double[]>) ComputePrincipalStressesAndDirectionVectors2D(IReadOnlyList<Double> stressArray)
        {
            // The static helper allocates its own matrix, so unlike the instance methods it keeps
            // no shared state between calls. The input is read as SigmaX, SigmaY and SigmaXY, and
            // it must hold at least three values.
            Matrix<Double> stressMatrix2D = Matrix<Double>.Build.Dense(2, 2);
            stressMatrix2D[0, 0] = stressArray[0];
            stressMatrix2D[1, 1] = stressArray[1];
            stressMatrix2D[1, 0] = stressArray[2];
            stressMatrix2D[0, 1] = stressMatrix2D[1, 0];
            var evd = stressMatrix2D.Evd(Symmetricity.Symmetric);
            var eigen = evd.EigenValues.ToArray();
            var directionMatrix = evd.EigenVectors;
            // The order of the values and the pairing of each value with its direction follow the
            // same rules as the instance 2D computation.
            List<Double> principalStresses = new List<Double>() { eigen[0].Real, eigen[1].Real };
            List<Double[]> principalDirections = new List<Double[]>();
            principalDirections.Add(new double[] { directionMatrix[0, 0], directionMatrix[1, 0] });
            principalDirections.Add(new double[] { directionMatrix[0, 1], directionMatrix[1, 1] });

            return (principalStresses, principalDirections);
        }

        /// <summary>
        /// Computes the principal stresses and direction vectors for the given stress array.
        /// Results are available via the properties <see cref="NumberOfPrincipalStresses"/>, 
        /// <see cref="PrincipalStresses"/> and <see cref="DirectionVectors"/>.
        /// 
        /// <br>This computation handles 2D stresses.</br>
        /// </summary>
        private void ComputePrincipalStresses2D(ReadOnlySpan<Double> stressArray)
        {
            // construct a 2D matrix

            _stressMatrix2D[0, 0] = stressArray[0];
            _stressMatrix2D[1, 1] = stressArray[1];
            _stressMatrix2D[1, 0] = stressArray[2];
            _stressMatrix2D[0, 1] = _stressMatrix2D[1, 0];

            // compute eigenvalues/vectors for the stress matrix using the MathNet-API
            var evd = _stressMatrix2D.Evd(Symmetricity.Symmetric);
            var eigen = evd.EigenValues;   // principal stresses
            var directionMatrix = evd.EigenVectors;  // eigenvectors - i.e. direction vectors of principal stresses

            // obtain information
            NumberOfPrincipalStresses = 2;

            // The symmetric solver returns real eigenvalues, so only the real part is kept.
            // PrincipalStresses[i] pairs with column i of the eigenvector matrix, and that pairing
            // holds the order relied on by DirectionVectors.
            PrincipalStresses = new List<Double>() { eigen[0].Real, eigen[1].Real };

            List<Double[]> principalDirections = new List<double[]>();

            // Eigenvectors are the columns of the eigenvector matrix, so each direction is read
            // down a column, not along a row. For example, stresses (100, 0, 0) have principal
            // values 0 and 100 with directions (0, 1) and (1, 0).
            principalDirections.Add(new double[] { directionMatrix[0, 0], directionMatrix[1, 0] });
            principalDirections.Add(new double[] { directionMatrix[0, 1], directionMatrix[1, 1] });

            // obtain information
            DirectionVectors = principalDirections;
        }

        /// <summary>
        /// Computes the principal stresses and direction vectors for the given stress array.
        /// Results are available via the properties <see cref="NumberOfPrincipalStresses"/>, 
        /// <see cref="PrincipalStresses"/> and <see cref="DirectionVectors"/>.
        /// 
        /// <br>This computation handles 3D stresses.</br>
        /// </summary>
        private void ComputePrincipalStresses3D(ReadOnlySpan<Double> stressArray, List<FiniteElementResultDescription> stressArrayComponents)
        {
            // initialize
            _stressArray[0] = 0;
            _stressArray[1] = 0;
            _stressArray[2] = 0;
            _stressArray[3] = 0;
            _stressArray[4] = 0;
            _stressArray[5] = 0;

            int index = 0;

            foreach (FiniteElementResultDescription componentDescription in stressArrayComponents)
            {
                // Slots are indexed by ComponentNumber, not by position, so a 3D array that lists
                // only some components still fills the right matrix entries. ComponentNumber must
                // be 1 to 6 and each component may appear only once; a value outside that range
                // throws IndexOutOfRangeException, and a repeated one overwrites the earlier
                // value. The incoming array must hold at least as many values as there are
                // descriptions.
                _stressArray[componentDescription.ComponentNumber - 1] = stressArray[index++];
            }

            // construct a 3D matrix
            _stressMatrix[0, 0] = _stressArray[0];
            _stressMatrix[1, 1] = _stressArray[1];
            _stressMatrix[2, 2] = _stressArray[2];
            // Shear slots 3, 4 and 5 map to XY, XZ and YZ. Only the lower triangle is set from the
            // array; the upper triangle is mirrored below so the matrix stays symmetric, which the
            // Symmetric eigen solver relies on.
            _stressMatrix[1, 0] = _stressArray[3];
            _stressMatrix[2, 0] = _stressArray[4];
            _stressMatrix[2, 1] = _stressArray[5];
            _stressMatrix[0, 1] = _stressMatrix[1, 0];
            _stressMatrix[0, 2] = _stressMatrix[2, 0];
            _stressMatrix[1, 2] = _stressMatrix[2, 1];

            // compute eigenvalues/vectors for the stress matrix using the MathNet-API 
            var evd = _stressMatrix.Evd(Symmetricity.Symmetric);
            var eigen = evd.EigenValues;   // principal stresses
            var directionMatrix = evd.EigenVectors;  // eigenvectors - i.e. direction vectors of principal stresses

            // obtain information
            NumberOfPrincipalStresses = 3;

            // obtain information
            PrincipalStresses = new List<double>() { eigen[0].Real, eigen[1].Real, eigen[2].Real };

            // construct direction vectors
            List<Double[]> principalDirections = new List<double[]>();

            principalDirections.Add(new double[] { directionMatrix[0, 0], directionMatrix[1, 0], directionMatrix[2, 0] });
            principalDirections.Add(new double[] { directionMatrix[0, 1], directionMatrix[1, 1], directionMatrix[2, 1] });
            principalDirections.Add(new double[] { directionMatrix[0, 2], directionMatrix[1, 2], directionMatrix[2, 2] });

            // obtain information
            DirectionVectors = principalDirections;
        }
    }
}
