using System;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// RVABSCIS—Values defining the abscissa.<para/>
    /// This adapts the series to a varying abscissa. To each list of ordinates corresponds one vecor of abcissa values. With Indxls = 0, the Idlsta identifies a separate XLIS for each exromal load case. With Indxls given with a referce to an Rdlscmb card, only the reset of ordinates specified in Rdlscmb are updated (re-written) for a given ordinate list.
    /// </summary>
    [Serializable]
    public class Rvabscis : Card
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Rvabscis"/> class.
        /// </summary>
        public Rvabscis()
            : base(DataDeckTypes.RVABSCIS)
        {
        }

        /// <summary>
        /// The dimension list identifier, referring to the series result type(s).
        /// </summary>
        [InputRef]
        public int Idlsta { get; set; }

        /// <summary>
        /// List or mesh identifier referred to from RDLSCMB. The identifier is set to 0 for each new load case.
        /// </summary>
        [InputRef]
        public int Indxls { get; protected set; }

        /// <summary>
        /// >0 if the sequence of entered values are equally spaced.
        /// </summary>
        public int Ispace { get; protected set; }

        /// <summary>
        /// Number of abscissa values to follow.
        /// </summary>
        public int Nvalues { get; protected set; }

        /// <summary>
        /// The abscissa values.
        /// </summary>
        public double[] Value { get; protected set; }

        /// <inheritdoc/>
        public override double[] GetLfData()
        {
            var dataArray = new double[Nfield];
            dataArray[0] = Nfield;
            dataArray[1] = Idlsta;
            dataArray[2] = Indxls;
            dataArray[3] = Ispace;
            // Nvalues is not itself written. The reader derives it as Nfield - 4, so Nfield must
            // equal 4 + Nvalues for a round trip.
            for (int i = 0; i < Nvalues; i++)
            {
                dataArray[4 + i] = Value[i];
            }

            return dataArray;
        }

        /// <inheritdoc/>
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Rvabscis.GetSifDataArray()");
        }

        /// <inheritdoc/>
        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Idlsta = (int)dataArray[1];
            Indxls = (int)dataArray[2];
            Ispace = (int)dataArray[3];
            // The value count is implied by Nfield, since the card carries no count field. For
            // example, Nfield = 10 gives 6 abscissa values.
            Nvalues = Nfield - 4;
            Value = new double[Nvalues];
            for (int i = 0; i < Nvalues; i++)
            {
                Value[i] = dataArray[i + 4];
            }
        }

        /// <inheritdoc/>
        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Rvabscis.InitializeSif()");
        }
    }
}
