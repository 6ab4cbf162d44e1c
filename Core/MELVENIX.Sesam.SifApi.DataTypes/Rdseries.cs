using System;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// RDSERIES – Define series of results
    /// </summary>
    [Serializable]
    public class Rdseries : Card
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Rdseries"/> class.
        /// </summary>
        public Rdseries()
            : base(DataDeckTypes.RDSERIES)
        {
        }

        /// <summary>
        /// RESULT CASE SPECIFICATION
        /// </summary>
        public int Absmax { get; protected set; }

        /// <summary>
        /// RESULT CASE SPECIFICATION
        /// </summary>
        public int Absmin { get; protected set; }

        /// <summary>
        /// COMPONENT SPECIFICATION—a value of zero implies all components.
        /// </summary>
        public int Icomp { get; protected set; }

        /// <summary>
        /// The dimension list identifier of the list containing the abscissa values of the series.
        /// </summary>
        [OutputRef(typeof(Rvabscis))]
        public int Idlsta { get; set; }

        /// <summary>
        /// The dimension list identifier of the list containing the ordinate values of the series.
        /// </summary>
        [OutputRef(typeof(Rvordina))]
        public int Idlsto { get; set; }

        /// <summary>
        /// RESULT CASE SPECIFICATION
        /// </summary>
        public int Idnum { get; protected set; }

        /// <summary>
        /// IDno of system (e.g., GNOD or global transformation ID)
        /// </summary>
        [OutputRef(typeof(Gelmnt1))]
        [OutputRef(typeof(Gnode))]
        public int Idref { get; set; }

        /// <summary>
        /// SERIES NUMBER.
        /// </summary>
        [InputRef]
        public int Idseri { get; set; }

        /// <summary>
        /// Element or node number corresponding to IDREF for abscissa type IREA
        /// </summary>
        public RefIdentNum Ityabs { get; protected set; }

        /// <summary>
        /// ORDINATE VALUE SPECIFICATION
        /// </summary>
        public TypesOfValuesForOrdinate Ityord { get; protected set; }

        /// <summary>
        /// IDENTIFICATION OF LIST OR MESH RESULT TYPE
        /// </summary>
        public int Ityori { get; protected set; }

        /// <summary>
        /// RESULT SET IDENTIFIER.
        /// </summary>
        [OutputRef(typeof(Rdresref))]
        public int Ires { get; set; }

        /// <summary>
        /// Length of recorder output buffer.
        /// </summary>
        public int Lenser { get; protected set; }

        /// <inheritdoc/>
        public override double[] GetLfData()
        {
            // The array needs Nfield of at least 14. The fields are written in a fixed order, and
            // Initialize reads them back from the same indices.
            double[] dataArray = new double[this.Nfield];
            dataArray[0] = this.Nfield;
            dataArray[1] = this.Idseri;
            dataArray[2] = this.Ires;
            dataArray[3] = this.Ityori;
            dataArray[4] = this.Idref;
            dataArray[5] = this.Idnum;
            // The enum values are stored as their integer codes. Initialize casts them back
            // without any range check, so an undefined code is kept as it is.
            dataArray[6] = (int)this.Ityabs;
            dataArray[7] = (int)this.Ityord;
            dataArray[8] = this.Icomp;
            dataArray[9] = this.Absmin;
            dataArray[10] = this.Absmax;
            dataArray[11] = this.Lenser;
            dataArray[12] = this.Idlsta;
            dataArray[13] = this.Idlsto;
            return dataArray;
        }

        /// <inheritdoc/>
        public override double[] GetSifDataArray()
        {
            // This card has no SIF form. Only the LF path, GetLfData and Initialize, round-trips.
            throw new NotImplementedException("Rdseries.GetSifDataArray()");
        }

        /// <inheritdoc/>
        public override void Initialize(double[] dataArray)
        {
            this.Nfield = (int)dataArray[0];
            this.Idseri = (int)dataArray[1];
            this.Ires = (int)dataArray[2];
            this.Ityori = (int)dataArray[3];
            this.Idref = (int)dataArray[4];
            this.Idnum = (int)dataArray[5];
            this.Ityabs = (RefIdentNum)(int)dataArray[6];
            this.Ityord = (TypesOfValuesForOrdinate)(int)dataArray[7];
            this.Icomp = (int)dataArray[8];
            this.Absmin = (int)dataArray[9];
            this.Absmax = (int)dataArray[10];
            this.Lenser = (int)dataArray[11];
            this.Idlsta = (int)dataArray[12];
            this.Idlsto = (int)dataArray[13];
        }

        /// <inheritdoc/>
        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Rdseries.InitializeSif()");
        }
    }
}
