/*
 * One entry of the completion popup: a text with description, priority and optional icon, which
 * replaces the popup's segment when chosen.
 */
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Document;

namespace GALDALOR.Commons.Scripting.AutoCompletion.Controls
{
    public class CompletionData : ICompletionData
    {
        /// <summary>
        /// Content caused by conflit on ICompletionData
        /// </summary>
        object content;

        public CompletionData(string text, string description, double priority)
        {
            Text = text;
            Description = description;
            Priority = priority;
        }

        /// <summary>
        /// Falls back to Text until Content is assigned, so the list shows the plain text by
        /// default.
        /// </summary>
        public object Content
        {
            get { return content ?? Text; }
            set { content = value; }
        }
        public object Description { get; private set; }
        public ImageSource Image { get; set; }
        public double Priority { get; set; }
        public string Text { get; private set; }
        /// <summary>
        /// In CodeTextBox the segment starts before the typed trigger word, so the partial word is
        /// replaced by the full Text rather than added to.
        /// </summary>
        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, Text);
        }
    }
}
