// Stand-in for AvalonEdit's TextEditor control (see AvalonEdit.csproj), written from its callers.
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextEditor),
                new PropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.IsReadOnly = (bool)e.NewValue));

        public TextEditor()
        {
            TextArea = new TextArea();
            Content = TextArea;
            TextArea.Document.TextChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get => TextArea.Document;
            // A null document makes this setter throw in this stub; AvalonEdit's editor accepts a
            // null Document.
            set
            {
                TextArea.Document = value;
                value.TextChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Text
        {
            get => Document.Text;
            set => Document.Text = value;
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public int CaretOffset
        {
            get => TextArea.CaretIndex;
            set => TextArea.CaretIndex = value;
        }

        public void Copy() => TextArea.Copy();

        public void ScrollToEnd() => TextArea.ScrollToEnd();
    }
}
