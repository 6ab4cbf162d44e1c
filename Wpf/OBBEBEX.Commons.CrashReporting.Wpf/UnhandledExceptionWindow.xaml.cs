using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    /// <summary>
    ///     Interaction logic for UnhandledExceptionWindow.xaml
    /// </summary>
    public partial class UnhandledExceptionWindow
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="UnhandledExceptionWindow" /> class.
        /// </summary>
        public UnhandledExceptionWindow()
        {
            InitializeComponent();
            var entryAssembly = Assembly.GetEntryAssembly();
            // Requires a managed entry assembly; if GetEntryAssembly returned null, this line
            // would throw.
            var fvi = FileVersionInfo.GetVersionInfo(entryAssembly.Location);
            Title = fvi.ProductName;
            ErrorTitle = "An exception occurred. We have collected the following information:";
            Question = "Do you want to continue?";
            // Binds the XAML to this window's own properties. They raise no change notification,
            // so ErrorInfo and ErrorReportPath must be set before the window is shown, as the
            // handler does.
            DataContext = this;
        }

        /// <summary>
        ///     Gets or sets the information to show about the error.
        /// </summary>
        /// <value>The information.</value>
        public string ErrorInfo { get; set; }

        /// <summary>
        ///     Gets or sets the error report path.
        /// </summary>
        /// <value>The error report path.</value>
        public string ErrorReportPath { get; set; }

        /// <summary>
        ///     Gets or sets the error title.
        /// </summary>
        /// <value>The error title.</value>
        public string ErrorTitle { get; set; }

        /// <summary>
        ///     Gets or sets the question.
        /// </summary>
        /// <value>The question.</value>
        public string Question { get; set; }

        /// <summary>
        /// False keeps the application running in UnhandledExceptionHandler.Handle.
        /// </summary>
        private void ContinueClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// True makes the handler shut the application down.
        /// </summary>
        private void ExitClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ShowReportClick(object sender, RoutedEventArgs e)
        {
            // UseShellExecute opens the report with the program associated with its file type,
            // instead of starting the path as an executable.
            if (!File.Exists(ErrorReportPath))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(ErrorReportPath) { UseShellExecute = true });
        }
    }
}
