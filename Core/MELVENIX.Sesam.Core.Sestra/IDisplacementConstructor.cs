/*
 * Contract for running a displacement reconstruction from a ReconstructionInput.
 */
namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IDisplacementConstructor
    {
        void RunConstructor(ReconstructionInput input);
    }
}
