using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Result from fatigue check point evaluation (result of subscription on fatigue check point analysis messages).
    /// </summary>
    public class FatigueCheckPointResult
    {
        /// <summary>
        /// Fatigue check point element screening method according to the options specified by the user
        /// </summary>
        public SesamFatigueCheckPointElementMethod ElementScreeningMethod { get; set; }

        /// <summary>
        /// Indicate whether this result should be published in a NetCDF result file as for instance FEDECK_OUTPUT
        /// </summary>
        public bool PublishResults { get; set; }

        /// <summary>
        /// The fatigue check point label/name
        /// </summary>
        public string CheckPointName { get; set; } = "CheckPointNameIsNotSet";

        /// <summary>
        /// FEM internal check point id
        /// </summary>
        public int CheckPointId { get; set; }

        /// <summary>
        /// Sesam element identifier for the matching fatigure element
        /// </summary>
        public int SesamEntityId { get; set; }

        /// <summary>
        /// Top surface, bottom surface or both
        /// </summary>
        public SesamFatigueCheckPointSide FatigueCheckPointSide { get; set; }

        /// <summary>
        /// Null means the default element check on both sides is used when the check point element
        /// is created.
        /// </summary>
        public FatigueCheckPointSpecificationSestra? ElementCheckPointSpecification { get; set; }

        /// <summary>
        /// Identifier for this calculation (sent on to the logging)
        /// </summary>
        public string? RunName { get; set; }

        /// <summary>
        /// The description of the run, as given by the SDEFINE T record.
        /// </summary>
        public string? RunDescription { get; set; }

        /// <summary>
        /// The calculation type for this run
        /// </summary>
        public RunCalculationType RunCalculationType { get; set; }

        /// <summary>
        /// The length (in seconds) of the load time series - used for fatigue accumulation
        /// </summary>
        public double TimeSeriesLength { get; set; }

        /// <summary>
        /// Fatigue results from evaluation
        /// The primary array dimension determines the sector index, the secondary determines the angle within the sector:
        /// (sector 0: angle 0, angle 1, angle 2), (sector 1: angle 0, angle 1), (sector 2: angle 0, angle 1, angle 2) for a three-sector run with 3 x angles in the first and in the third sector and two in the second sector.
        /// The length of the look-up in the primary dimension is #sectors while the lengths of the secondary dimensions are the respective number of angles per sector.
        /// </summary>
        public EvaluationResult[]? ResultEvaluations { get; set; }

        /// <summary>
        /// Indicate whether this object comprises contents making up a valid result
        /// </summary>
        public bool IsValid => ResultEvaluations != null && ResultEvaluations.Length > 0;

        /// <summary>
        /// Number of angles per sector. |
        /// The length of the array defines the number of sectors.
        /// </summary>
        /// <value>defaults to one single angular sector</value>
        public int[] NumberOfAnglesPerSector { get; set; } = [1];

        /// <summary>
        /// The elementary result evaluation, rendering one damage value for each specified principal stress component - together with sector and angle index.
        /// </summary>
        public class EvaluationResult
        {
            /// <summary>
            /// The sector index (zero-based).
            /// </summary>
            /// <remarks>
            /// Sectors span a specified angular range around the local element normal (the Z axis) - see Nauticus Sectors 0..N-1 |
            /// For the total equivalent stress (usage factors only), this index defines the number of fatigue check points per element. |
            /// Index 0 is required. Index 1 is required if the element is subject to 2-sector fatigue screening methods. Index 2 is required if the element is subject to 3-sector fatigue screening methods.
            /// </remarks>
            public int SectorIndex { get; set; }

            /// <summary>
            /// The angle index (zero-based).
            /// </summary>
            /// <remarks>
            /// If the total number of angles is greater than one, an angle index >= 1 is used to indicate the angles turned within the sector. |
            /// If the total number of angles is greater than one, subsequent sectors use a higher index offset - example: First sector has 5 angles, second sector 3 angles, third sector 7 angles - then the (0-based) angle index will be given as 0..4 for angles in the first sector, 5..7 for angles in the second sector and 8..14 for the angles in the third sector.
            /// </remarks>
            public int AngleIndex { get; set; }

            /// <summary>
            /// The nominal angle rotation value in degrees.
            /// </summary>
            /// <remarks>
            /// The angle rotation is nominal because a sector is a continuous range of individual angles - the nominal rotation is given by the value passed by the user. |
            /// This value is therefore added simply for the purpose of being passed on to the stored results, so that they can be explained when used by an external system.
            /// </remarks>
            public double Angle { get; set; }

            /// <summary>
            /// The damage calculation results per angular sector.
            /// </summary>
            /// <remarks>
            /// Each angle consists of three principal stresses. |
            /// Each principal stress direction is in turn associated with one damage results for each result point of the configured check point. |
            /// As such, each sector produces a matrix of damage results with the same number of rows and columns.
            /// </remarks>
            public DamageResult[]? DamageResults { get; set; }

            /// <summary>
            /// S-N curve institution actually used for this result - examples: MELVENIX, BS
            /// </summary>
            public string? SnCurveInstitution { get; set; }

            /// <summary>
            /// Name actually used for this result - examples: CA, B, F2
            /// </summary>
            public string? SnCurveName { get; set; }
        }
    }
}
