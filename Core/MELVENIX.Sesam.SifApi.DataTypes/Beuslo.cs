/*
 * Reads and writes a BEUSLO card: eight header integers (Llc, Lotyp, Complx, Layer, Elno, Ndof,
 * Intno, Side), then Ndof values in Rload and, when Complx is 1, Ndof values in Iload. The LF form
 * (Initialize, GetLfData) keeps the record length at index 0 and the header in slots 1 to 8. The
 * SIF form (InitializeSif, GetSifDataArray) drops the length, so every field sits one slot lower.
 * Only Side is declared here; the other fields come from PressureAndLineLoadBase.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Defines concentrated loads on generalized degrees of freedom, i.e. line loads acting on beams.
    /// </summary>
    [System.Serializable()]
    [System.Diagnostics.DebuggerDisplay("Llc = {Llc}   Lotyp = {Lotyp}   Complx = {Complx}   Layer = {Layer}   Elno = {Elno}   Ndof = {Ndof}   Intno = {Intno}   Side = {Side}")]
    public class Beuslo : PressureAndLineLoadBase
    {
        public Beuslo() : base("BEUSLO  ")
        {
        }

        /// <summary>
        /// Defines, in the case of layered beams, whether the concentrated loads act on the bottom (Side = 1) or top (Side = 2) side of the beam.
        /// </summary>
        public int Side { get; protected set; }

        /// <inheritdoc cref="Card.GetLfData"/>
        public override double[] GetLfData()
        {
            // The size comes from Rload.Length, which Initialize sets to Ndof; with Ndof = 3 and
            // Complx = 1 the array has 15 entries, with Rload at 9 to 11 and Iload at 12 to 14.
            var dataArray = new double[9 + Rload.Length * (Complx + 1)];
            dataArray[0] = dataArray.Length;
            dataArray[1] = Llc;
            dataArray[2] = Lotyp;
            dataArray[3] = Complx;
            dataArray[4] = Layer;
            dataArray[5] = Elno;
            dataArray[6] = Ndof;
            dataArray[7] = Intno;
            dataArray[8] = Side;

            for (var i = 0; i < Ndof; i++) dataArray[9 + i] = Rload[i];
            // Iload is copied only when Complx is 1; with Complx 0 the array ends after the Rload
            // values.
            if (Complx == 1)
                for (var i = 0; i < Ndof; i++) dataArray[9 + Ndof + i] = Iload[i];

            return dataArray;
        }

        /// <inheritdoc cref="Card.GetSifDataArray"/>
        public override double[] GetSifDataArray()
        {
            // With Ndof = 3 and Complx = 1 this gives 14 entries, with Rload at 8 to 10 and Iload
            // at 11 to 13.
            var dataArray = new double[8 + Rload.Length * (Complx + 1)];
            dataArray[0] = Llc;
            dataArray[1] = Lotyp;
            dataArray[2] = Complx;
            dataArray[3] = Layer;
            dataArray[4] = Elno;
            dataArray[5] = Ndof;
            dataArray[6] = Intno;
            dataArray[7] = Side;

            for (var i = 0; i < Ndof; i++) dataArray[8 + i] = Rload[i];
            if (Complx == 1)
                for (var i = 0; i < Ndof; i++) dataArray[8 + Ndof + i] = Iload[i];

            return dataArray;
        }

        /// <inheritdoc cref="Card.Initialize(double[])"/>
        public override void Initialize(double[] dataArray)
        {
            Llc = (int)dataArray[1];
            Lotyp = (int)dataArray[2];
            Complx = (int)dataArray[3];
            Layer = (int)dataArray[4];
            Elno = (int)dataArray[5];
            Ndof = (int)dataArray[6];
            Intno = (int)dataArray[7];
            Side = (int)dataArray[8];
            // Nfield is the LF record length: the 9 header slots plus Ndof values for each real or
            // imaginary part.
            Nfield = 9 + Ndof * (Complx + 1);

            Rload = new double[Ndof];
            for (var i = 0; i < Ndof; i++) Rload[i] = dataArray[9 + i];
            if (Complx == 1)
            {
                // Iload is allocated only for Complx 1; the writers read it under the same Complx
                // check.
                Iload = new double[Ndof];
                for (var i = 0; i < Ndof; i++) Iload[i] = dataArray[9 + Ndof + i];
            }
        }

        /// <inheritdoc cref="Card.InitializeSif(double[])"/>
        public override void InitializeSif(double[] dataArray)
        {
            Llc = (int)dataArray[0];
            Lotyp = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Layer = (int)dataArray[3];
            Elno = (int)dataArray[4];
            Ndof = (int)dataArray[5];
            Intno = (int)dataArray[6];
            Side = (int)dataArray[7];
            // Nfield uses the same LF-length formula as Initialize, not the length of the SIF
            // array read here.
            Nfield = 9 + Ndof * (Complx + 1);

            Rload = new double[Ndof];
            // Offsets are one lower than in Initialize because the SIF array has no length slot at
            // index 0.
            for (var i = 0; i < Ndof; i++) Rload[i] = dataArray[8 + i];
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (var i = 0; i < Ndof; i++) Iload[i] = dataArray[8 + Ndof + i];
            }
        }
    }
}
