using System;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Base class for the calculated sum of load and reactions.
    /// </summary>
    [Serializable]
    public abstract class Rsum : RvNodalValuesBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Rsum"/> class.
        /// </summary>
        protected Rsum(string name) : base(name)
        {

        }

        /// <summary>
        /// Get the start index value to access the data array.
        /// </summary>
        public override int StartIndex { get { return 3; } }

        /// <summary>
        /// REF1 is Icomp
        /// </summary>
        public int Icomp
        {
            get { return Ref1; }
            set { Ref1 = value; }
        }
        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array, where 6 of  more of the entries contain the data of this instance.</param>
        public override void Initialize(double[] dataArray)
        {
            // Only a negative Nfield is rejected; zero passes this check. The message string is
            // passed as the parameter name argument of the exception.
            if (dataArray[0] < 0) throw new ArgumentOutOfRangeException("First parameter of dataArray has to be a positive number.".ToString(System.Globalization.CultureInfo.InvariantCulture));
            Nfield = (int)dataArray[0];
            Ires = (int)dataArray[1];
            Ref1 = (int)dataArray[2];
            // Sum cards are not tied to a node or a transformation, so both are forced to 0
            // whatever the array holds.
            Iinod = 0;
            Itrans = 0;

            FillRealAndComplex(dataArray);
        }

        /// <summary>
        /// Initialize all properties from a double array.<para/>
        /// SIF style of initializing.
        /// </summary>
        /// <param name="dataArray">A double array, where 6 of  more of the entries contain the data of this instance.</param>
        public override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }

        /// <summary>
        /// Returns the data of the card as LF data array, which is also the default representation of cards.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetLfData()
        {
            double[] rv = new double[Nfield];
            rv[0] = Nfield;
            rv[1] = Ires;
            rv[2] = Ref1;
            // The header takes indices 0 to 2, matching StartIndex = 3 where the values begin.
            FillDataArray(rv);
            return rv;
        }
    }
}
