using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Beam-2D Element Loads field.
    /// 
    /// Load case dependent values for distributed loads on a 2-node Beam element, to be given
    /// in local coordinates. This type of load is supported by all types of Beams, and also by 
    /// DIRENSIS and SPRING/DAMPER, to cover possible user-provided transformation matrix for 
    /// DIRENSIS / SPRING/DAMPER. One line is used for each model loading condition.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Llc = {Llc}   Lotyp = {Lotyp}   Complx = {Complx}   Layer = {Layer}   Elno = {Elno}   Ndof = {Ndof}   Intno = {Intno}   Line = {Line}   Side = {Side}")]
    public class Bello2 : Beuslo
    {
        /// <summary>
        /// Load intensity line indicator. Options: 
        /// 1 = Entire length of element. 
        /// 2 = Line load is applicable to side 1 of the element. 
        /// 3 = Line load is applicable to side 2 of the element. 
        /// Side 1/2 is defined in the same way as for internal stresses in the element (i.e. for beam elements side 1/2 is the side of the local z-axis/local y-axis).
        /// </summary>
        public int Line
        {
            get;
            private set;
        }

        /// <summary>
        /// Converts this instance to the LF data array representation.
        /// </summary>
        /// <returns></returns>
        public override double[] GetLfData()
        {
            // There are 10 header slots, then one block for the real part and, when Complx is 1, a
            // second block for the imaginary part. Ndof 6 with Complx 1 gives 22. The loops run to
            // Ndof, so Rload must hold exactly Ndof values.
            var array = new double[10 + (Rload.Length * (Complx + 1))];
            // The field count in slot 0 includes the slot itself.
            array[0] = array.Length;
            array[1] = Llc;
            array[2] = Lotyp;
            array[3] = Complx;
            array[4] = Layer;
            array[5] = Elno;
            array[6] = Ndof;
            array[7] = Intno;
            array[8] = Line;
            array[9] = Side;

            for (var i = 0; i < Ndof; i++)
            {
                array[10 + i] = Rload[i];
            }

            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    array[10 + Ndof + i] = Iload[i];
                }
            }

            return array;
        }

        /// <summary>
        /// Converts this instance to the Sif data array representation.
        /// </summary>
        /// <returns></returns>
        public override double[] GetSifDataArray()
        {
            // The Sif layout drops the leading count, so it is always one slot shorter than LF: 21
            // for Ndof 6 with Complx 1.
            var array = new double[9 + (Rload.Length * (Complx + 1))];
            array[0] = Llc;
            array[1] = Lotyp;
            array[2] = Complx;
            array[3] = Layer;
            array[4] = Elno;
            array[5] = Ndof;
            array[6] = Intno;
            array[7] = Line;
            array[8] = Side;

            for (var i = 0; i < Ndof; i++)
            {
                array[9 + i] = Rload[i];
            }

            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    array[9 + Ndof + i] = Iload[i];
                }
            }

            return array;
        }

        /// <summary>
        /// Initializes this instance using the provided LF data array.
        /// </summary>
        /// <param name="dataArray"></param>
        public override void Initialize(double[] dataArray)
        {
            // Slot 0, the LF field count, is not read; Nfield is recomputed from Ndof and Complx.
            Llc = (Int32)dataArray[1];
            Lotyp = (Int32)dataArray[2];
            Complx = (Int32)dataArray[3];
            Layer = (Int32)dataArray[4];
            Elno = (Int32)dataArray[5];
            Ndof = (Int32)dataArray[6];
            Intno = (Int32)dataArray[7];
            Line = (Int32)dataArray[8];
            Side = (Int32)dataArray[9];
            // Nfield describes the LF length even after InitializeSif, matching GetLfData's array
            // length.
            Nfield = 10 + (Ndof * (Complx + 1));
            Rload = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                Rload[i] = dataArray[10 + i];
            }

            // Iload is allocated only when Complx is 1. Otherwise it keeps whatever it held
            // before.
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                {
                    Iload[i] = dataArray[10 + Ndof + i];
                }
            }
        }

        /// <summary>
        /// Initializes this instance using the provided Sif data array.
        /// </summary>
        /// <param name="dataArray"></param>
        public override void InitializeSif(double[] dataArray)
        {
            Llc = (Int32)dataArray[0];
            Lotyp = (Int32)dataArray[1];
            Complx = (Int32)dataArray[2];
            Layer = (Int32)dataArray[3];
            Elno = (Int32)dataArray[4];
            Ndof = (Int32)dataArray[5];
            Intno = (Int32)dataArray[6];
            Line = (Int32)dataArray[7];
            Side = (Int32)dataArray[8];
            Nfield = 10 + (Ndof * (Complx + 1));
            Rload = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                Rload[i] = dataArray[9 + i];
            }

            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                {
                    Iload[i] = dataArray[9 + Ndof + i];
                }
            }
        }
    }
}
