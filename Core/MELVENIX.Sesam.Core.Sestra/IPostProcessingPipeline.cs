/*
 * Takes any object pushed into a post-processing stage.
 */
namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IPostProcessingPipeline
    {
        void Push(object input);
    }
}
