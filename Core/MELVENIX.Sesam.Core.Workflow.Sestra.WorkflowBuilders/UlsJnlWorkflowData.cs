/*
 * Keeps the material factor, buckling support type and effective width method directives, each
 * with a flag that records whether a value has been set. The flags have private setters and become
 * true only through the matching property setter, so assigning null still counts as set.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    /// <summary>
    /// For data in the run commands other than 'sharedState'
    /// 
    /// Other kind of commands than directives may also be handled here
    /// </summary>
    public class UlsJnlWorkflowData
    {
        private MaterialFactorDirective? materialFactor;
        private BucklingSupportTypeDirective? bucklingSupportType;
        private EffectiveWidthMethodDirective? effectiveWidthMethod;

        /// <summary>
        /// Each property setter marks its flag true, so the flags are reset after the null
        /// assignments; in the opposite order, every flag would start out true.
        /// </summary>
        public UlsJnlWorkflowData()
        {
            this.MaterialFactor = null;
            this.MaterialFactorDirectiveIsAssigned = false;

            this.BucklingSupportType = null;
            this.BucklingSupportTypeDirectiveIsDefined = false;

            this.EffectiveWidthMethod = null;
            this.EffectiveWidthMethodDirectiveIsAssigned = false;
        }

        public EffectiveWidthMethodDirective? EffectiveWidthMethod
        {
            get => this.effectiveWidthMethod;
            set
            {
                this.effectiveWidthMethod = value;
                this.EffectiveWidthMethodDirectiveIsAssigned = true;
            }
        }

        public bool EffectiveWidthMethodDirectiveIsAssigned { get; private set; }

        public MaterialFactorDirective? MaterialFactor
        {
            get => this.materialFactor;
            set
            {
                this.materialFactor = value;
                this.MaterialFactorDirectiveIsAssigned = true;
            }
        }

        public bool MaterialFactorDirectiveIsAssigned { get; private set; }

        public BucklingSupportTypeDirective? BucklingSupportType
        {
            get => this.bucklingSupportType;
            set
            {
                this.bucklingSupportType = value;
                this.BucklingSupportTypeDirectiveIsDefined = true;
            }
        }

        public bool BucklingSupportTypeDirectiveIsDefined { get; private set; }
    }    
}
