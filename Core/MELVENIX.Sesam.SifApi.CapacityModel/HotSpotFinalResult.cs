/*
 * Holds one result point's stresses at a time step, a direction vector, and a map from component
 * number to position in the stress array. One constructor stores its arguments as given, and one
 * copies real aligned stresses and a given direction. The third has the supplied computer derive
 * principal stresses, reorders them by amplitude and appends them after the aligned stresses. The
 * static helper ranks the principal stresses by absolute value, and the private helpers turn that
 * ranking into a value order and fill the component index.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    using MELVENIX.Sesam.SifApi.Core;

    public readonly struct HotSpotFinalResult
    {
        /// <summary>
        /// Every argument is kept by reference without checks, so the index need not match the
        /// types.
        /// </summary>
        public HotSpotFinalResult(
            int id,
            double timeStep,
            PairList<double> stressComponents,
            List<FiniteElementResultDescription> stressComponentTypes,
            SortedDictionary<int, int> stressComponentIndex,
            double[] direction)
        {
            ResultPointId = id;
            TimeStep = timeStep;
            StressComponents = stressComponents;
            StressComponentTypes = stressComponentTypes;
            StressComponentIndex = stressComponentIndex;
            Direction = direction;
        }

        /// <summary>
        /// This constructor takes already aligned stresses and the first principal stress direction as they are.
        /// </summary>
        public HotSpotFinalResult(int id, double timeStep, PairList<double> alignedStresses, PairList<double> firstPrincipalStressDirection, List<FiniteElementResultDescription> components)
        {
            ResultPointId = id;
            TimeStep = timeStep;

            StressComponentTypes = new List<FiniteElementResultDescription>();
            StressComponentTypes.AddRange(components);

            StressComponentIndex = new SortedDictionary<int, int>();

            // Only real results are handled; a set second list throws before the stresses and
            // direction are read.
            if (alignedStresses.IsListBSet)
                throw new NotImplementedException("HotSpotFinalResult - complex solution is not implemented.");

            Direction = firstPrincipalStressDirection.ListA.ToArray();
            StressComponents = new PairList<double>(alignedStresses.ListA.ToArray());

            // Maps each component number to its position, e.g. components numbered 5 then 2 give
            // {2→1, 5→0}.
            ComputeStressPointIndex();
        }

        /// <summary>
        /// This is the common constructor that define principal stresses sorted
        /// by descending amplitude order.
        /// </summary>
        public HotSpotFinalResult(int id, double timeStep, PairList<double> alignedStresses, List<FiniteElementResultDescription> components, IPrincipalStressComputer principalStressComputer, bool ascendingAmplitudeOrder = true)
        {
            ResultPointId = id;
            TimeStep = timeStep;

            // A new list is built, so the principal-stress descriptions appended later leave the
            // caller's list unchanged.
            StressComponentTypes = new List<FiniteElementResultDescription>();
            StressComponentTypes.AddRange(components);

            StressComponentIndex = new SortedDictionary<int, int>();

            if (alignedStresses.IsListBSet)
                throw new NotImplementedException("HotSpotFinalResult - complex eigenvalue solution is not implemented.");

            // compute first if second is not set as complex eigenvalue, and compute sort order of amplitude
            principalStressComputer.ComputePrincipalStresses(alignedStresses.ListA, components);

            // Ranks indices by ascending absolute value, e.g. principal stresses [-50, 20, 80]
            // give [1, 0, 2].
            var principalIndex = ComputePrincipalStressOrder(principalStressComputer.PrincipalStresses);

            // When ascendingAmplitudeOrder is false, the ranking is replaced by the computer's own
            // order: [0, 1] for two stresses and [0, 1, 2] otherwise.
            if(!ascendingAmplitudeOrder && principalIndex.Count > 1) 
            {
                principalIndex = principalIndex.Count switch
                {
                    2 => [0 , 1],
                    _ => [0, 1, 2]
                };
            }

            // The helper fills from the end, so [1, 0, 2] over [-50, 20, 80] yields [80, -50, 20],
            // largest amplitude first.
            var principalStressesAscending = OrderPrincipalStressesInDescendingAmplitude(principalIndex, principalStressComputer.PrincipalStresses);
            List<double> principalStressesDescending = new List<double>();
            // Layout is the aligned components in their given order, then the reordered principal
            // stresses.
            principalStressesDescending.AddRange(alignedStresses.ListA.ToList());
            principalStressesDescending.AddRange(principalStressesAscending);

            // Takes the last ranked index (2 in the example); Last needs at least one principal
            // stress.
            var direction = principalStressComputer.DirectionVectors[principalIndex.Last()];
            Direction = new double[direction.Length];

            // Copies the first two entries, and the third only when present, into an array of the
            // source length.
            Direction[0] = direction[0];
            Direction[1] = direction[1];

            if(direction.Length > 2)
                Direction[2] = direction[2];

            // take as is
            StressComponents = new PairList<double>(principalStressesDescending.ToArray());
            ComputeStressPointIndex(principalStressesAscending);
        }


        public int ResultPointId { get; }

        public double TimeStep { get; }

        public double[] Direction { get; }

        public PairList<double> StressComponents { get; }

        public List<FiniteElementResultDescription> StressComponentTypes { get; }

        public SortedDictionary<int, int> StressComponentIndex { get; }


        /// <summary>
        /// Groups positions under their absolute value in a SortedDictionary, giving ascending
        /// amplitude order. Equal amplitudes keep their input order, e.g. [10, -10, 3] gives [2, 0,
        /// 1]. Empty input gives an empty list.
        /// </summary>
        public static List<int> ComputePrincipalStressOrder(List<double> principalStresses)
        {
            // required to compute order of sorted vallues by amplitude
            if (principalStresses.Count <= 0)
                return new List<int>();

            if (principalStresses.Count == 1)
                return new List<int>() { 0 };

            // sort by amplitude order
            SortedDictionary<double, List<int>> sortByAmplitude = new SortedDictionary<double, List<int>>();

            int count = 0;
            foreach (var principalStress in principalStresses)
            {
                double principalStressAmplitude = Math.Abs(principalStress);

                List<int> index;
                if (!sortByAmplitude.TryGetValue(principalStressAmplitude, out index))
                {
                    index = new List<int>();
                    sortByAmplitude.Add(principalStressAmplitude, index);
                }

                index.Add(count++);
            }

            List<int> indexOrder = new List<int>();

            foreach (var value in sortByAmplitude)
            {
                indexOrder.AddRange(value.Value);
            }

            return indexOrder;
        }

        /// <summary>
        /// Each index in the ranking is written one slot nearer the front than the one before it,
        /// which reverses the ranking.
        /// </summary>
        private static double[] OrderPrincipalStressesInDescendingAmplitude(
            List<int> doubleIndex,
            List<double> principalStresses)
        {
            int principalStressesCount = doubleIndex.Count;
            double[] stressesByAmplitude = new double[principalStressesCount];

            // add computed principal stresses
            foreach (int count in doubleIndex)
            {
                stressesByAmplitude[--principalStressesCount] = principalStresses[count];
            }

            return stressesByAmplitude;
        }

        // compute components
        private void ComputeStressPointIndex()
        {
            int count = 0;
            foreach (var t in StressComponentTypes)
            {
                StressComponentIndex[t.ComponentNumber] = count++;
            }
        }

        // compute components
        private void ComputeStressPointIndex(double[] principalStressReordered)
        {
            int count = 0;
            foreach (var t in StressComponentTypes)
            {
                StressComponentIndex[t.ComponentNumber] = count++;
            }

            if (principalStressReordered.Length != 0)
            {
                StressComponentIndex[(int)RdstressCompRef.PSig1] = count++;
                StressComponentTypes.Add(new FiniteElementResultDescription(RdstressCompRef.PSig1));
            }

            if (principalStressReordered.Length > 1)
            {
                StressComponentIndex[(int)RdstressCompRef.PSig2] = count++;
                StressComponentTypes.Add(new FiniteElementResultDescription(RdstressCompRef.PSig2));
            }

            if (principalStressReordered.Length > 2)
            {
                StressComponentIndex[(int)RdstressCompRef.PSig3] = count;
                StressComponentTypes.Add(new FiniteElementResultDescription(RdstressCompRef.PSig3));
            }
        }
    }
}
