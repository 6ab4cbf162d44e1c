// Stand-in for AvalonEdit's document model (see AvalonEdit.csproj), written from its callers.
namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public sealed class TextSegment : ISegment
    {
        public int Offset { get; set; }
        public int Length { get; set; }
        public int EndOffset => Offset + Length;
    }

    public sealed class UndoStack
    {
        public int SizeLimit { get; set; } = int.MaxValue;
    }

    /// <summary>The editor's text; every change raises TextChanged.</summary>
    public sealed class TextDocument
    {
        private string text = string.Empty;

        public TextDocument() { }
        public TextDocument(string initialText) { text = initialText ?? string.Empty; }

        public event EventHandler TextChanged;

        public UndoStack UndoStack { get; } = new UndoStack();

        public string Text
        {
            get => text;
            set
            {
                // Null becomes empty text here, unlike AvalonEdit, which throws
                // ArgumentNullException; edits are also not recorded on UndoStack, whereas
                // AvalonEdit's document records each change for undo.
                value ??= string.Empty;
                if (value == text) return;
                text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => text.Length;

        public char GetCharAt(int offset) => text[offset];

        public string GetText(int offset, int length) => text.Substring(offset, length);

        public void Insert(int offset, string insertText) => Replace(offset, 0, insertText);

        public void Replace(ISegment segment, string replacement) => Replace(segment.Offset, segment.Length, replacement);

        public void Replace(int offset, int length, string replacement) =>
            Text = text.Substring(0, offset) + replacement + text.Substring(offset + length);
    }
}
