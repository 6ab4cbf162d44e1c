using System;
using System.Xml.Serialization;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    public partial class DesignLoadCase
    {
        private bool _Selected;
        private string _Name;
        private string _CoupledAnalysisFolder;
        private string _CoupledAnalysisFileName;
        private Nullable<double> _EnvironmentalLoadFactor;
        private Nullable<double> _PermanentLoadFactor;
        private double _StartTime;
        private double _StopTime;
        private Nullable<double> _ProbabilityOccurrence;

        [XmlElement("SimaBladedFolder")]
        [System.Runtime.Serialization.DataMember(IsRequired = false, Name = "SimaBladedFolder", EmitDefaultValue = false)]
        public string LegacySimaBladedFolder { get; set; }

        [XmlElement("SimaBladedFileName")]
        [System.Runtime.Serialization.DataMember(IsRequired = false, Name = "SimaBladedFileName", EmitDefaultValue = false)]
        public string LegacySimaBladedFileName { get; set; }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public bool Selected
        {
            get
            {
                return _Selected;
            }

            set
            {
                SetValue(ref _Selected, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(Selected));
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                SetValue(ref _Name, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(Name));
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [GALDALOR.Commons.ModelCore.Scriptable(false)]
        [OBBEBEX.Sigma.ApplicationCore.DataAnnotations.SkipInjection]
        public string SimaBladedFolder
        {
            get
            {
                Console.WriteLine("SimaBladedFolder is deprecated. Command is changed to CoupledAnalysisFolder.\n");
                return CoupledAnalysisFolder;
            }

            set
            {
                Console.WriteLine("SimaBladedFolder is deprecated. Command is changed to CoupledAnalysisFolder.\n");
                CoupledAnalysisFolder = value;
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public string CoupledAnalysisFolder
        {
            get
            {
                return _CoupledAnalysisFolder;
            }

            set
            {
                var relativePath = GetRelativePath(value, GetWorkspace()?.GetPhysicalPath());
                SetValue(ref _CoupledAnalysisFolder, relativePath, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(CoupledAnalysisFolder));
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [GALDALOR.Commons.ModelCore.Scriptable(false)]
        [OBBEBEX.Sigma.ApplicationCore.DataAnnotations.SkipInjection]
        public string SimaBladedFileName
        {
            get
            {
                Console.WriteLine("SimaBladedFileName is deprecated. Command is changed to CoupledAnalysisFileName.\n");
                return CoupledAnalysisFileName;
            }

            set
            {
                Console.WriteLine("SimaBladedFileName is deprecated. Command is changed to CoupledAnalysisFileName.\n");
                CoupledAnalysisFileName = value;
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public string CoupledAnalysisFileName
        {
            get
            {
                return _CoupledAnalysisFileName;
            }

            set
            {
                SetValue(ref _CoupledAnalysisFileName, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(CoupledAnalysisFileName));
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public Nullable<double> EnvironmentalLoadFactor
        {
            get
            {
                return _EnvironmentalLoadFactor;
            }

            set
            {
                SetValue(ref _EnvironmentalLoadFactor, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(EnvironmentalLoadFactor));
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public Nullable<double> PermanentLoadFactor
        {
            get
            {
                return _PermanentLoadFactor;
            }

            set
            {
                SetValue(ref _PermanentLoadFactor, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(PermanentLoadFactor));
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public double StartTime
        {
            get
            {
                return _StartTime;
            }

            set
            {
                SetValue(ref _StartTime, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(StartTime));
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public double StopTime
        {
            get
            {
                return _StopTime;
            }

            set
            {
                SetValue(ref _StopTime, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(StopTime));
            }
        }

        [System.Runtime.Serialization.DataMember]
        [GALDALOR.Commons.ModelCore.Scriptable(true)]
        public Nullable<double> ProbabilityOccurrence
        {
            get
            {
                return _ProbabilityOccurrence;
            }

            set
            {
                SetValue(ref _ProbabilityOccurrence, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Changed, nameof(ProbabilityOccurrence));
            }
        }
    }
}
