/*
 * Converts a provider's completion item into a popup entry, always with priority 0 and an icon
 * chosen by the item's type.
 */
namespace GALDALOR.Commons.Scripting.AutoCompletion.Controls
{
    public static class CompletionDataHelper
    {
        public static CompletionData CreateCompletionData(CompletionItem completionItem)
        {
            return new CompletionData(completionItem.Text, completionItem.Description, 0) { Image = CompletionImageHelper.GetImage(completionItem.Type) };
        }
    }
}
