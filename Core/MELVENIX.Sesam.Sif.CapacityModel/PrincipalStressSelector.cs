/*
 * Chooses which principal stresses of one result point to record, and with which direction vector,
 * appending one tuple per call to a list the caller owns. SelectPrincipalStressComponent asks
 * GetAxisAdm for an axis code. With a weld normal line, GetAxis fills the caller's transformation
 * and direction-cosine buffers and lets the weld normal line pick an axis; without one, the code
 * reflects only how many principal stresses there are. A positive code selects that single stress,
 * while -12 and -123 lead to the largest stress by magnitude. SelectAllPrincipalStressComponents
 * records every principal stress instead. Direction vectors arrive as one flat array, stored one
 * after another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

using static System.Math;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class PrincipalStressSelector : IPrincipalStressSelector
    {
        /// <summary>
        /// SelectPrincipalStressComponent
        /// </summary>
        public void SelectPrincipalStressComponent(bool isWeldNormalLineAssigned, IWeldNormalLine weldNormalLine, int resultPointId, IFiniteElementResultBase finiteElementResult,
            List<(int resultPointId, List<double> principalStresses, double[] principalStressDirectionVector)> list, int indexToResultForResultPoint, double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix,
            double[] principalStresses, double[] principalStressDirectionVectors, int numberOfPrincipalStresses)
        {
            // A positive code is a 1-based principal axis. -12 and -123 mean two or three stresses
            // with no weld direction, and -4 is accepted without a search. Any other non-positive
            // code throws below.
            int axis = GetAxisAdm(isWeldNormalLineAssigned, weldNormalLine, indexToResultForResultPoint, finiteElementResult, transformedDirectionCosines, rdpointsTransformationMatrix, principalStressDirectionVectors, numberOfPrincipalStresses, principalStresses);

            if (axis > 0)
            {
                // Only one principal stress component in the relevant direction
                double[] principalStressDirectionVector = ExtractEigenvector(axis, principalStressDirectionVectors, numberOfPrincipalStresses);
                // The axis is 1-based, so axis 2 reads principalStresses[1].
                list.Add((resultPointId, new List<double>(1) { principalStresses[axis - 1] }, principalStressDirectionVector));
            }
            else
            {
                // First, maybe two principal stress components in the relevant direction(s)
                // Then, compute the maximal principal stress in magnitude
                double foundPrincipal = 0.0;
                // For -4 no magnitude search runs, so the tuple records 0.0 with the first
                // eigenvector, because foundPrincipal and axisMax keep their starting values.
                int axisMax = 1;
                if (axis == -123 || axis == -12)
                {
                    (axisMax, foundPrincipal) = GetMaximalPrincipalStressInMagnitude(principalStresses, numberOfPrincipalStresses);
                }
                else if (axis != -4) // Not two positive principal stress components
                {
                    throw new ApplicationException("PrincipalStressSelector.SelectPrincipalStressComponent - unknown axis definition: " + axis.ToString(CultureInfo.InvariantCulture));
                }

                // Extract the corresponding principal stress
                double[] principalStressDirectionVector = ExtractEigenvector(axisMax, principalStressDirectionVectors, numberOfPrincipalStresses);
                list.Add((resultPointId, new List<double>(1) { foundPrincipal }, principalStressDirectionVector));
            }
        }

        /// <summary>
        /// ExtractEigenvector
        /// </summary>
        private static double[] ExtractEigenvector(int axis, double[] principalStressDirectionVectors, int numberOfPrincipalStresses)
        {
            double[] principalStressDirectionVector = new double[3];
            // Vectors are packed back to back, each numberOfPrincipalStresses long. With three
            // stresses and axis 2 the start index is 3, so elements 3, 4 and 5 are copied. With
            // two stresses the third component stays 0.
            int indexInVector = (axis - 1) * numberOfPrincipalStresses;

            principalStressDirectionVector[0] = principalStressDirectionVectors[indexInVector];
            if (numberOfPrincipalStresses > 1)
            {
                principalStressDirectionVector[1] = principalStressDirectionVectors[indexInVector + 1];
            }
            if (numberOfPrincipalStresses > 2)
            {
                principalStressDirectionVector[2] = principalStressDirectionVectors[indexInVector + 2];
            }

            return principalStressDirectionVector;
        }

        /// <summary>
        /// SelectAllPrincipalStressComponents
        /// </summary>
        public void SelectAllPrincipalStressComponents(int resultPointId, List<(int resultPointId, List<double> principalStresses, double[] principalStressDirectionVector)> list,
            double[] principalStressDirectionVectors, double[] principalStresses, int numberOfPrincipalStresses)
        {
            // The first numberOfPrincipalStresses values are copied into a new list, so later
            // writes to the caller's array do not reach the stored tuple.
            List<double> principals = new List<double>(numberOfPrincipalStresses);
            for (int i = 0; i < numberOfPrincipalStresses; i++)
            {
                principals.Add(principalStresses[i]);
            }

            // Only the first direction vector (elements 0 to n-1) is stored alongside all the
            // stresses. For two stresses its third component stays 0.
            double[] principalStressDirectionVector = new double[3];
            if (numberOfPrincipalStresses == 2)
            {
                principalStressDirectionVector[0] = principalStressDirectionVectors[0];
                principalStressDirectionVector[1] = principalStressDirectionVectors[1];
            }
            else if (numberOfPrincipalStresses == 3)
            {
                principalStressDirectionVector[0] = principalStressDirectionVectors[0];
                principalStressDirectionVector[1] = principalStressDirectionVectors[1];
                principalStressDirectionVector[2] = principalStressDirectionVectors[2];
            }
            else
            {
                throw new ApplicationException("PrincipalStressSelector.SelectAllPrincipalStressComponents - Illegal number of principal stresses = " + numberOfPrincipalStresses.ToString(CultureInfo.InvariantCulture));
            }            

            // All principal stresses
            list.Add((resultPointId, principals, principalStressDirectionVector));
        }

        /// <summary>
        /// Compute the maximal principal stress in magnitude and the associated index.
        /// </summary>
        /// <returns>index is equal to 1, 2 or 3</returns>
        public (int index, double found) GetMaximalPrincipalStressInMagnitude(double[] principalStresses, int numberOfPrincipalStresses)
        {
            // Only the first value and the last one (index 1 for two stresses, index 2 for three)
            // are compared, and ties go to the last. Any count other than 3 is handled as two. For
            // example, {-120, 30, 80} with three stresses gives |80| < |-120|, so (1, -120) is
            // returned with its sign kept.
            int indexFound = 2;
            double found = principalStresses[1];
            double found0 = principalStresses[0];
            if (numberOfPrincipalStresses == 3)
            {
                found = principalStresses[2];
                indexFound = 3;
            }
            if (Abs(found) >= Abs(found0))
            {
                return (indexFound, found);
            }
            else
            {
                return (1, found0);
            }
        }

        /// <summary>
        /// GetAxisAdm
        /// </summary>
        public int GetAxisAdm(
            bool isWeldNormalLineAssigned, IWeldNormalLine weldNormalLine, int resultPoint, IFiniteElementResultBase finiteElementStress,
            double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix, double[] principalStressDirectionVectors, int numberOfPrincipalStresses, double[] principalStresses)
        {
            // On this branch GetAxis overwrites the caller's rdpointsTransformationMatrix and
            // transformedDirectionCosines buffers.
            if (isWeldNormalLineAssigned)
            {
                return GetAxis(resultPoint, finiteElementStress, weldNormalLine, transformedDirectionCosines, rdpointsTransformationMatrix, 
                    principalStressDirectionVectors, numberOfPrincipalStresses, principalStresses);
            }
            else
            {
                // No axis to search for in the tangent plane. Return maximal principal stress in magnitude
                if (numberOfPrincipalStresses == 2)
                {
                    // The codes -12 and -123 depend only on the count; none of the other inputs
                    // are read on this branch.
                    return -12;
                }
                else if (numberOfPrincipalStresses == 3)
                {
                    return -123;
                }
                else
                {
                    throw new ApplicationException("PrincipalStressSelector.GetAxisAdm -- Illegal number of principal stresses = " + numberOfPrincipalStresses.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// GetAxis
        /// </summary>
        public int GetAxis(
            int resultPoint, IFiniteElementResultBase finiteElementStress, IWeldNormalLine weldNormalLine,
            double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix, double[] principalStressDirectionVectors, int numberOfPrincipalStresses, double[] principalStresses)
        {
            // This fills rdpointsTransformationMatrix for the result point. It must run first,
            // because TransformToTangentPlane reads that matrix to fill
            // transformedDirectionCosines, which the axis search then uses.
            finiteElementStress.Rdpoints.GetTransformation(resultPoint, rdpointsTransformationMatrix);

            weldNormalLine.TransformToTangentPlane(rdpointsTransformationMatrix, transformedDirectionCosines); // Input is the transformation matrix from Rd link function. Output is the transformed the weld normal line

            // The code is returned unchanged, so its range is set by
            // FindMaximalPrincipalStressAxis. SelectPrincipalStressComponent accepts positive
            // values, -12, -123 and -4.
            int axis = weldNormalLine.FindMaximalPrincipalStressAxis(numberOfPrincipalStresses, principalStressDirectionVectors, transformedDirectionCosines, principalStresses);
            return axis;
        }
    }
}
