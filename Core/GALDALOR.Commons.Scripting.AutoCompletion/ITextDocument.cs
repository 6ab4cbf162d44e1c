/*
 * Lets a text source report the completion context found at a character offset.
 */
namespace GALDALOR.Commons.Scripting.AutoCompletion
{
    public interface ITextDocument
    {
        bool TryGetCompletionContext(int offset, out CompletionContext completionContext);
    }
}
