/*
 * Keeps a bindable Text property and a CodeTextBox document in step both ways. Edits in the editor
 * raise TextChanged, which copies the document text into Text. Setting Text, for example through a
 * binding, overwrites the document. The echo this causes ends because a dependency property raises
 * no change callback when it is set to the value it already has.
 */
using System;
using System.Windows;
using ICSharpCode.AvalonEdit;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Commons.Scripting.AutoCompletion.Controls
{
    public sealed class TextChangedBehavior : Behavior<CodeTextBox>
    {
        /// <summary>
        /// Binds two-way by default, so editor edits reach the binding source without setting Mode
        /// in XAML.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string),
                typeof(TextChangedBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPropertyChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                // Removing the handler first keeps it from being attached twice.
                AssociatedObject.TextChanged -= AssociatedObjectOnTextChanged;
                AssociatedObject.TextChanged += AssociatedObjectOnTextChanged;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.TextChanged -= AssociatedObjectOnTextChanged;
            }
        }
        static void OnPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var behavior = dependencyObject as TextChangedBehavior;
            if (behavior != null)
            {
                var textEditor = behavior.AssociatedObject;
                if (textEditor.Document != null)
                {
                    // Replacing the whole text can move the caret. It is put back where it was,
                    // kept within the new text.
                    var caretOffset = textEditor.CaretOffset;
                    // A null value becomes empty text.
                    textEditor.Document.Text = args.NewValue?.ToString() ?? string.Empty;
                    if (textEditor.CaretOffset != caretOffset)
                        textEditor.CaretOffset = Math.Min(caretOffset, textEditor.Document.TextLength);
                }
            }
        }
        private void AssociatedObjectOnTextChanged(object sender, EventArgs eventArgs)
        {
            var textEditor = sender as TextEditor;
            if (textEditor != null && textEditor.Document != null)
                Text = textEditor.Document.Text;
        }
    }
}
