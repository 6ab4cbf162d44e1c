using System;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// This RVELRESU is related to stress, strain, and global section forces
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Iielno = {Iielno}   Irpalt = {Irpalt}   Idresult = {Idresult}   Icompl = {Icompl}   Nsp = {Nsp}   Lenrec = {Lenrec}")]
    public class RvElementResults : RvPointValuesBase
    {
        #region ctor
        /// <summary>
        /// Constructor.<para/>
        /// This ctor is for convinience setting the name of the Rv-card in use.
        /// </summary>
        /// <param name="name">The name of the Rv card.</param>
        public RvElementResults(string name) : base(name)
        {
            this.Icompl = (int)ComplexReal.Real;
            this.Nsp = 0;
            this.Lenrec = 0;
            // Both transformed forms start as not yet created. Every constructor except the
            // data-array one sets these flags.
            this.imagTransformedIsNotCreated = true;
            this.realTransformedIsNotCreated = true;
            // The pair (-1, -1) marks a card that is not yet linked to any Rdpoints element and
            // point set.
            this.RdpointsKey = new ComparablePair<int>(-1, -1);
        }

        /// <summary>
        /// Constructor.<para/>
        /// This ctor is for convinience settings the Nsp and Lenrec of the Rv card at once.
        /// </summary>
        /// <param name="nsp"></param>
        /// <param name="lenrec"></param>
        /// <param name="name">The name of the Rv card.</param>
        public RvElementResults(int nsp, int lenrec, string name) : base(name)
        {
            this.Icompl = (int)ComplexReal.Real;
            this.Nsp = nsp;
            this.Lenrec = lenrec;
            this.imagTransformedIsNotCreated = true;
            this.realTransformedIsNotCreated = true;
            this.RdpointsKey = new ComparablePair<int>(-1, -1);
        }

        /// <summary>
        /// Constructor.<para/>
        /// This ctor is for convinience settings the Icompl, Nsp and Lenrec of the Rv card at once.
        /// </summary>
        /// <param name="icompl"></param>
        /// <param name="nsp"></param>
        /// <param name="lenrec"></param>
        /// <param name="name">The name of the Rv card.</param>
        public RvElementResults(int icompl, int nsp, int lenrec, string name) : base(name)
        {
            this.Icompl = ValidateIcompl(icompl);
            this.Nsp = nsp;
            this.Lenrec = lenrec;
            this.imagTransformedIsNotCreated = true;
            this.realTransformedIsNotCreated = true;
            this.RdpointsKey = new ComparablePair<int>(-1, -1);
        }

        /// <summary>
        /// Constructor.<para/>
        /// This ctor is for convinience.
        /// </summary>
        /// <param name="rdpoints"></param>
        /// <param name="rdstress"></param>
        /// <param name="name">The name of the Rv card, it can be of type Rdstress or Rdstrain.</param>
        /// <param name="complx">True if complex values.</param>
        public RvElementResults(Rdpoints rdpoints, RdElementResults rdstress, string name, bool complx = false) : base(name)
        {
            this.Rdpoints_ = rdpoints;
            this.Nsp = this.Rdpoints_.Nrp;
            this.Lenrec = rdstress.NumStrCmp;
            this.Icompl = complx ? (int)ComplexReal.Complex : (int)ComplexReal.Real;
            this.imagTransformedIsNotCreated = true;
            this.realTransformedIsNotCreated = true;
            this.RdpointsKey = new ComparablePair<int>(this.Rdpoints_.Iielno, this.Rdpoints_.Irpalt);
        }

        /// <summary>
        /// Constructor. Mainly for SIF format.<para/>
        /// Only 5 of the data fields will be readed.
        /// </summary>
        /// <param name="dataArray">LF or SIF format data.</param>
        /// <param name="name">The name of the Rv card.</param>
        public RvElementResults(double[] dataArray, string name) : base(name)
        {
            // Only the header fields are read here. Nsp, Lenrec, Icompl and the values are left
            // unset, and no completeness check is made.
            this.Nfield = (int)dataArray[0];
            this.Ires = (int)dataArray[1];
            this.Iielno = (int)dataArray[2];
            this.Irpalt = (int)dataArray[3];
            this.Idresult = (int)dataArray[4];
            this.RdpointsKey = new ComparablePair<int>(this.Iielno, this.Irpalt);
        }

        /// <summary>
        /// Constructor.<para/>
        /// This ctor is for calling directly from UI.
        /// </summary>
        /// <param name="complex">True if the result is complex; otherwise false.</param>
        /// <param name="dataArray">The data array.</param>
        /// <param name="rdpoints">The result point definitions.</param>
        /// <param name="rdielcor">The corotational coordinate system definition.</param>
        /// <param name="rdElementResults">The component definition from the results file.</param>
        /// <param name="name">The name of the Rv card, it can be of type Rdstress or Rdstrain.</param>
        public RvElementResults(
            bool complex,
            double[] dataArray,
            Rdpoints rdpoints,
            Rdielcor rdielcor,
            RdElementResults rdElementResults,
            string name) : base(name)
        {
            this.Rdpoints_ = rdpoints;
            this.Rdielcor_ = rdielcor;
            this.RdElementResults_ = rdElementResults;
            this.Nsp = this.Rdpoints_.Nrp;
            this.Lenrec = this.RdElementResults_.NumStrCmp;
            this.Icompl = complex ? (int)ComplexReal.Complex : (int)ComplexReal.Real;
            this.imagTransformedIsNotCreated = true;
            this.realTransformedIsNotCreated = true;
            // Nsp, Lenrec and Icompl must be set before Initialize, because its completeness check
            // depends on them. The key is built afterwards, from the parsed Iielno and Irpalt.
            this.Initialize(dataArray);
            this.RdpointsKey = new ComparablePair<int>(this.Iielno, this.Irpalt);
        }

        /// <summary>
        /// Constructor.<para/>
        /// This ctor is for convinience settings.
        /// </summary>
        /// <param name="complex">True if the result is complex; otherwise false.</param>
        /// <param name="nsp">Number of points that will be loaded.</param>
        /// <param name="lenrec">Number of components that will be loaded.</param>
        /// <param name="dataArray">The data array.</param>
        /// <param name="name">The name of the Rv card.</param>
        public RvElementResults(
            bool complex,
            int nsp,
            int lenrec,
            double[] dataArray,
            string name) : base(name)
        {
            this.Icompl = complex ? (int)ComplexReal.Complex : (int)ComplexReal.Real;
            this.Nsp = nsp;
            this.Lenrec = lenrec;
            this.imagTransformedIsNotCreated = true;
            this.realTransformedIsNotCreated = true;
            this.Initialize(dataArray);
            this.RdpointsKey = new ComparablePair<int>(this.Iielno, this.Irpalt);
        }

        /// <summary>
        /// Rdpoints
        /// </summary>
        public Rdpoints Rdpoints_ { get; }

        /// <summary>
        /// Rdielcor
        /// </summary>
        public Rdielcor Rdielcor_ { get; }

        /// <summary>
        /// RdElementResults
        /// </summary>
        public RdElementResults RdElementResults_ { get; }

        public ComparablePair<int> RdpointsKey { get; }
        #endregion

        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array, where 5 or more of the entries contain the data of this instance.</param>
        public sealed override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ires = (int)dataArray[1];
            Iielno = (int)dataArray[2];
            Irpalt = (int)dataArray[3];
            Idresult = (int)dataArray[4];
            //Demand that the fields hold all components for all points
            if (Nfield < 5 + Nsp * Lenrec * (Icompl + 1))
            {
                throw new InvalidOperationException("RvElementResults.Initialize -- Invalid data -- Element results are not complete.");
            }

            FillRealAndComplex(dataArray);
        }
    }
}
