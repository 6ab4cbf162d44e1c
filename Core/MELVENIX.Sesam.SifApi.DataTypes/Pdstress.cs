/*
 * Represents a PDSTRESS card that reads and writes a stress component table laid out as Nfield,
 * CmpDefNum, StressStateType, NumStrCmp, then one component code per entry. Both initializers and
 * the array constructor share InitializePdstress, so NASTRAN and SIF input use the same layout,
 * with the field count at index 0. FinishDataType rebuilds that array from the properties, and
 * FinishProperties re-parses whatever GetLfData returns.
 */
using System;
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;


namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// PDSTRESS card with data from component definition table containing direct stresses.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   CmpDefNum = {CmpDefNum}   StressStateType = {StressStateType}   NumStrCmp = {NumStrCmp}   S_1 = {Icomp[0]}   S_2 = {Icomp[1]}   S_3 = {Icomp[2]}")]
    public class Pdstress : Rdstress
    {
        /// <summary>Constructor</summary>
        public Pdstress(double[] dataArray)
            : base("PDSTRESS")
        {
            InitializePdstress(dataArray);
        }

        /// <summary>Constructor</summary>
        public Pdstress()
            : base("PDSTRESS")
        {
        }

        #region PROPERTIES


        public int StressStateType { get; set; }

        #endregion

        #region ABSTRACT


        public override void Initialize(double[] dataArray)
        {
            InitializePdstress(dataArray);
        }

        /// <summary>
        /// Initializes Pdstress according to the SIF format.
        /// </summary>
        public override void InitializeSif(double[] dataArray)
        {
            InitializePdstress(dataArray);
        }


        public override void FinishProperties()
        {
            InitializePdstress(GetLfData());
        }

        public override void FinishDataType()
        {
            // The field count is 4 header fields plus one per component. For example, 3 components
            // give Nfield 7, with the codes at indexes 4 to 6.
            Nfield = GetNfield();
            double[] data = new double[Nfield];

            data[0] = Nfield;
            data[1] = CmpDefNum;
            data[2] = StressStateType;
            data[3] = NumStrCmp;

            for (int i = 0; i < NumStrCmp; i++)
            {
                // Each code is cast to int before it is stored as a double, so only whole enum
                // values are written.
                data[4 + i] = (int)Icomp[i];
            }

            SetLfData(data);
        }

        private void InitializePdstress(double[] dataArray)
        {
            // Nfield is taken from the array as given and is not checked against NumStrCmp. The
            // array must hold at least 4 + NumStrCmp entries.
            Nfield = (int)dataArray[0];
            CmpDefNum = (int)dataArray[1];
            StressStateType = (int)dataArray[2];
            NumStrCmp = (int)dataArray[3];
            // When NumStrCmp is 0, Icomp becomes an empty array and the loop is skipped.
            Icomp = new RdstressCompRef[NumStrCmp];

            for (int i = 0; i < NumStrCmp; i++)
            {
                Icomp[i] = (RdstressCompRef)(int)dataArray[4 + i];
            }
        }

        private int GetNfield()
        {
            return 4 + NumStrCmp;
        }
        #endregion
    }
}
