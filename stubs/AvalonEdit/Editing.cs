// Stand-in for AvalonEdit's editing surface (see AvalonEdit.csproj), written from its callers.
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
    public sealed class Selection
    {
        private readonly TextArea textArea;

        internal Selection(TextArea textArea) { this.textArea = textArea; }

        public bool IsEmpty => textArea.SelectionLength == 0;

        public void ReplaceSelectionWithText(string newText)
        {
            var start = textArea.SelectionStart;
            textArea.Document.Replace(start, textArea.SelectionLength, newText);
            textArea.CaretIndex = start + newText.Length;
        }
    }

    /// <summary>The text surface: a TextBox kept in step with its TextDocument.</summary>
    public class TextArea : TextBox
    {
        private TextDocument document;
        private bool syncing;

        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Selection = new Selection(this);
            Document = new TextDocument();
        }

        public event TextCompositionEventHandler TextEntering;
        public event TextCompositionEventHandler TextEntered;

        public Selection Selection { get; }

        public TextDocument Document
        {
            get => document;
            set
            {
                if (document != null) document.TextChanged -= DocumentTextChanged;
                document = value;
                if (document != null) document.TextChanged += DocumentTextChanged;
                DocumentTextChanged(this, EventArgs.Empty);
            }
        }

        private void DocumentTextChanged(object sender, EventArgs e)
        {
            if (syncing || document == null) return;
            syncing = true;
            Text = document.Text;
            syncing = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!syncing && document != null)
            {
                syncing = true;
                document.Text = Text;
                syncing = false;
            }
            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            TextEntering?.Invoke(this, e);
            base.OnPreviewTextInput(e);
            if (!e.Handled)
            {
                // TextEntered is raised later through the dispatcher in this stub; AvalonEdit
                // raises it right after the typed text has been inserted.
                Dispatcher.BeginInvoke(new Action(() => TextEntered?.Invoke(this, e)), System.Windows.Threading.DispatcherPriority.Input);
            }
        }
    }
}
