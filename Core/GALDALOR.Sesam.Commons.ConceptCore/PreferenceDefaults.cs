using OBBEBEX.One.Geometry;
using System;
using System.IO;
using System.Reflection;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Default values for preference items.
    /// This is to avoid hard-coding defaults in UI code.
    /// </summary>
    public static class PreferenceDefaults
    {
        public const string AddInsFolder = "AddIns";
        public const double BrowserIndentation = 16; // Pixels
        public const int ConceptMenuMaximumAddConceptItems = 6;
        public const string HomePageUri = "http://www.software-home.example/software";
        public const string InputUnitsFolder = "InputUnits";
        public const string LocalizationCulture = "en-GB";
        public const string OutputViewFontFamily = "Courier New";
        public const double OutputViewFontSize = 12;
        public const bool RenameNewConcepts = false;
        public const bool ShellWindowIsAlwaysOnTop = false;
        #region CSV preferences
        public const Culture CsvCultureLocal = Culture.Local;
        #endregion
        // Defaults for copying concept to/from clipboard
        public const SerializationFormat ClipboardSerializationFormat = SerializationFormat.XML;
        public const double ShellWindowScale = 1;
        public const string ShellWindowState = "Normal";
        public const bool ShowAddFilteringFolder = false;
        public const bool ShowConceptMenuOpenCommandShell = false;
        public const string DefaultWorkspacesFolderName = "MELVENIX\\Workspaces\\HydroD";
        public const string TemplatesFolder = "Templates";
        public const string DefaultReportTemplateFile = "DefaultReportTemplate.docx";
        #region Values output format
        /// <summary>
        /// Values at or above this magnitude, or below ShowScientificNotationLessThan, are shown in
        /// scientific notation.
        /// </summary>
        public const double ShowScientificNotationGreaterThanOrEqualTo = 100000;
        public const double ShowScientificNotationLessThan = 0.1;
        public const int NumberOfDigits = 5;
        public const int NumberOfDigitsForScripting = 10;
        #endregion

        /// <summary>
        /// The default camera position.
        /// </summary>
        public static Point3D DefaultCameraPosition { get { return new Point3D(240, -120, 80); } }

        /// <summary>
        /// Default field of view in degrees.
        /// </summary>
        public static double DefaultFieldOfView { get { return 45; } }

        /// <summary>
        /// The default look direction.
        /// </summary>
        public static Vector3D DefaultLookDirection { get { return new Point3D() - DefaultCameraPosition; } }

        /// <summary>
        /// Default width of view in orthographic projection mode.
        /// </summary>
        public static double DefaultOrthographicWidth { get { return 100; } }

        /// <summary>
        /// Gets the default application workspace folder.
        /// </summary>
        /// When the current directory is the application folder, the workspaces folder at the root of the system drive is returned.
        /// Otherwise it will return the current directory.
        /// <value>
        /// The default workspace folder.
        /// </value>
        public static string DefaultWorkspaceFolder
        {
            // Evaluated on every read, so a later change of current directory changes the result.
            get
            {
                var currentDirectory = Directory.GetCurrentDirectory();
                var appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Case-insensitive match because Windows paths differ only by letter case. A null
                // assembly directory skips straight to the current directory.
                if (appPath != null && appPath.Equals(currentDirectory, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Example: with the system directory on drive C, this gives the workspaces
                    // folder under the root of C rather than under the application folder.
                    return Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), DefaultWorkspacesFolderName);
                }

                return currentDirectory;
            }
        }

        /// <summary>
        /// The default up direction.
        /// </summary>
        public static Vector3D DefaultUpDirection { get { return new Vector3D(0, 0, 1); } }

        /// <summary>
        /// Gets the number of threads used for local progam execution.
        /// </summary>
        /// <value>
        /// The number of local execution threads.
        /// </value>
        public static int NumberOfLocalExecutionThreads
        {
            get
            {
                // Use one less than the number of processors (not less than 1), leaving one available for running UI
                int numberOfProcessors = Environment.ProcessorCount;
                // Example: 8 processors give 7 threads; 1 processor still gives 1, so the result
                // is never zero.
                return (numberOfProcessors > 1 ? numberOfProcessors - 1 : 1);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show output view when updated].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show output view when updated]; otherwise, <c>false</c>.
        /// </value>
        public static bool ShowOutputViewWhenUpdated { get { return true; } }
    }
}
