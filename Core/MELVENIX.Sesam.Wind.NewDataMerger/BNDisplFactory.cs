/*
 * Chooses between two BNDispl setups: a displacement gets condition type 1 and an acceleration
 * gets type 3, both with phase-shift value 0 and 6 degrees of freedom.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Wind.Helpers;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public static class BNDisplFactory
    {
        public static BNDispl GetInstance(int sesamLocalLoadCaseNumber, bool isDisplacement, int sesamNodeNumber, TimeRecord record)
        {
            BNDispl result = isDisplacement ?
                GetDisplacement(sesamLocalLoadCaseNumber, sesamNodeNumber, record) :
                GetAcceleration(sesamLocalLoadCaseNumber, sesamNodeNumber, record);
            return result;
        }

        /// <summary>
        /// Load case, node and record pass through unchanged; only the condition type differs
        /// between the two builders.
        /// </summary>
        private static BNDispl GetAcceleration(int sesamLocalLoadCaseNumber, int sesamNodeNumber, TimeRecord record)
        {
            return new BNDispl(sesamLocalLoadCaseNumber, 3, 0, sesamNodeNumber, 6, record);
        }

        private static BNDispl GetDisplacement(int sesamLocalLoadCaseNumber, int sesamNodeNumber, TimeRecord record)
        {
            return new BNDispl(sesamLocalLoadCaseNumber, 1, 0, sesamNodeNumber, 6, record);
        }
    }
}
