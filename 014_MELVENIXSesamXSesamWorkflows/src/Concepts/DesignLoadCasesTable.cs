/*
 * Holds the design load cases for an analysis and records how they are entered: either pasted in
 * with a chosen column count, or imported from a file. The InputSource setting drives two derived
 * flags, which enable either NumberOfColumns or DlcInputFile. After deserialization, each loaded
 * case goes through MigrateLegacyProperties, which moves values stored under the old SimaBladed
 * names into the coupled-analysis fields. Any change to the case list requests an update of this
 * concept.
 */
using System.Runtime.Serialization;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    /// <summary>
    /// Overview of all DLCs and the method used to read/update the DLC information.
    /// </summary>
    [RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
    public class DesignLoadCasesTable : Concept
    {
        private BulkRelationalList<DesignLoadCase> designLoadCases;
        private DlcInputSource _InputSource;
        private int _NumberOfColumns = 1;
        private string _DlcInputFile = "";

        // Default constructor used by dependency injection
        public DesignLoadCasesTable()
        {
        }

        // Constructor used when creating a new instance in code.
        public DesignLoadCasesTable(CompositeConcept parent, string name) : base(parent, name)
        {
        }

        /// <summary>
        /// Runs after the base class has restored state. The list getter creates the collection if
        /// none was deserialized, so this loop also works on an empty table.
        /// </summary>
        protected override void OnDeserialized()
        {
            base.OnDeserialized();
            foreach (var dlc in DesignLoadCases)
            {
                dlc.MigrateLegacyProperties();
            }
        }

        /// <summary>
        /// These two flags are complements: exactly one is true for any InputSource, so only one of
        /// NumberOfColumns and DlcInputFile is enabled at a time.
        /// </summary>
        public bool UserShallEnterNumberOfColumns => InputSource == DlcInputSource.CopyPaste;

        public bool DlcImportFromFile => InputSource != DlcInputSource.CopyPaste;

        [DataMember]
        [Scriptable(true)]
        public DlcInputSource InputSource
        {
            get
            {
                return _InputSource;
            }

            set
            {
                // The dependent flags are re-announced only when SetValue reports a real change.
                if (SetValue(ref _InputSource, value, PropertyChangedFlags.Changed, nameof(InputSource)))
                {
                    RaisePropertyChanged(nameof(UserShallEnterNumberOfColumns));
                    RaisePropertyChanged(nameof(DlcImportFromFile));
                }
            }
        }

        [DataMember]
        [EnableBy(nameof(UserShallEnterNumberOfColumns))]
        [Scriptable(true)]
        public int NumberOfColumns
        {
            get
            {
                return _NumberOfColumns;
            }

            set
            {
                SetValue(ref _NumberOfColumns, value, PropertyChangedFlags.Changed, nameof(NumberOfColumns));
            }
        }

        [DataMember]
        [EnableBy(nameof(DlcImportFromFile))]
        [InputFilePath(null, "All files|*.XML;*.XLS;*XLSX")]
        [Scriptable(true)]
        public string DlcInputFile
        {
            get
            {
                return _DlcInputFile;
            }

            set
            {
                SetValue(ref _DlcInputFile, value, PropertyChangedFlags.Changed, nameof(DlcInputFile));
            }
        }

        [DataMember]
        [Scriptable(true)]
        [LargeCollection]
        public BulkRelationalList<DesignLoadCase> DesignLoadCases
        {
            get
            {
                // The list is created on first access and subscribed only then, so repeated reads
                // never add duplicate CollectionChanged handlers.
                if (designLoadCases == null)
                {
                    designLoadCases = new BulkRelationalList<DesignLoadCase>(this, nameof(DesignLoadCases));
                    designLoadCases.CollectionChanged += (sender, args) => RequestUpdate();
                }
                return designLoadCases;
            }
        }
    }
}
