/*
 * Holds one gravity load card: a load case number, a node reference, an option code and the three
 * acceleration components Gx, Gy and Gz. Initialize and InitializeSif read two array layouts that
 * differ only by a leading field count, and GetLfData and GetSifDataArray write those layouts back
 * with one slot set to zero. Accumulate takes a sequence of LF-layout arrays: the first one
 * initializes the card and each later one adds its acceleration components. GetBeamInertiaLoad
 * passes the acceleration to Beload1 to build an inertia load for a beam element.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    ///     BGRAV - calculates gravitation forces in a beam model.
    /// </summary>
    [Serializable]
    [DebuggerDisplay(
        "Llc = {" + nameof(Llc) + "}" +
        "   ModelNode = {" + nameof(ModelNode) + "}" +
        "   Opt = {" + nameof(Opt) + "}" +
        "   Gx = {" + nameof(Gx) + "}" +
        "   Gy = {" + nameof(Gy) + "}" +
        "   Gz = {" + nameof(Gz) + "}")]
    public class Bgrav : LoadCard
    {
        /// <summary>
        /// True until the first Accumulate call. That call initializes every field from the array,
        /// and later calls only add the G components.
        /// </summary>
        private bool _firstInAccumulationSequency;

        public Bgrav()
            : base("BGRAV   ")
        {
            _firstInAccumulationSequency = true;
        }

        /// <summary>
        ///     DOF 'at infinity' for rigid body modes.
        /// </summary>
        public int ModelNode { get; private set; }

        public double Gx { get; protected set; }

        public double Gy { get; protected set; }

        public double Gz { get; protected set; }
        public int Opt { get; protected set; }

        #region Overridden methods

        public override double[] GetLfData()
        {
            var item = new double[Nfield];
            // The LF layout is the SIF layout shifted up by one, with the field count in front.
            // Index 3 is written as zero and is skipped by Initialize.
            item[0] = Nfield;
            item[1] = Llc;
            item[2] = ModelNode;
            item[3] = 0;
            item[4] = Opt;
            item[5] = Gx;
            item[6] = Gy;
            item[7] = Gz;
            return item;
        }

        public override double[] GetSifDataArray()
        {
            // The SIF layout has no count slot, so it has one element fewer: seven when Nfield is
            // 8.
            var item = new double[Nfield - 1];
            item[0] = Llc;
            item[1] = ModelNode;
            item[2] = 0;
            item[3] = Opt;
            item[4] = Gx;
            item[5] = Gy;
            item[6] = Gz;
            return item;
        }

        public void Accumulate(double[] dataArray)
        {
            // Example: accumulating arrays with Gz -9.81 and then Gz -1.0 leaves Gz at -10.81.
            // Llc, ModelNode and Opt keep the values from the first array.
            if (_firstInAccumulationSequency)
            {
                // First card struct: Initialize
                Initialize(dataArray);
                _firstInAccumulationSequency = false;
            }
            else
            {
                // Accumulate all fields:
                Gx += dataArray[5];
                Gy += dataArray[6];
                Gz += dataArray[7];
            }
        }

        public override void Initialize(double[] dataArray)
        {
            Nfield  = (int)dataArray[0];
            Llc     = (int)dataArray[1];
            ModelNode = (int)dataArray[2];
            // Index 3 is not read; it is the slot that GetLfData writes as zero.
            Opt     = (int)dataArray[4];
            Gx      = dataArray[5];
            Gy      = dataArray[6];
            Gz      = dataArray[7];
        }

        public override void InitializeSif(double[] dataArray)
        {
            // The SIF layout carries no count, so the count is fixed at 8 to match the length that
            // GetLfData writes.
            Nfield    = 8;
            Llc       = (int)dataArray[0];
            ModelNode = (int)dataArray[1];
            Opt       = (int)dataArray[3];
            Gx        = dataArray[4];
            Gy        = dataArray[5];
            Gz        = dataArray[6];
        }
        #endregion


        public double[] GetAccelerationVector()
        {
            return (new[] { Gx, Gy, Gz });
        }

        /// <summary>
        /// Only the first three elements are used, so vec must hold at least three values.
        /// </summary>
        public void SetAccelerationVector(double[] vec)
        {
            Gx = vec[0];
            Gy = vec[1];
            Gz = vec[2];
        }

        public Beload1 GetBeamInertiaLoad(int elementNumber, double crossSectionArea, double density)
        {
            // The same three components fill both acceleration triples, so both ends of the
            // element get the same acceleration.
            return Beload1.GetBeamInertiaLoadReal(Llc, elementNumber, crossSectionArea, density, Gx, Gy, Gz, Gx, Gy, Gz);
        }
    }
}
