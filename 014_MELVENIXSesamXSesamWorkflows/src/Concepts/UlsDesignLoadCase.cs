/*
 * UlsDesignLoadCase holds the data for one ultimate-limit-state design load case. That data is a
 * group and load-case label, a folder and file name for the load input, and a start and stop value
 * for buckling. All six serialized, scriptable setters flag their change as affecting results.
 * Nothing here relates the start and stop values to each other; they are stored as given.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    using System.Runtime.Serialization;
    using GALDALOR.Commons.ModelCore;
    using GALDALOR.Sesam.Commons.ConceptCore;

    public class UlsDesignLoadCase : WorkspaceObject
    {
        private string group;

        private string loadCase;

        private string simaFilesFolder;

        private string simaFilesName;

        private double startBuckling;

        private double stopBuckling;

        public UlsDesignLoadCase()
        {
        }

        public UlsDesignLoadCase(CompositeConcept parent, string name)
            : base(parent, name)
        {
        }

        /// <summary>
        /// Like the others below, a change to this value is flagged AffectsResults, so editing any
        /// field marks the owning results as changed.
        /// </summary>
        [DataMember]
        [Scriptable]
        public string Group
        {
            get => this.group;
            set => this.SetValue(ref this.group, value, PropertyChangedFlags.AffectsResults);
        }

        [DataMember]
        [Scriptable]
        public string LoadCase
        {
            get => this.loadCase;
            set => this.SetValue(ref this.loadCase, value, PropertyChangedFlags.AffectsResults);
        }

        [DataMember]
        [Scriptable]
        public string SimaFilesFolder
        {
            get => this.simaFilesFolder;
            set => this.SetValue(ref this.simaFilesFolder, value, PropertyChangedFlags.AffectsResults);
        }

        [DataMember]
        [Scriptable]
        public string SimaFilesName
        {
            get => this.simaFilesName;
            set => this.SetValue(ref this.simaFilesName, value, PropertyChangedFlags.AffectsResults);
        }

        /// <summary>
        /// No ordering between StartBuckling and StopBuckling is enforced here.
        /// </summary>
        [DataMember]
        [Scriptable]
        public double StartBuckling
        {
            get => this.startBuckling;
            set => this.SetValue(ref this.startBuckling, value, PropertyChangedFlags.AffectsResults);
        }

        [DataMember]
        [Scriptable]
        public double StopBuckling
        {
            get => this.stopBuckling;
            set => this.SetValue(ref this.stopBuckling, value, PropertyChangedFlags.AffectsResults);
        }
    }
}
