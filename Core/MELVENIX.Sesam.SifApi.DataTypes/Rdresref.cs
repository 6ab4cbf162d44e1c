using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    using System.Diagnostics;
    /// <summary>
    /// Result case definition. The RDRESREF defidence block establishes references.
    /// Not in modelfile, but in the results file.
    /// </summary>
    /// <remarks>
    /// The number of data fields in the reference should always be odd, and replaces the default data fields on the results elements. Normally, it should specify results being: the current Load Case, along with either support displacement, or temperatures if only one (1) other reference is given.
    /// </remarks>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Irno = {Irno}   Ieres = {Ieres}   Icalty = {Icalty}   Icompl = {Icompl}   Numtyp = {Numtyp}")]
    public class Rdresref : Card
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rdresref() : base(DataDeckTypes.RDRESREF)
        {
        }

        /// <summary>
        /// Construktor.
        /// </summary>
        /// <param name="data">Float values.</param>
        public Rdresref(IEnumerable<float> data)
            : base(DataDeckTypes.RDRESREF)
        {
            Initialize((from i in data select (double)i).ToArray());
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Double array</param>
        public Rdresref(double[] data) : base(DataDeckTypes.RDRESREF)
        {
            Initialize(data);
        }

        /// <summary>
        /// Constructor that creates a Rdresref by extracing all indices and data from a given Rdresref.
        /// </summary>
        /// <param name="rdresref">The Rdresref to extract data from.</param>
        public Rdresref(Rdresref rdresref) : base(DataDeckTypes.RDRESREF)
        {
            Initialize(rdresref.GetLfData());
        }
        /// <summary>
        /// Result case number
        /// </summary>
        [InputRef]
        public int Ires { get; set; }

        /// <summary>
        /// Redundant. Usually contain wave direction.
        /// </summary>
        public int Irno { get; set; }
        /// <summary>
        /// Element results type to be read with this meta card (1-9), as referred to from Rdschres
        /// </summary>
        [InputRef]
        public int Ieres { get; set; }
        /// <summary>
        /// Calculation type:
        ///                    0    Static
        ///                    1    Dynamic, frequency response
        ///                    2    Buckling (not supported by OSP)
        ///                    3    Dynamic, start modal calculation
        ///                    4    RS directional spectrum calc.
        ///                    5    Dynamic, time integration
        ///                    6    Dynamic, spectrum analysis
        ///             </summary>
        public int Icalty { get; protected set; }

        /// <summary>
        /// <see langword="true"/> only if see Icalty is 3, 5 or 6. <see langword="false"/> in all other cases.
        /// </summary>
        public bool IsTimeDomainAnalysis { get { return Icalty == 3 || Icalty == 5 || Icalty == 6; } }

        /// <summary>
        /// The time value of a time domain analysis result.
        /// </summary>
        public double TimeInstant { get; set; }

        /// <summary>
        /// The wave direction of a wave load result.
        /// </summary>
        public double WaveDirection { get; private set; }

        /// <summary>
        /// Complex function/results flag
        /// </summary>
        public int Icompl { get; protected set; }
        /// <summary>
        /// Number of different types of references coming up next.
        /// </summary>
        public int Numtyp { get; protected set; }
        /// <summary>
        /// Reference number (where it is.)
        /// </summary>
        public int[] Idref { get; protected set; }
        /// <summary>
        /// Reference type (what it is):
        ///                    1    Natural frequency
        ///                    2    Time stamp
        ///                    3    Header containing the string Harmonic under Results/frequency response
        ///                    4    Header containing the string Random under Results/frequency response
        ///                    5    Wave heading
        /// </summary>
        public int[] Irefty { get; protected set; }
        /// <summary>
        /// Numerical values associated with the references.
        /// </summary>
        public double[] Refdat { get; protected set; }

        /// <summary>
        /// <see langword="true"/> if the given card is both of the same type and has identical values in all properties.<para/>
        /// <see langword="false"/> in all otherwise.
        /// </summary>
        /// <param name="card">Card to test against.</param>
        /// <returns><see langword="true"/> if the given card is both of the same type and has identical values, otherwise <see langword="false"/>. </returns>
        public override bool Compare(Card card)
        {
            Rdresref otherCard = card as Rdresref;

            if (otherCard != null &&
                Nfield == otherCard.Nfield &&
                Ires == otherCard.Ires &&
                Irno == otherCard.Irno &&
                Ieres == otherCard.Ieres &&
                Icalty == otherCard.Icalty &&
                Icompl == otherCard.Icompl &&
                Numtyp == otherCard.Numtyp)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the Ires value of the card.
        /// </summary>
        /// <returns></returns>
        public override int GetTheSingleIntIndex()
        {
            return this.Ires;
        }

        /// <summary>
        /// Returns the data of the card as LF data array, which is also the default representation of cards.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetLfData()
        {
            // The array is sized by Nfield, not by Numtyp, so Nfield must be at least 7 + 3 *
            // Numtyp or the loop below runs past the end. For example, Numtyp = 2 needs Nfield of
            // 13 or more.
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Ires;
            data[2] = Irno;
            data[3] = Ieres;
            data[4] = Icalty;
            data[5] = Icompl;
            data[6] = Numtyp;
            // Each reference takes three consecutive slots in the order Irefty, Idref, Refdat,
            // starting at index 7. Reference i therefore sits at 7 + 3i, 8 + 3i and 9 + 3i.
            for (int i = 0; i < Numtyp; i++)
            {
                data[i * 3 + 7] = Irefty[i];
                data[i * 3 + 8] = Idref[i];
                data[i * 3 + 9] = Refdat[i];
            }
            return data;
        }

        /// <summary>
        /// Returns the data of the card as SIF text array. The same as LF data for this card.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetSifDataArray()
        {
            return GetLfData();
        }

        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array containing the data of this instance.</param>
        public sealed override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ires = (int)dataArray[1];
            Irno = (int)dataArray[2];
            Ieres = (int)dataArray[3];
            Icalty = (int)dataArray[4];
            // This only ever sets the flag to true. An instance that is initialized a second time
            // with another Icalty keeps true from the earlier data.
            SetAnalysisTypeBoolean(Icalty);

            // Icompl is checked before it is stored, so a bad value throws and leaves Icompl and
            // ComplexResultCase as they were. The fields assigned above it have already been
            // overwritten by then.
            int icompl = (int)dataArray[5];
            if (icompl != (int)ComplexReal.Real && icompl != (int)ComplexReal.Complex)
            {
                throw new ArgumentOutOfRangeException(nameof(icompl), icompl, "Icompl must be 0 (real) or 1 (complex).");
            }

            Icompl = icompl;
            ComplexResultCase = (Icompl == (int)ComplexReal.Complex);
            Numtyp = (int)dataArray[6];
            Irefty = new int[Numtyp];
            Idref = new int[Numtyp];
            Refdat = new double[Numtyp];
            // These are reset before the loop so that a card with no time or wave reference reads
            // 0 and does not keep values from an earlier Initialize call.
            TimeInstant = 0.0;
            WaveDirection = 0.0;
            for (int i = 0; i < Numtyp; i++)
            {
                Irefty[i] = (int)dataArray[i * 3 + 7];
                Idref[i] = (int)dataArray[i * 3 + 8];
                Refdat[i] = dataArray[i * 3 + 9];
                // Reference type 2 carries the time stamp and type 5 carries the wave heading. If
                // the same type occurs more than once, the last one in the array wins.
                if (Irefty[i] == 2) TimeInstant = Refdat[i];
                if (Irefty[i] == 5) WaveDirection = Refdat[i];
            }
        }

        /// <summary>
        /// Retrieve the SIF text representation of the card.<para/>
        /// See 'Sesam Interface data types.chm' to see the SIF text format.
        /// </summary>
        /// <returns>A string representing the card in SIF text format.</returns>
        public override string GetSifText()
        {
            string rdresref = String.Empty
                            + "Nfield = " + Nfield.ToString() + Environment.NewLine
                            + "Ires = " + Ires.ToString() + Environment.NewLine
                            + "Irno = " + Irno.ToString() + Environment.NewLine
                            + "Ieres = " + Ieres.ToString() + Environment.NewLine
                            + "Icalty = " + Icalty.ToString() + Environment.NewLine
                            + "Icompl = " + Icompl.ToString() + Environment.NewLine
                            + "Numtyp = " + Numtyp.ToString() + Environment.NewLine
                            + CoreDefinitions.GetString("Irefty", Irefty)
                            + CoreDefinitions.GetString("Idref", Idref)
                            + CoreDefinitions.GetString("Refdat", Refdat);

            return rdresref.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        public override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }

        /// <summary>
        /// <see langword="true"/> if complex results
        /// </summary>
        public bool ComplexResultCase { get; private set; }

        /// <summary>
        /// <see langword="true"/> if <see cref="Icalty"/> indicates FreeHarmonicResponseAnalysis
        /// </summary>
        public bool FreeHarmonicResponseAnalysis { get; private set; }

        private void SetAnalysisTypeBoolean(int icalty)
        {
            if (icalty == (int)AnalysisType.FreeHarmonicResponseAnalysis) FreeHarmonicResponseAnalysis = true;
        }

        /// <summary>
        /// Gets the natural frequency in rad/s, if specified in the result case, and this is a frequency response.
        /// </summary>
        public double NaturalFrequency()
        {
            double naturalFrequency = 0;

            // A frequency is only returned when the card holds exactly one reference and that
            // reference is a natural frequency. Any other layout gives 0, so a result of 0 cannot
            // be told apart from "no frequency given".
            if (Irefty.Length == 1 && Irefty[0] == (int)ReferenceDescriptionType.NaturalFrequency)
            {
                naturalFrequency = Refdat[0];
            }

            return naturalFrequency;
        }
    }   
}
