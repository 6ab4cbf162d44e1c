using MELVENIX.Sesam.CodeCheck.Plates;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Method of yield stress check.
    /// </summary>
    public enum YieldStressType
    {
        VonMises,
        Axial,
        /// <summary>
        /// Invalid marks an unrecognised or unset yield check method.
        /// </summary>
        Invalid
    }
}
