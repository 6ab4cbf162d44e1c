namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;
    using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
    using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

    /// <summary>
    /// Input record supplied to <see cref="MemberCheckGrpcNode"/> messages.
    /// </summary>
    public readonly struct MemberCheckGrpcInput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberCheckGrpcInput"/> struct.
        /// </summary>
        public MemberCheckGrpcInput(
            CodeOfPracticeDirective codeOfPracticeDirective,
            BeamSplitDirective? beamSplitDirective,
            OpenFile? fileOpenDirective,
            string? codeCheckDataFilePath)
        {
            // The struct stores any null code of practice as given; the property type allows null.
            this.CodeOfPracticeDirective = codeOfPracticeDirective;
            this.BeamSplitDirective = beamSplitDirective;
            this.FileOpenDirective = fileOpenDirective;
            // A missing data file path becomes an empty string, so consumers of the request never
            // see null.
            this.CodeCheckDataFilePath = codeCheckDataFilePath ?? string.Empty;
        }

        /// <summary>
        /// Gets the code of practice directive.
        /// </summary>
        public CodeOfPracticeDirective? CodeOfPracticeDirective { get; }

        /// <summary>
        /// Gets the beam split directive.
        /// </summary>
        public BeamSplitDirective? BeamSplitDirective { get; }

        /// <summary>
        /// Gets the parsed file-open directive.
        /// </summary>
        public OpenFile? FileOpenDirective { get; }

        /// <summary>
        /// Gets the CodeCheckdata file path.
        /// </summary>
        public string CodeCheckDataFilePath { get; }
    }
}
