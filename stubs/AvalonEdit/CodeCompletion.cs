// Stand-in for AvalonEdit's completion pop-up (see AvalonEdit.csproj), written from its callers.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    /// <summary>The list of a completion window; the chosen item completes the text on insertion.</summary>
    public class CompletionList : ListBox
    {
        public CompletionList()
        {
            ItemsSource = CompletionData;
            DisplayMemberPath = nameof(ICompletionData.Content);
        }

        public event EventHandler InsertionRequested;

        public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();

        /// <summary>Selects the first item starting with the text (case-insensitive).</summary>
        public void SelectItem(string text)
        {
            // Nothing is filtered out of the list here; AvalonEdit's SelectItem by default hides
            // the items that do not match the text and ranks the matches by how well they fit.
            SelectedItem = CompletionData.FirstOrDefault(d => d.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase));
            if (SelectedItem != null) ScrollIntoView(SelectedItem);
        }

        public void RequestInsertion(EventArgs e) => InsertionRequested?.Invoke(this, e);

        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e) => RequestInsertion(e);
    }

    /// <summary>A pop-up window below the caret; the text from StartOffset to the caret is replaced on insertion.</summary>
    public class CompletionWindow : Window
    {
        /// <summary>
        /// Keys typed in the text area are not passed on to the list in this stub, so Enter, Tab
        /// and the arrow keys do not move through or insert items as in AvalonEdit; only a
        /// double-click or RequestInsertion inserts.
        /// </summary>
        public CompletionWindow(TextArea textArea)
        {
            TextArea = textArea;
            StartOffset = EndOffset = textArea.CaretIndex;
            WindowStyle = WindowStyle.None;
            ShowActivated = false;
            ShowInTaskbar = false;
            Owner = Window.GetWindow(textArea);
            var caret = textArea.GetRectFromCharacterIndex(textArea.CaretIndex);
            var position = textArea.PointToScreen(caret.BottomLeft);
            Left = position.X;
            Top = position.Y;
            Content = CompletionList;
            CompletionList.InsertionRequested += (s, e) =>
            {
                if (CompletionList.SelectedItem is ICompletionData data)
                {
                    EndOffset = textArea.CaretIndex;
                    data.Complete(textArea, new TextSegment { Offset = StartOffset, Length = EndOffset - StartOffset }, e);
                }
                Close();
            };
            textArea.SelectionChanged += (s, e) =>
            {
                if (CloseWhenCaretAtBeginning && IsLoaded && textArea.CaretIndex < StartOffset) Close();
            };
        }

        public TextArea TextArea { get; }
        public CompletionList CompletionList { get; } = new CompletionList();
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public bool CloseWhenCaretAtBeginning { get; set; }
    }
}
