using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Load case dependent values of temperatures associated with the element in question. 
    /// One line is used for each model
    /// loading condition. The temperature can be given in one of two ways:
    /// 1) as a uniform temperature over the element
    /// 2) as nodal temperatures that are linearly interpolated over the element.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Llc = {Llc}   Lotyp = {Lotyp}   Top = {Top}   Elno = {Elno}   Nnod = {Nnod}   Intno = {Intno}")]
    public class Beiste : ElementWithLoadBase
    {
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public Beiste()
            : base("BEISTE  ")
        { }

        /// <summary>
        /// Load type.
        /// </summary>
        public int Lotyp
        {
            get;
            private set;
        }

        /// <summary>
        /// Temperature option.
        /// 1 = uniform temperature over element.
        /// 2 = nodal interpolated temperatures.
        /// </summary>
        public int Top
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of nodes in interpolation function
        /// </summary>
        public int Nnod
        {
            get;
            private set;
        }

        /// <summary>
        /// Internal set number for arrangement in element sets.
        /// </summary>
        public int Intno
        {
            get;
            private set;
        }

        /// <summary>
        /// Temperature.
        /// </summary>
        public double[] T
        {
            get;
            protected set;
        }   
        
        /// <summary>
        /// Converts this instance to the LF data array representation.
        /// </summary>
        /// <returns></returns>
        public override double[] GetLfData()
        {
            var array = new double[Nfield];
            array[0] = Nfield;
            array[1] = Llc;
            array[2] = Lotyp;
            array[3] = NotUsed;
            array[4] = Top;
            array[5] = Elno;
            array[6] = Nnod;
            array[7] = Intno;
            // NTop and T are set only by Initialize or InitializeSif, and T must hold at least
            // NTop values.
            for (var i = 0; i < NTop; i++)
            {
                array[8 + i] = T[i];
            }

            return array;
        }

        /// <summary>
        /// Converts this instance to the Sif data array representation.
        /// </summary>
        /// <returns></returns>
        public override double[] GetSifDataArray()
        {
            var array = new double[Nfield - 1];
            array[0] = Llc;
            array[1] = Lotyp;
            array[2] = NotUsed;
            array[3] = Top;
            array[4] = Elno;
            array[5] = Nnod;
            array[6] = Intno;
            for (var i = 0; i < NTop; i++)
            {
                array[7 + i] = T[i];
            }

            return array;
        }

        /// <summary>
        /// Initializes this instance using the provided LF data array.
        /// </summary>
        /// <param name="dataArray"></param>
        public override void Initialize(double[] dataArray)
        {
            // Slot 0 of the LF array, the field count, is not read; Nfield is recomputed from Top,
            // Lotyp and Nnod.
            Llc = (Int32)dataArray[1];
            Lotyp = (Int32)dataArray[2];
            // The unused slot is kept so that it round-trips unchanged between the two layouts.
            NotUsed = dataArray[3];
            Top = (Int32)dataArray[4];
            Elno = (Int32)dataArray[5];
            Nnod = (Int32)dataArray[6];
            Intno = (Int32)dataArray[7];
            // Example: Top 1 gives one temperature whatever Lotyp and Nnod are. Top 2 with Lotyp 2
            // and Nnod 2 gives NTop 4, Nfield 12, an LF array of 12 and a Sif array of 11. Any
            // Lotyp other than 1 doubles the values per node.
            var count = Lotyp == 1 ? 1 : 2;
            NTop = Top == 1 ? 1 : count * Nnod;
            Nfield = NTop + 8;
            T = new double[NTop];
            for (var i = 0; i < NTop; i++)
            {
                T[i] = dataArray[8 + i];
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
            NotUsed = dataArray[2];
            Top = (Int32)dataArray[3];
            Elno = (Int32)dataArray[4];
            Nnod = (Int32)dataArray[5];
            Intno = (Int32)dataArray[6];
            var count = Lotyp == 1 ? 1 : 2;
            NTop = Top == 1 ? 1 : count * Nnod;
            // Nfield counts the LF layout, including its leading count slot, even when read from
            // Sif data. That is why GetSifDataArray sizes its array Nfield - 1.
            Nfield = NTop + 8;
            T = new double[NTop];
            for (var i = 0; i < NTop; i++)
            {
                T[i] = dataArray[7 + i];
            }
        }

        double NotUsed { get; set; }

        int NTop { get; set; }
    }
}
