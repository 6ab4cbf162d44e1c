/*
 * Reshapes the per-point result arrays of plane and shell elements to suit a fatigue element
 * check. A caller builds the adaptor from result and component lists, then calls
 * DoEngineeringAdaption. When asked to create element checks for Plane, Shell4, Shell6 or Shell8
 * elements, that call goes through ElementChecksAll to one of three transformations, chosen by the
 * check kind. Each transformation builds new arrays and lists and assigns them to Results, and for
 * plane stress also to Components, so the lists it read are not edited. ListA is read for every
 * point; ListB is read only where IsListBSet is true.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public class EngineeringAdaptor : IEngineeringAdaptor, IFiniteElementResultBase
    {
        /// <summary>
        /// Holds one PairList per result point. The transformations replace this list with a new
        /// one, so adapted values must be read from this property after DoEngineeringAdaption.
        /// </summary>
        public List<PairList<double>> Results { get; set; }
        public List<FiniteElementResultDescription> Components { get; private set; }
        public IElementResultPointDefinition? Rdpoints { get; }
        private readonly SesamFiniteElementType _elementType;

        /// <summary>
        /// This constructor is given no result point definition, so Rdpoints stays null.
        /// </summary>
        public EngineeringAdaptor(SesamFiniteElementType elementType, List<PairList<double>> results, List<FiniteElementResultDescription> components)
        {
            _elementType = elementType;
            Results = results;
            Components = components;
            Rdpoints = null;
        }
        /// <summary>
        /// Takes the Results, Components and Rdpoints references from the source object. The
        /// transformations assign new lists rather than changing the ones they read, so the
        /// source's lists keep their values.
        /// </summary>
        public EngineeringAdaptor(SesamFiniteElementType elementType, IFiniteElementResultBase finiteElementResult)
        {
            _elementType = elementType;
            Results = finiteElementResult.Results;
            Components = finiteElementResult.Components;
            Rdpoints = finiteElementResult.Rdpoints;
        }

        /// <summary>
        /// NoAdaption, the default, leaves Results and Components unchanged. CreateElementChecks
        /// acts only on the four listed element types and leaves any other type unchanged without
        /// error. Any other adaption value throws NotImplementedException.
        /// </summary>
        public void DoEngineeringAdaption(SesamFatigueElementCheck fatigueElementCheck, SesamFatigueCheckPointSide fatigueCheckPointSide, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.NoAdaption)
        {
            switch (engineeringAdaptions)
            {
                case EngineeringAdaptions.NoAdaption:
                    break;
                case EngineeringAdaptions.CreateElementChecks:
                    switch (_elementType)
                    {
                        case SesamFiniteElementType.Plane:
                            ElementChecksAll(fatigueElementCheck, fatigueCheckPointSide);
                            break;
                        case SesamFiniteElementType.Shell4:
                            ElementChecksAll(fatigueElementCheck, fatigueCheckPointSide);
                            break;
                        case SesamFiniteElementType.Shell6:
                            ElementChecksAll(fatigueElementCheck, fatigueCheckPointSide);
                            break;
                        case SesamFiniteElementType.Shell8:
                            ElementChecksAll(fatigueElementCheck, fatigueCheckPointSide);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    throw new NotImplementedException("EngineeringAdaptor.DoEngineeringAdaption -- Unknown EngineeringAdaption = " + engineeringAdaptions.ToString());
            }
        }
        private void ElementChecksAll(SesamFatigueElementCheck fatigueElementCheck, SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            // The check kind selects the transformation. The plane-stress group cuts each point
            // down to its first three values. The two shear checks scale values 3 and 4 of each
            // point. None and MaxShear average values 3 and 4 between paired points of the two
            // halves. Each transformation also limits which check point side it accepts.
            switch (fatigueElementCheck)
            {
                case SesamFatigueElementCheck.To2DPlaneStress:
                case SesamFatigueElementCheck.NormalY:
                case SesamFatigueElementCheck.NormalXz:
                case SesamFatigueElementCheck.Biaxial:
                case SesamFatigueElementCheck.MaxVonMises:
                    CreatePlaneStressState(fatigueCheckPointSide);
                    break;
                case SesamFatigueElementCheck.ShearYz:
                case SesamFatigueElementCheck.ShearXy:
                    CreateParabolicTransversalShearDistributionAtMiddlePlane(fatigueCheckPointSide);
                    break;
                case SesamFatigueElementCheck.None:
                case SesamFatigueElementCheck.MaxShear:
                    CreateParabolicTransversalShearDistributionAtStressPoints(fatigueCheckPointSide);
                    break;
                default:
                    throw new NotImplementedException("EngineeringAdaptor.ElementChecksAll -- Unknown ElementCheck = " + fatigueElementCheck.ToString());
            }
        }
        /// <summary>
        /// Only the Lower and Middle sides are accepted; any other side throws
        /// NotImplementedException.
        /// </summary>
        private void CreatePlaneStressState(SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            if (fatigueCheckPointSide == SesamFatigueCheckPointSide.Lower || fatigueCheckPointSide == SesamFatigueCheckPointSide.Middle)
            {
                // Keeps the first three component descriptions, so Components must hold at least
                // three entries; otherwise the list indexer throws ArgumentOutOfRangeException.
                List<FiniteElementResultDescription> components = new List<FiniteElementResultDescription> { Components[0], Components[1], Components[2] };
                Components = components;
                List<PairList<double>> results = new List<PairList<double>>();
                foreach (PairList<double> pairList in Results)
                {
                    // A point with five values, for example, keeps values 0 to 2 and loses values
                    // 3 and 4. ListB is cut the same way only when it is set, so each new point
                    // has ListB set exactly when the old one did.
                    if (pairList.IsListBSet)
                    {
                        PairList<double> listPair = new PairList<double>(new double[] { pairList.ListA[0], pairList.ListA[1], pairList.ListA[2] }, new double[] { pairList.ListB[0], pairList.ListB[1], pairList.ListB[2] });
                        results.Add(listPair);
                    }
                    else
                    {
                        PairList<double> listPair = new PairList<double>(new double[] { pairList.ListA[0], pairList.ListA[1], pairList.ListA[2] });
                        results.Add(listPair);
                    }
                }
                Results = results;
            }
            else
                throw new NotImplementedException("EngineeringAdaptor.CreatePlaneStressState -- Unknown CheckPointSide = " + fatigueCheckPointSide.ToString());
        }
        private void CreateParabolicTransversalShearDistributionAtMiddlePlane(SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            // Accepts only the Middle side; values 0 to 2 are copied unchanged.
            if (fatigueCheckPointSide == SesamFatigueCheckPointSide.Middle)
            {
                List<PairList<double>> results = new List<PairList<double>>();
                foreach (PairList<double> pairList in Results)
                {
                    if (pairList.IsListBSet)
                    {
                        // Values 3 and 4 are multiplied by 1.5, so 2.0 becomes 3.0. Each point
                        // needs at least five values, and anything past index 4 is dropped.
                        PairList<double> listPair = new PairList<double>(new double[] { pairList.ListA[0], pairList.ListA[1], pairList.ListA[2], pairList.ListA[3] * 1.5, pairList.ListA[4] * 1.5 }, new double[] { pairList.ListB[0], pairList.ListB[1], pairList.ListB[2], pairList.ListB[3] * 1.5, pairList.ListB[4] * 1.5 });
                        results.Add(listPair);
                    }
                    else
                    {
                        PairList<double> listPair = new PairList<double>(new double[] { pairList.ListA[0], pairList.ListA[1], pairList.ListA[2], pairList.ListA[3] * 1.5, pairList.ListA[4] * 1.5 });
                        results.Add(listPair);
                    }
                }
                Results = results;
            }
            else
                throw new NotImplementedException("EngineeringAdaptor.CreateParabolicTransversalShearDistributionAtMiddlePlane -- Unknown CheckPointSide = " + fatigueCheckPointSide.ToString());
        }
        /// <summary>
        /// doWork defaults to true. When it is false on the Lower side, nothing changes; any other
        /// side still throws.
        /// </summary>
        private void CreateParabolicTransversalShearDistributionAtStressPoints(SesamFatigueCheckPointSide fatigueCheckPointSide, bool doWork = true)
        {
            if (fatigueCheckPointSide == SesamFatigueCheckPointSide.Lower)
            {
                if (doWork)
                {
                    // Results is read as two equal halves, with point i paired with point i + N/2.
                    // An odd count cannot be split and throws ApplicationException. An empty list
                    // passes the check and leaves Results empty.
                    int numberOfResultPoints = Results.Count;
                    if (numberOfResultPoints % 2 == 0)
                    {
                        int numberOfResultPoints_2 = numberOfResultPoints / 2;
                        List<PairList<double>> lower = new List<PairList<double>>();
                        List<PairList<double>> upper = new List<PairList<double>>();
                        for (int i = 0; i < numberOfResultPoints_2; i++)
                        {
                            // Values 3 and 4 of each pair are replaced in both points by their
                            // mean. With N = 8, point 1 pairs with point 5, and index-3 values of
                            // 2.0 and 4.0 both become 3.0. Values 0 to 2 stay with their own
                            // point, and anything past index 4 is dropped.
                            double parabolic_A = (Results[i].ListA[3] + Results[i + numberOfResultPoints_2].ListA[3]) * 0.5;
                            double parabolic_B = (Results[i].ListA[4] + Results[i + numberOfResultPoints_2].ListA[4]) * 0.5;
                            #region parabolic distribution at nodes_
                            // Both points of a pair must agree on whether ListB is set. If they
                            // do, ListB is averaged in the same way; a pair in which only one
                            // point has ListB set throws ApplicationException.
                            if (Results[i].IsListBSet && Results[i + numberOfResultPoints_2].IsListBSet)
                            {
                                double parabolic_A1 = (Results[i].ListB[3] + Results[i + numberOfResultPoints_2].ListB[3]) * 0.5;
                                double parabolic_B1 = (Results[i].ListB[4] + Results[i + numberOfResultPoints_2].ListB[4]) * 0.5;
                                PairList<double> lowerResult = new PairList<double>(new double[] { Results[i].ListA[0], Results[i].ListA[1], Results[i].ListA[2], parabolic_A, parabolic_B }, new double[] { Results[i].ListB[0], Results[i].ListB[1], Results[i].ListB[2], parabolic_A1, parabolic_B1 });
                                PairList<double> upperResult = new PairList<double>(new double[] { Results[i + numberOfResultPoints_2].ListA[0], Results[i + numberOfResultPoints_2].ListA[1], Results[i + numberOfResultPoints_2].ListA[2], parabolic_A, parabolic_B }, new double[] { Results[i + numberOfResultPoints_2].ListB[0], Results[i + numberOfResultPoints_2].ListB[1], Results[i + numberOfResultPoints_2].ListB[2], parabolic_A1, parabolic_B1 });
                                lower.Add(lowerResult);
                                upper.Add(upperResult);
                            }
                            else if (!Results[i].IsListBSet && !Results[i + numberOfResultPoints_2].IsListBSet)
                            {
                                PairList<double> lowerResult = new PairList<double>(new double[] { Results[i].ListA[0], Results[i].ListA[1], Results[i].ListA[2], parabolic_A, parabolic_B });
                                PairList<double> upperResult = new PairList<double>(new double[] { Results[i + numberOfResultPoints_2].ListA[0], Results[i + numberOfResultPoints_2].ListA[1], Results[i + numberOfResultPoints_2].ListA[2], parabolic_A, parabolic_B });
                                lower.Add(lowerResult);
                                upper.Add(upperResult);
                            }
                            else
                            {
                                throw new ApplicationException("EngineeringAdaptor.CreateParabolicTransversalShearDistributionAtStressPoints -- Inconsistent list setting.");
                            }
                            #endregion
                        }
                        // Appending the second half after the first keeps the layout read at the
                        // start, with point i paired with point i + N/2.
                        lower.AddRange(upper);
                        Results = lower;
                    }
                    else
                        throw new ApplicationException("EngineeringAdaptor.CreateParabolicTransversalShearDistributionAtStressPoints -- Number of result points are not even, N = " + numberOfResultPoints.ToString(CultureInfo.InvariantCulture));
                }
            }
            else
                throw new NotImplementedException("EngineeringAdaptor.CreateParabolicTransversalShearDistributionAtStressPoints -- Unknown CheckPointSide = " + fatigueCheckPointSide.ToString());
        }
    }
}
