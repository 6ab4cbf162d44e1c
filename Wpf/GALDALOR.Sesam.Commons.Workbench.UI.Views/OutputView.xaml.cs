using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for OutputView.xaml
    /// </summary>
    public partial class OutputView
    {
        /// <summary>
        /// Undo and Redo are rebound here because a read-only RichTextBox would otherwise keep its
        /// own handlers and swallow these commands before the window sees them.
        /// </summary>
        public OutputView()
        {
            InitializeComponent();

            // Forward RichTextBox standard command bindings to parent Window
            OutputRichTextBox.CommandBindings.Add(
                new CommandBinding(
                    ApplicationCommands.Undo,
                    ForwardExecuteToWindow,
                    ForwardCanExecuteToWindow));

            OutputRichTextBox.CommandBindings.Add(
                new CommandBinding(
                    ApplicationCommands.Redo,
                    ForwardExecuteToWindow,
                    ForwardCanExecuteToWindow));
        }

        /// <summary>
        /// Reports the window's CanExecute for the same command; with no window it leaves
        /// CanExecute false but still marks the event handled, so the text box's own binding never
        /// runs.
        /// </summary>
        private void ForwardCanExecuteToWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Window.GetWindow(this) is Window window)
            {
                // Passing the window as target re-routes the command from the window, where the
                // application bindings live, rather than from the text box.
                e.CanExecute = ((RoutedCommand)e.Command).CanExecute(e.Parameter, window);
            }

            // Handled is set even without a window so the routing stops at the text box in both
            // cases.
            e.Handled = true;
        }

        private void ForwardExecuteToWindow(object sender, ExecutedRoutedEventArgs e)
        {
            if (Window.GetWindow(this) is Window window)
            {
                ((RoutedCommand)e.Command).Execute(e.Parameter, window);
            }

            e.Handled = true;
        }
    }

    /// <summary>
    /// Contains attached property for OutputView to enable bindable output text.
    /// </summary>
    public static partial class OutputViewBehavior
    {
        // Single static Regex instance (OPTIMIZATION: avoid repeated compilation)
        // Matches Windows file paths with optional line numbers in various formats:
        // - Path with line numbers: file.melvenix:line 287 (colon + "line " + number)
        //                           file.melvenix:10 (colon + number)
        //                           file.melvenix(10) (parenthesis + number + closing parenthesis)
        // - Path only: file.melvenix
        // - Handles Unicode characters (æ, ø, å) in paths
        // - Negative lookbehind/lookahead ((?<! and (?!) prevent matching inside longer words, e.g. WiFiLink.exe(1)
        // Compiled regex for better performance since it's used repeatedly

        /// <summary>
        /// Regular expression pattern for matching file paths with optional line numbers.
        /// OPTIMIZATION: avoid repeated compilation - static readonly instance.
        /// </summary>
        private static readonly Regex FilePathRegex = LinkRegex();

        /// <summary>
        /// Identifies the OutputText dependency property.
        /// </summary>
        public static readonly DependencyProperty OutputTextProperty = DependencyProperty.RegisterAttached(
            "OutputText",
            typeof(string),
            typeof(OutputViewBehavior),
            new PropertyMetadata(null, OnOutputTextChanged));

        /// <summary>
        /// Identifies the AutoScrollToEnd dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoScrollToEndProperty = DependencyProperty.RegisterAttached(
            "AutoScrollToEnd",
            typeof(bool),
            typeof(OutputViewBehavior),
            new PropertyMetadata(false));

        /// <summary>
        /// Sets the value of the OutputText attached property.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">The new value.</param>
        public static void SetOutputText(DependencyObject obj, string value)
        {
            // Setting this triggers OnOutputTextChanged, which rebuilds or appends to the
            // RichTextBox document.
            obj.SetValue(OutputTextProperty, value);
        }

        /// <summary>
        /// Gets the value of the AutoScrollToEnd attached property.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>True if auto-scroll is enabled; otherwise, false.</returns>
        public static bool GetAutoScrollToEnd(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoScrollToEndProperty);
        }

        /// <summary>
        /// Sets the value of the AutoScrollToEnd attached property.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">True to enable auto-scroll; otherwise, false.</param>
        public static void SetAutoScrollToEnd(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoScrollToEndProperty, value);
        }

        /// <summary>
        /// Called when the OutputText property changes. Updates the RichTextBox document efficiently.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnOutputTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a RichTextBox gets a document; the property is ignored on any other element.
            if (d is not RichTextBox richTextBox)
            {
                return;
            }

            // A null old or new value is treated as an empty string, so the append check below
            // never sees null.
            var newText = e.NewValue as string ?? string.Empty;
            var oldText = e.OldValue as string ?? string.Empty;

            // Empty or cleared output replaces the whole document, so links from earlier text do
            // not survive a clear.
            if (string.IsNullOrEmpty(newText))
            {
                // The wide page keeps long log lines from wrapping, so the horizontal scroll bar
                // is used instead.
                richTextBox.Document = new FlowDocument { PageWidth = 10000 };
                return;
            }

            // OPTIMIZATION: Use incremental update when new text is appended
            AppendOrRebuildDocument(richTextBox, newText, oldText);

            // Update automation help text
            UpdateAutomationHelpTextFromDocument(richTextBox);

            // Auto-scroll to end
            if (GetAutoScrollToEnd(richTextBox))
            {
                // Scrolling is queued at Background priority so it runs after layout of the new
                // inlines; an immediate call would scroll to the old end.
                richTextBox.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => richTextBox.ScrollToEnd()));
            }
        }

        /// <summary>
        /// Appends new text to existing document or rebuilds if needed.
        /// </summary>
        private static void AppendOrRebuildDocument(RichTextBox richTextBox, string newText, string oldText)
        {
            // Check if new text is an append (common case during execution logging)
            if (newText.Length > oldText.Length && newText.StartsWith(oldText, StringComparison.Ordinal))
            {
                // Incremental append - only process new text
                var appendedText = newText.Substring(oldText.Length);

                // Get the last paragraph or create new one
                var lastParagraph = richTextBox.Document.Blocks.OfType<Paragraph>().LastOrDefault();

                // A rebuilt document always holds one paragraph, but a document from the
                // empty-text branch has none, so the first append creates it.
                if (lastParagraph == null)
                {
                    lastParagraph = new Paragraph();
                    richTextBox.Document.Blocks.Add(lastParagraph);
                }

                // Append new content to last paragraph
                AppendInlinesToParagraph(lastParagraph, appendedText);
            }
            else
            {
                // Complete rebuild needed (text changed in middle or deleted)
                var doc = new FlowDocument { PageWidth = 10000 };
                // The whole text goes into a single paragraph; line breaks stay inside Runs rather
                // than becoming separate paragraphs.
                var paragraph = new Paragraph();

                AppendInlinesToParagraph(paragraph, newText);
                doc.Blocks.Add(paragraph);

                richTextBox.Document = doc;
            }
        }

        /// <summary>
        /// Efficiently appends inlines to a paragraph with hyperlink detection.
        /// </summary>
        private static void AppendInlinesToParagraph(Paragraph paragraph, string text)
        {
            // In the append case only the new tail is matched, so a path split across two appends
            // is not linked as one path.
            var matches = FilePathRegex.Matches(text);
            var lastIndex = 0;

            foreach (Match match in matches)
            {
                // Add regular text before the match
                if (match.Index > lastIndex)
                {
                    // For example, matching at index 10 with lastIndex 4 copies the 6 characters
                    // at positions 4 to 9 as plain text.
                    var beforeText = text.Substring(lastIndex, match.Index - lastIndex);
                    paragraph.Inlines.Add(new Run(beforeText));
                }

                // Prioritize pathWithLine to ensure line number is included
                // Try pathWithLine first, fall back to pathOnly only if pathWithLine is empty
                var pathText = match.Groups["pathWithLine"].Success
                    ? match.Groups["pathWithLine"].Value
                    : match.Groups["pathOnly"].Value;

                // Normalize path: replace escaped double backslashes (\\) with single backslashes (\)
                // This ensures the path can be opened by the Windows shell
                var filePath = pathText.Replace("\\\\", "\\");

                // Create clickable hyperlink for file path - hide "file://" prefix
                // Display the normalized path (with single backslashes) to users
                var hyperlink = new Hyperlink(new Run(match.Value.Replace("\\\\", "\\")))
                {
                    // Each link gets its own handlers and a FilePathInfo tag; the click handler
                    // relies on that tag being present.
                    Foreground = Brushes.Blue,
                    TextDecorations = null, // No underline initially
                    Cursor = Cursors.Hand,
                    Tag = new FilePathInfo { FilePath = filePath }
                };

                // Add click handler
                hyperlink.Click += OnHyperlinkClick;

                // Add hover effect for visual feedback
                hyperlink.MouseEnter += OnHyperlinkMouseEnter;
                // Underline appears only while hovering, since TextDecorations starts out null.
                hyperlink.MouseLeave += OnHyperlinkMouseLeave;

                // lastIndex jumps past the whole match, including any line suffix, so that suffix
                // is not copied again as plain text.
                paragraph.Inlines.Add(hyperlink);
                lastIndex = match.Index + match.Length;
            }

            // Add remaining text after last match
            if (lastIndex < text.Length)
            {
                // When there are no matches, lastIndex stays 0 and the whole text becomes one Run.
                paragraph.Inlines.Add(new Run(text.Substring(lastIndex)));
            }
        }

        /// <summary>
        /// Handles hyperlink click to open a folder in Windows Explorer or open the file with its default application.
        /// </summary>
        private static void OnHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Clicks on hyperlinks without a FilePathInfo tag do nothing.
            if (sender is not Hyperlink hyperlink ||
                hyperlink.Tag is not FilePathInfo filePathInfo)
            {
                return;
            }

            // Directory.Exists is tested first so a folder opens in Explorer instead of being
            // handed to the shell as a file.
            try
            {
                var filePath = filePathInfo.FilePath;

                // Check if path is a directory - open Explorer at that location
                if (Directory.Exists(filePath))
                {
                    // The path is quoted so Explorer receives paths that contain spaces as a
                    // single argument.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = "\"" + filePath + "\"",
                        UseShellExecute = true
                    });
                }
                else if (File.Exists(filePath))
                {
                    // Open the file itself (Windows will use the default application)
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = filePath,
                        UseShellExecute = true
                    });
                }
            }
            catch (Exception)
            {
                // Silently ignore errors when trying to open the file/folder
                // The path might not exist anymore or the user doesn't have permission
            }
        }

        /// <summary>
        /// Handles mouse enter on hyperlink to show underline.
        /// </summary>
        private static void OnHyperlinkMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Hyperlink hyperlink)
            {
                hyperlink.TextDecorations = TextDecorations.Underline;
            }
        }

        /// <summary>
        /// Handles mouse leave on hyperlink to remove underline.
        /// </summary>
        private static void OnHyperlinkMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Hyperlink hyperlink)
            {
                hyperlink.TextDecorations = null;
            }
        }

        /// <summary>
        /// Updates the AutomationProperties.HelpText from the RichTextBox document.
        /// </summary>
        /// <param name="richTextBox">The RichTextBox to extract text from.</param>
        private static void UpdateAutomationHelpTextFromDocument(this RichTextBox richTextBox)
        {
            // The null check matters because this is an extension method and can be called on a
            // null receiver.
            if (richTextBox == null)
            {
                return;
            }

            // Help text holds the document's full plain text and is recomputed on every change, so
            // its cost grows with the log length.
            var text = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text ?? string.Empty;
            AutomationProperties.SetHelpText(richTextBox, text);
        }

        /// <summary>
        /// pathWithLine is tried first and requires a line suffix, so "C:\a\b.cs:12" links with the
        /// suffix; pathOnly also requires that no word character follows the extension.
        /// </summary>
        [GeneratedRegex(@"(?<![a-zA-Z0-9_])(?:(?<pathWithLine>[a-zA-Z]:\\(?:[^:\\<>|?\r\n""""',]+\\)*[^:\\<>|?\r\n""""'\s,]*\.[a-zA-Z0-9]+)(?::line\s+(?<line>\d+)|:(?<line2>\d+)|\((?<line3>\d+)\))|(?<pathOnly>[a-zA-Z]:\\(?:[^:\\<>|?\r\n""""',]+\\)*[^:\\<>|?\r\n""""'\s,]*\.[a-zA-Z0-9]+)(?![a-zA-Z0-9_]))", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
        private static partial Regex LinkRegex();

        /// <summary>
        /// Stores file path information for hyperlinks.
        /// </summary>
        private class FilePathInfo
        {
            /// <summary>
            /// Gets the file path.
            /// </summary>
            public string FilePath { get; init; }
        }
    }
}
