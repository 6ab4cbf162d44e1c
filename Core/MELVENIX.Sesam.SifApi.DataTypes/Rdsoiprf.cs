using System;
using System.Linq;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Soil profile definition.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   SoilProfileId = {SoilProfileId}   Revision = {Revision}   Zsurf = {Zsurf}   Srcgen = {Srcgen}   NumLay = {NumLay}   NumLayM = {NumLayM}   NumLayM = {NumLayM}   NumDsp = {NumDsp}   NumDia = {NumDia}   ESol0 = {ESol0}   ESol1 = {ESol1}   EvhRat = {EvhRat}   PosAvr = {PosAvr}")]
    public class Rdsoiprf : Card
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rdsoiprf() : base(DataDeckTypes.RDSOIPRF)
        {
        }

        /// <summary>
        /// Soil profile Id no.
        /// 130 -- 149           Zsurf = - St - Mean Sea level of seabed level (--23.53723 m).
        /// 150 -- 169           Zsurf = 0.0282200 m (Sea level).
        /// 170 -- 199           Zsurf = 10.0 m above DML (Top of pile).
        /// </summary>
        public int SoilProfileId { get; set; }

        /// <summary>
        /// Revision number.
        /// </summary>
        public int Revision { get; set; }

        /// <summary>
        /// Z-Coordinate of surface [m]. Additional offset from MSL.
        /// </summary>
        public double Zsurf { get; set; }

        /// <summary>
        /// Stress/Strain at security level.
        /// </summary>
        public double Srcgen { get; set; }

        /// <summary>
        /// Number of soil layers.
        /// 3 complete soil layers + zsurf (nu= 3)
        /// </summary>
        public int NumLay { get; set; }

        /// <summary>
        /// Number of soil layers for which displacement dependent p-y curves are formulated.
        /// Nu = 3.
        /// </summary>
        public int NumLayM { get; set; }

        /// <summary>
        /// Number of soil layers for which displacement dependent non-hysteretic p-y curves are formulated.
        /// Nd = 2.
        /// </summary>
        public int NumDsp { get; set; }

        /// <summary>
        /// Number of soil layers for which displacement dependent p-y hysteretic curves are formulated.
        /// Nc = 1.
        /// </summary>
        public int NumDia { get; set; }

        /// <summary>
        /// Security factor, linear region.
        /// 1.2.
        /// </summary>
        public double ESol0 { get; set; }
        
        /// <summary>
        /// Security factor, nonlinear region.
        /// 1.5.
        /// </summary>
        public double ESol1 { get; set; }

        /// <summary>
        /// Ratio of cyclic to static shear strength effect elasticity (= 2.50.).
        /// </summary>
        public double EvhRat { get; set; }

        /// <summary>
        /// Averaging position for weighing in elastic matrix generation (= 0.3333
        /// </summary>
        public double PosAvr { get; set; }

        /// <inheritdoc />
        public override double[] GetLfData()
        {
            return GetSifDataArray();
        }

        /// <inheritdoc />
        public override double[] GetSifDataArray()
        {
            // Revision appears in neither this layout nor InitializeSif, so it never survives a
            // conversion to or from the data array. The array needs Nfield of at least 12.
            double[] dataArray = new double[Nfield];
            dataArray[0] = Nfield;
            dataArray[1] = SoilProfileId;
            dataArray[2] = Zsurf;
            dataArray[3] = Srcgen;
            dataArray[4] = NumLay;
            dataArray[5] = NumLayM;
            dataArray[6] = NumDsp;
            dataArray[7] = NumDia;
            dataArray[8] = ESol0;
            dataArray[9] = ESol1;
            dataArray[10] = EvhRat;
            dataArray[11] = PosAvr;
            return dataArray;
        }

        /// <inheritdoc />
        public override void Initialize(double[] dataArray)
        {
            // The LF and SIF layouts are identical for this card, so both entry points share a
            // single parser.
            InitializeSif(dataArray);
        }

        /// <inheritdoc />
        public override void InitializeSif(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            SoilProfileId = (int)dataArray[1];
            Zsurf = dataArray[2];
            Srcgen = dataArray[3];
            NumLay = (int)dataArray[4];
            NumLayM = (int)dataArray[5];
            NumDsp = (int)dataArray[6];
            NumDia = (int)dataArray[7];
            ESol0 = dataArray[8];
            ESol1 = dataArray[9];
            EvhRat = dataArray[10];
            PosAvr = dataArray[11];
        }
    }   
}
