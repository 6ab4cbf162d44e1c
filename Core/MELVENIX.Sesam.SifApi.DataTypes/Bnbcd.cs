/*
 * Holds a boundary condition card for one node: the node number, the degree-of-freedom count and
 * one boundary condition code per degree of freedom. Both readers fill the codes through
 * InitializeFixed, which also derives three summary flags from them. The writers emit the codes as
 * integers, in the LF layout with a leading length or in the SIF layout without one. The copy
 * constructor copies the codes into a new array, so the two cards do not share it.
 */
using System;
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay(
          "Nodeno = {" + nameof(Nodeno) + "}" +
        "   Ndof = {" + nameof(Ndof) + "}"
        )]
    public class Bnbcd : Card
    {
        public Bnbcd()
            : base("BNBCD   ")
        {
        }

        /// <summary>
        /// isSifData picks the layout: the SIF layout starts with the node number, and the LF
        /// layout has a count in front of it.
        /// </summary>
        public Bnbcd(double[] data, bool isSifData = true)
            : base("BNBCD   ")
        {
            if (isSifData)
            {
                InitializeSif(data);
            }
            else
            {
                Initialize(data);
            }
        }

        /// <summary>
        /// This copies Nodeno, the codes into a new array, and the IsRetained, IsFixed and
        /// HasBoundaryConditions flags read from them.
        /// </summary>
        public Bnbcd(Bnbcd bnbcd) : base("BNBCD   ")
        {
            Nodeno = bnbcd.Nodeno;
            Ndof = bnbcd.Ndof;
            // The source's Fix array must hold at least Ndof codes.
            Fix = new BoundaryConditionCodes[Ndof];
            for (int i = 0; i < Ndof; i++)
            {
                Fix[i] = bnbcd.Fix[i];
            }
            IsRetained = bnbcd.IsRetained;
            IsFixed = bnbcd.IsFixed;
            HasBoundaryConditions = bnbcd.HasBoundaryConditions;
        }

        public BoundaryConditionCodes[] Fix { get; private set; }

        public int   Ndof     { get; private set; }
        public int Nodeno { get; set; }

        public bool IsRetained { get; private set; }
        
        public bool IsFixed { get; private set; }
        
        public bool HasBoundaryConditions { get; private set; }

        #region Overrides

        /// <summary>
        /// Initialize instance from SIFIOAPI data.
        /// </summary>
        /// <param name="dataArray">Data array</param>
        public sealed override void Initialize(double[] dataArray)
        {
            // Index 0, the count, is not read, and the codes start at index 3.
            Nodeno = (int)dataArray[1];
            Ndof = (int)dataArray[2];
            Fix = new BoundaryConditionCodes[Ndof];
            InitializeFixed(3, dataArray);
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            Nodeno = (int)dataArray[0];
            Ndof = (int)dataArray[1];
            Fix = new BoundaryConditionCodes[Ndof];
            InitializeFixed(2, dataArray);
        }

        /// <summary>
        /// IsRetained ends true only if every code is Retained, which includes the case where Ndof
        /// is 0. IsFixed becomes true if any code is Fixed, and HasBoundaryConditions becomes true
        /// if any code differs from None. Example: the codes Fixed, None, None give IsRetained
        /// false, IsFixed true and HasBoundaryConditions true.
        /// </summary>
        private void InitializeFixed(int firstIndex, double[] dataArray)
        {
            HasBoundaryConditions = false;
            IsRetained = true;
            IsFixed = false;
            // These flags only stop each test from running again once its outcome is settled.
            // Removing them would not change the resulting values.
            bool retFlag = true;
            bool fixFlag = true;
            bool hasBcFlag = true;
            for (int i = 0; i < Ndof; i++)
            {
                // Each value is truncated to int and cast to the enum with no range check, so a
                // number that is not a defined code is kept as it is.
                Fix[i] = (BoundaryConditionCodes)(int)dataArray[firstIndex + i];
                if (retFlag && Fix[i] != BoundaryConditionCodes.Retained)
                {
                    IsRetained = false;
                    retFlag = false;
                }
                if (fixFlag && Fix[i] == BoundaryConditionCodes.Fixed)
                {
                    IsFixed = true;
                    fixFlag = false;
                }
                if (hasBcFlag && Fix[i] != BoundaryConditionCodes.None)
                {
                    HasBoundaryConditions = true;
                    hasBcFlag = false;
                }
            }
        }

        /// <summary>
        /// Returns LHS array for the instance
        /// </summary>
        /// <returns>LHS array</returns>
        public override double[] GetLfData()
        {
            // Three header slots plus one slot per code. The loop writes Ndof codes, and Ndof
            // equals Fix.Length after any of the initializers or the copy constructor.
            int l = 3 + Fix.Length;
            double[] item = new double[l];
            item[0] = l;
            item[1] = Nodeno;
            item[2] = Ndof;
            for (int i = 0; i < Ndof; i++)
            {
                item[3 + i] = (int)Fix[i];
            }
            return item;
        }

        /// <summary>
        /// Returns a RHS array for the instance
        /// </summary>
        /// <returns>RHS array</returns>
        public override double[] GetSifDataArray()
        {
            var item = new double[2 + Fix.Length];
            item[0] = Nodeno;
            item[1] = Ndof;
            for (int i = 0; i < Ndof; i++)
            {
                item[2 + i] = (int)Fix[i];
            }
            return item;
        }
        #endregion
    }
}
