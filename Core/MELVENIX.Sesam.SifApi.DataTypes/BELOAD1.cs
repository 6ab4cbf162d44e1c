using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Load case dependent values for use in modelling loads when parts or the whole length
    /// of a beam are considered loaded (possibly non-uniformly). One line is used for each
    /// model loading condition. The loads are specified in terms of loads per unit length.
    /// </summary>
    /// <remarks>
    /// All beam and pipe element types apart from the BEAMCB may have distributed loads
    /// applied using the BELOAD1 Gnen data cards. This input file feature enables the user
    /// to apply a single distributed load to each element, allowing the concise modeling
    /// of large cable or pipe systems for example.Combinations of loads are considered
    /// including axial force, bending moments, twisting moments, and radial or tangential
    /// pressure.
    /// Only one BELOAD1 gnen card may be applied to each beam or pipe element. The applied
    /// local force or moment takes the magnitude set in the BELOAD1 and the direction of
    /// the local beam axes as defined by the BEORIENT card. By using a negative value for
    /// a load (obtained by reversing its direction on the data card) the force can be 
    /// applied in the negative local axis direction. In this way it is possible to specify loadings
    /// which relate directly to the results sought.
    /// Normal design applications of this input file command will focus on changing the
    /// relative magnitudes of the load components rather than reorienting the modelled
    /// structure. It is expected that the response prediction will be significantly less sensitive
    /// to changes in the exact details of the loading system than it will be to changes in the
    /// structure itself.
    /// If the user would like to consider his BELOAD1 loadings about different local axes, simply 
    /// change the estimation of roll angles using the BEORIENT card. For example 
    /// if he would like to consider a vertical pressure pattern, he could either estimate the 
    /// corresponding radial pressure or could tilt the local axes. The consequences of both 
    /// loadings are however identical and it would be a matter of personal preference as to 
    /// which was undertaken. With this freedom to design BELOAD1 loadings in any way,
    /// there is no need for more complex data cards than the BELOAD1.
    /// LOAD SIGN CONVENTION
    /// External pressure loads are by convention always taken acting as positive perpendicular
    /// inwards to the element surface (pointing towards the local element axis). Negative
    /// pressure is thus acting away (positive perpendicular outwards, away from the 
    /// local element axis). Line loads are by convention (and opposite to what may be 
    /// expected) positive or negative in the positive directions of the local axis 
    /// system as defined by the BEORIENT card. 
    /// If BELOAD1 is used together with DHPP Line Heating, it is to be noted that BELOAD1 
    /// gnen data cards are ignored if element heating is also given.
    /// OPTION PARAMETERS: There are six cases for loading as defined by the Force Distribution Parameter,OPT
    /// taking values 1 – 6.A seventh option has been provided to enable concentrated loads
    /// to be applied to the beam.
    /// OPT = 1 Uniform bending applied along the line defined by the local y-axis
    /// OPT = 2 Uniform bending applied along the line defined by the local z-axis
    /// OPT = 3 Uniform longitudinal (axial) force
    /// OPT = 4 Uniform twisting
    /// OPT = 5 Uniform pressure applied perpendicular to the local beam axis
    /// OPT = 6 Uniform tangential pressure applied along the local beam axis
    /// OPT = 7 Concentrated load
    /// Figure ‎15.1‎ and Figure ‎15.2 both show elements for two distinct load levels, indicated through L1 and
    /// L2.L1 and L2 are read as uni-axial loadings for the options 1 to 4 above.They refer sequentially
    /// to the intensities acting at the first and second nodes of the beam element.
    /// attached to the second node of the beam as shown in Figure ‎15.2 when OPT = 6. For both L1 and L2,
    /// positive sign denotes loading in the same axis direction as defined in the local beam axes, while negative
    /// sign conveys an opposite, i.e.negative axis directed force.
    /// </remarks>
    [Serializable]
    [DebuggerDisplay("Llc = {Llc}   Lotyp = {Lotyp}   Complx = {Complx}   Opt = {Opt}   Elno = {Elno}   L1 = {L1}   L2 = {L2}   Ndof = {Ndof}   Intno = {Intno}")]
    public class Beload1 : PressureAndLineLoadBase
    {
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public Beload1()
            : base("BELOAD1 ")
        { }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public Beload1(double[] data, bool isSifData = true)
            : base("BELOAD1 ")
        {
            // Sif data is the default. LF data carries a leading field count, so passing one kind
            // as the other shifts every field by one slot.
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
        /// True if load is referred to the global coordinate system after the sloads tool is VERIDATA 4.4 or later.
        /// </summary>
        public bool LoadIsReferredToGlobalCoordinateSystem
        {
            get; private set;            
        }

        /// <summary>
        /// Pressure/load at node1.
        /// For OPT = 1–6, unit load per length, e.g. kN/m, lbf/inrespectively.
        /// For OPT = 7, load in kN or lbf respectively.
        /// </summary>
        public double L1
        {
            get;
            protected set;
        }

        /// <summary>
        /// Pressure/load at node2.
        /// For OPT = 1–6, unit load per length, e.g. kN/m, lbf/inrespectively.
        /// For OPT = 7, load in kN or lbf respectively.
        /// </summary>        
        public double L2
        {
            get;
            protected set;
        }

        /// <summary>
        /// Force distribution parameter. Values:
        /// 1 = In-plane bending: Applies forces along local beam y-axis (perpendicular to the beam between the local y-and z-axis)
        /// 2 = Out-of plane bending: Applies forces along local beam z-axis.
        /// 3 = Axial force: Applies forces along local beam x-axis.
        /// 4 = Torsion: Moment around local beam x-axis.
        /// 5 = Radial pressure: Applies forces as the local yz-plane. For circular rings the forces will follow the local yz-plane at all points.
        /// 6 = Tangential pressure: Applies forces along local x-axis as a pressure distribution along the beam.
        /// 7 = Concentrated force. Use L1 to define force (positive values along x-, y-and z-axes)
        /// </summary>
        public int Opt
        {
            get;
            protected set;
        }

        /// <summary>
        /// Compares the value by value instead of the object references like the equality operator.
        /// <remarks>
        /// Implementation must be overridden when ever a new field is added in the derived class.
        /// </remarks>
        /// </summary>
        public override bool Compare(Card card)
        {
            var beload1 = card as Beload1;
            // LoadIsReferredToGlobalCoordinateSystem is not part of the comparison. L1/L2 and the
            // load vectors are compared through HelpersStatic after the integer fields match.
            return beload1 != null
                   && (Llc == beload1.Llc
                   && Lotyp == beload1.Lotyp
                   && Complx == beload1.Complx
                   && Opt == beload1.Opt
                   && Elno == beload1.Elno
                   && Ndof == beload1.Ndof
                   && Intno == beload1.Intno)
                   && (HelpersStatic.CompareTwoPairsOfNumbers(L1, beload1.L1, L2, beload1.L2)
                   && HelpersStatic.CompareComplexVectors(Complx, Rload, beload1.Rload, Iload, beload1.Iload));
        }

        /// <summary>
        /// Initializes this instance using the provided LF data array.
        /// </summary>
        /// <param name="dataArray"></param>
        public sealed override void Initialize(double[] dataArray)
        {
            // An instance read from LF or Sif data always starts out referred to the global
            // system. Only TransformLoadToLocalSystem clears the flag.
            LoadIsReferredToGlobalCoordinateSystem = true;
            Llc = (Int32)dataArray[1];
            Lotyp = (Int32)dataArray[2];
            Complx = (Int32)dataArray[3];
            Opt = (Int32)dataArray[4];
            Elno = (Int32)dataArray[5];
            L1 = dataArray[6];
            L2 = dataArray[7];
            Ndof = (Int32)dataArray[8];
            Intno = (Int32)dataArray[9];
            // Slot 0, the LF field count, is not read; the load arrays are sized from Ndof.
            Rload = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                Rload[i] = dataArray[10 + i];
            }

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
        public sealed override void InitializeSif(double[] dataArray)
        {
            LoadIsReferredToGlobalCoordinateSystem = true;
            Llc = (Int32)dataArray[0];
            Lotyp = (Int32)dataArray[1];
            Complx = (Int32)dataArray[2];
            Opt = (Int32)dataArray[3];
            Elno = (Int32)dataArray[4];
            L1 = dataArray[5];
            L2 = dataArray[6];
            Ndof = (Int32)dataArray[7];
            Intno = (Int32)dataArray[8];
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

        /// <summary>
        /// Refers the load to the local element coordinate system after SLOADS tool having updated the load after model and load transformation from global to local coordinate system.
        /// </summary>
        public void TransformLoadToLocalSystem(double[] updatedRint)
        {
            // Call this only after Initialize or InitializeSif, which allocate Rload. updatedRint
            // needs at least Ndof values; any extra values are ignored.
            LoadIsReferredToGlobalCoordinateSystem = false;
            for (var i = 0; i < Ndof; i++)
            {
                Rload[i] = updatedRint[i];
            }
        }

        /// <summary>
        /// Refers the load to the local element coordinate system after SLOADS tool having updated the load after model and load transformation from global to local coordinate system.
        /// </summary>
        public void TransformLoadToLocalSystem(double[] updatedRint, double[] updatedIint)
        {
            TransformLoadToLocalSystem(updatedRint);
            // Imaginary values are copied only for Complx 1. For any other Complx, updatedIint is
            // never read.
            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    Iload[i] = updatedIint[i];
                }
            }
        }

        /// <summary>
        /// Converts this instance to the LF data array representation.
        /// </summary>
        /// <returns></returns>
        public override double[] GetLfData()
        {
            // Same size rule as the LF layout of Bello2: 10 header slots plus Ndof real values
            // and, for Complx 1, Ndof imaginary values. Rload must hold exactly Ndof values.
            var array = new double[10 + (Rload.Length * (Complx + 1))];
            array[0] = array.Length;
            array[1] = Llc;
            array[2] = Lotyp;
            array[3] = Complx;
            array[4] = Opt;
            array[5] = Elno;
            array[6] = L1;
            array[7] = L2;
            array[8] = Ndof;
            array[9] = Intno;
            for (int i = 0; i < Ndof; i++)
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
            // Same field order as LF without the leading count, so it is one slot shorter.
            var array = new double[9 + (Rload.Length * (Complx + 1))];
            array[0] = Llc;
            array[1] = Lotyp;
            array[2] = Complx;
            array[3] = Opt;
            array[4] = Elno;
            array[5] = L1;
            array[6] = L2;
            array[7] = Ndof;
            array[8] = Intno;
            for (int i = 0; i < Ndof; i++)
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
        /// Builds a complex load through the Sif layout: Llc loadCase, Lotyp 1, Complx 1, Opt 0, L1
        /// and L2 0, Ndof 6, Intno 0. After these come six real and six imaginary components, node
        /// 1 xyz then node 2 xyz. Each component is multiplied by crossSectionArea × density; area
        /// 0.01 and density 7850 give a factor of 78.5, so rgz1 = -9.81 becomes about -770.1.
        /// </summary>
        public static Beload1 GetBeamInertiaLoadComplex(int loadCase, int elementNumber, double crossSectionArea, double density,
            double rgx1, double rgy1, double rgz1, double rgx2, double rgy2, double rgz2, double igx1, double igy1, double igz1, double igx2, double igy2, double igz2)
        {
            var massPerLength = crossSectionArea * density;
            var instance = new Beload1();
            instance.InitializeSif(new double[] {loadCase, 1, 1, 0, elementNumber, 0, 0, 6, 0, massPerLength * rgx1, massPerLength * rgy1, massPerLength * rgz1,
                massPerLength * rgx2, massPerLength * rgy2, massPerLength * rgz2, massPerLength * igx1, massPerLength * igy1, massPerLength * igz1, massPerLength * igx2, massPerLength * igy2, massPerLength * igz2 });
            return instance;
        }

        /// <summary>
        /// Real counterpart with Complx 0. Only six components follow the header, so Iload is never
        /// allocated.
        /// </summary>
        public static Beload1 GetBeamInertiaLoadReal(int loadCase, int elementNumber, double crossSectionArea, double density,
            double gx1, double gy1, double gz1, double gx2, double gy2, double gz2)
        {
            var massPerLength = crossSectionArea * density;
            var instance = new Beload1();
            instance.InitializeSif(new double[] {loadCase, 1, 0, 0, elementNumber, 0, 0, 6, 0, massPerLength * gx1, massPerLength * gy1, massPerLength * gz1,
                massPerLength * gx2, massPerLength * gy2, massPerLength * gz2 });
            return instance;
        }
    }
}
