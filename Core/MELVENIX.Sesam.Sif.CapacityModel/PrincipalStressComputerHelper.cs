/*
 * Checks that a list of finite element stress result components has one of three accepted layouts
 * and maps it to a stress state value. The list length (3, 5 or 6) selects the layout. Each
 * entry's ComponentNumber must then match a fixed sequence in exact order; there is no sorting or
 * lookup by number. Any other length, and any unexpected or out-of-order number, throws
 * ApplicationException, so a caller gets a state only for a layout that is fully known. The method
 * keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class PrincipalStressComputerHelper
    {
        /// <summary>
        /// Entries are checked only by position, so a three-entry list {1, 4, 2} throws even though
        /// it holds the same components as {1, 2, 4}. A null list throws a NullReferenceException
        /// at the Count access.
        /// </summary>
        public static CoreDefinitions.StressState VerifyTheComponents(List<FiniteElementResultDescription> stressArrayComponents)
        {
            CoreDefinitions.StressState stressState;

            // Three entries must be numbers 1, 2 and 4 in that order; number 3 is not part of this
            // layout.
            if (stressArrayComponents.Count == 3)    // 2D
            {
                if (stressArrayComponents[0].ComponentNumber != 1 || // "RXX"
                    stressArrayComponents[1].ComponentNumber != 2 || // "RYY"
                    stressArrayComponents[2].ComponentNumber != 4)   // "RXY"
                {
                    // The message names every received component, turning each number into a name
                    // through RdstressCompRefComponentOnIndex, so the whole received layout shows
                    // in the error and not just the first mismatch.
                    throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: {" + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[0].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[1].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[2].ComponentNumber).ToString() + "}");
                }
                stressState = CoreDefinitions.StressState.ENUM_YSTSTST_3D2D;
            }
            else if (stressArrayComponents.Count == 5)    // 3D
            {
                // Five entries must be 1, 2, 4, 5 and 6, which is the six-entry layout without
                // number 3.
                if (stressArrayComponents[0].ComponentNumber != 1 || // "RXX"
                    stressArrayComponents[1].ComponentNumber != 2 || // "RYY"
                    stressArrayComponents[2].ComponentNumber != 4 || // "RXY"
                    stressArrayComponents[3].ComponentNumber != 5 || // "RYZ"
                    stressArrayComponents[4].ComponentNumber != 6)   // "RZX"
                {
                    throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: {" + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[0].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[1].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[2].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[3].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[4].ComponentNumber).ToString() + "}");
                }
                stressState = CoreDefinitions.StressState.ENUM_YSTSTST_3D5C;
            }
            else if (stressArrayComponents.Count == 6)    // 3D, true complete stress state
            {
                // Six entries must be exactly 1 through 6 in ascending order.
                if (stressArrayComponents[0].ComponentNumber != 1 || // "RXX"
                    stressArrayComponents[1].ComponentNumber != 2 || // "RYY"
                    stressArrayComponents[2].ComponentNumber != 3 || // "RZZ"
                    stressArrayComponents[3].ComponentNumber != 4 || // "RXY"
                    stressArrayComponents[4].ComponentNumber != 5 || // "RYZ"
                    stressArrayComponents[5].ComponentNumber != 6)   // "RZX"
                {
                    throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: {" + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[0].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[1].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[2].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[3].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[4].ComponentNumber).ToString() +
                                                                                                                              ", " + CoreDefinitions.RdstressCompRefComponentOnIndex(stressArrayComponents[5].ComponentNumber).ToString() + "}");
                }
                stressState = CoreDefinitions.StressState.ENUM_YSTSTST_3D6;
            }
            else
            {
                // Counts such as 0, 1, 2 or 4 end here. The count is formatted with the invariant
                // culture so the message text does not depend on the machine's locale.
                throw new ApplicationException("PrincipalStressComputer.ComputePrincipalStresses - Unknown number of components: " + stressArrayComponents.Count.ToString(CultureInfo.InvariantCulture));
            }

            // Every path that reaches this line has assigned stressState, because each mismatch
            // leaves by throwing.
            return stressState;
        }

    }
}
