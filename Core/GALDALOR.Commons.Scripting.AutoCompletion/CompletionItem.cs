/*
 * Holds one completion entry: the text to insert, a description and a kind.
 */
namespace GALDALOR.Commons.Scripting.AutoCompletion
{
    /// <summary>
    /// Values come from parsing SymbolType names case-insensitively, so renaming a member changes
    /// which symbols map.
    /// </summary>
    public enum CompletionItemType
    {
        Namespace,
        Type,
        Property,
        Field,
        Method,
        Variable,
        Keyword,
        Constructor
    }

    public class CompletionItem
    {
        public string Description { get; set; }
        public string Text { get; set; }
        public CompletionItemType Type { get; set; }
    }
}
