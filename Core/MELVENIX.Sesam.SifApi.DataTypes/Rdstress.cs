using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Card to specify which stress components are to be recorded when writing Rvstress cards.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   CmpDefNum = {CmpDefNum}   NumStrCmp = {NumStrCmp}   S_1 = {Icomp[0]}   S_2 = {Icomp[1]}   S_3 = {Icomp[2]}")]
    public class Rdstress : RdElementResults
    {
        /// <summary>
        /// Constructor to retrive an Rdstress card from a double array.<para/>
        /// SIF style constructor.
        /// </summary>
        /// <param name="dataArray">An array of doubles, where 4 or more of the entries contain the data of this instance.</param>
        public Rdstress(double[] dataArray) : base(DataDeckTypes.RDSTRESS)
        {
            InitializeRdstress(dataArray);
        }

        /// <summary>
        /// C# style constructor.
        /// </summary>
        public Rdstress() : base(DataDeckTypes.RDSTRESS)
        {
        }

        /// <summary>
        /// A constructor that initializes an instance of Rdstress with a edited types name.<para/>
        /// This constructor is intendid for ITasks that implements gives a new type to a structured Rdstress.UPF or Rdstrain.UPF file.
        /// </summary>
        /// <param name="name">The identifier of the type that inherated from Rdstress or Rdstrain.</param>
        public Rdstress(string name) : base(name)
        {
        }

        /// <summary>
        /// An array filled with CoreDefinitions.RdstressCompRef values, that specifieds which of the available stress component codes to print.
        /// </summary>
        public CoreDefinitions.RdstressCompRef[] Icomp { get; set; }

        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array, where 4 or more of the entries contain the data of this instance.</param>
        public override void Initialize(double[] dataArray)
        {
            InitializeRdstress(dataArray);
        }

        /// <summary>
        /// Initialize all properties from a double array.<para/>
        /// SIF style of intializing.
        /// </summary>
        /// <param name="dataArray">A double array, where 4 or more of the entries contain the data of this instance.</param>
        public override void InitializeSif(double[] dataArray)
        {
            InitializeRdstress(dataArray);
        }

        /// <summary>
        /// Update all properties from the actual data.
        /// </summary>
        public override void FinishProperties()
        {
            // This round-trips through the stored LF data, so the properties are rebuilt from what
            // SetLfData last held. Edits to the properties that were never pushed with
            // FinishDataType are lost.
            InitializeRdstress(GetLfData());
        }

        /// <summary>
        /// Updates data on basis of properties.
        /// </summary>
        public override void FinishDataType()
        {
            // Nfield is recomputed from NumStrCmp here rather than trusted. For example, 4
            // components give Nfield = 7.
            Nfield = GetNfield();
            double[] rdstress = new double[Nfield];
            rdstress[0] = Nfield;
            rdstress[1] = CmpDefNum;
            rdstress[2] = NumStrCmp;
            for (int comp = 0; comp < NumStrCmp; comp++)
            {
                rdstress[3 + comp] = (int)Icomp[comp];
            }
            SetLfData(rdstress);
        }

        /// <summary>
        /// Create an rdstress-card from a number of stress components definition ICOMP (CoreDefinitions.RdstressCompRef).
        /// </summary>
        /// <param name="cmpDefNum">Result component definition number (this rdstress card).</param>
        /// <param name="stressComponentSpecification">Array of RdstressCompRef defining the subset to be printed.</param>
        /// <param name="rdstressArray">The resulting Rdstress array.</param>
        public static void CreateRdstressArray(
            int cmpDefNum,
            CoreDefinitions.RdstressCompRef[] stressComponentSpecification,
            out double[] rdstressArray)
        {
            // The layout is the header fields Nfield, cmpDefNum and the count, followed by one
            // code per component. An empty specification yields the 3-field array [3, cmpDefNum,
            // 0].
            int nfield = 3 + stressComponentSpecification.Length;

            var rdstress = new List<double> { nfield, cmpDefNum, stressComponentSpecification.Length };

            foreach (CoreDefinitions.RdstressCompRef cmp in stressComponentSpecification)
            {
                rdstress.Add((int)cmp);
            }

            // Nfield is overwritten with the actual element count, so it always equals the array
            // length even if the header computation above drifts.
            rdstress[0] = rdstress.Count;
            rdstressArray = rdstress.ToArray();
        }

        private void InitializeRdstress(double[] dataArray)
        {
            // The raw array is kept before the parse so that GetLfData returns the exact input.
            // FinishProperties relies on this.
            SetLfData(dataArray);
            Nfield = (int)dataArray[0];
            CmpDefNum = (int)dataArray[1];
            NumStrCmp = (int)dataArray[2];
            Icomp = new CoreDefinitions.RdstressCompRef[NumStrCmp];
            for (int comp = 0; comp < NumStrCmp; comp++)
            {
                Icomp[comp] = (CoreDefinitions.RdstressCompRef)(int)dataArray[3 + comp];
            }
        }

        private int GetNfield()
        {
            return 3 + NumStrCmp;
        }

    } 
}
