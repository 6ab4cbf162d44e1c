/*
 * Turns a stress-type k-factor specification into a stress-type k-factor object. The 15 stress
 * concentration factors are split into three consecutive blocks of five. Each block becomes one
 * k-factor set with a sixth factor fixed at 1.0, and the three sets are combined in block order.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.Linq;
    using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
    using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
    using MELVENIX.Sesam.Sif.CapacityModel;
    using MELVENIX.Sesam.SifApi.CapacityModel;

    /// <summary>
    /// Contains node helper functions.
    /// </summary>
    public static class NodeHelpers
    {
        /// <summary>
        /// For a given stress type, creates <see cref="IStressTypeKFactor"/>.
        /// </summary>
        /// <param name="stressTypeKFactorReference">Stress type k-factor specification.</param>
        /// <returns>A built <see cref="IStressTypeKFactor"/>.</returns>
        public static IStressTypeKFactor GetStressTypeKFactors(this StressTypeKFactorsSpecification stressTypeKFactorReference)
        {
            var (block1, block2, block3) = NodeHelpers.GetKFactors(stressTypeKFactorReference);

            return StressTypeKFactorFactory.Create(block1, block2, block3);
        }

        private static (IKFactors Block1, IKFactors Block2, IKFactors Block3) GetKFactors(StressTypeKFactorsSpecification stressTypeKFactorReference)
        {
            var (values1, values2, values3) = NodeHelpers.ExtractThreeSegments(stressTypeKFactorReference.StressConcentrationFactors);

            // Positions 0 to 4 of each block map in order to the first five factory arguments, and
            // the sixth argument is 1.0 for every block.
            var kFactors1 = KFactorsFactory.Create(values1[0], values1[1], values1[2], values1[3], values1[4], 1.0);
            var kFactors2 = KFactorsFactory.Create(values2[0], values2[1], values2[2], values2[3], values2[4], 1.0);
            var kFactors3 = KFactorsFactory.Create(values3[0], values3[1], values3[2], values3[3], values3[4], 1.0);

            return (kFactors1, kFactors2, kFactors3);
        }

        /// <summary>
        /// Requires exactly 15 values: positions 0 to 4 form the first block, 5 to 9 the second and
        /// 10 to 14 the third.
        /// </summary>
        private static (double[], double[], double[]) ExtractThreeSegments(double[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException($"{nameof(ElementFatigueCheckNode)}.{nameof(ExtractThreeSegments)}: {nameof(array)}");
            }

            // Any other length throws before slicing, so the fixed five-element indexing in
            // GetKFactors cannot run past a block.
            if (array.Length != 15)
            {
                throw new ArgumentException($"{nameof(ElementFatigueCheckNode)}.{nameof(ExtractThreeSegments)} -- Input array must be of length 15. ", nameof(array));
            }

            var firstBlock = array.Skip(0).Take(5).ToArray();
            var secondBlock = array.Skip(5).Take(5).ToArray();
            var thirdBlock = array.Skip(5 * 2).Take(5).ToArray();

            return (firstBlock, secondBlock, thirdBlock);
        }
    }
}
