using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Logger;
using System.IO;
using System.Reflection;
using System.Windows;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.File
{
    /// <summary>
    /// These methods show MessageWindow prompts, so they have to run on the UI thread.
    /// </summary>
    public static class WindowsFileUtils
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Upload custom templates for wam / sml / bfs as input file with &lt;file...&gt; tag and update unds-file   
        /// </summary>
        /// <param name="sourceFullPath">WIM folder for current project and associated template</param>
        /// <param name="targetFullPath">Sesam SWIM folder</param>
        public static void ReplaceTargetFileWithSourceFile(string sourceFullPath, string targetFullPath, double windowScalingFactor)
        {
            // Missing paths are ignored without logging.
            if (string.IsNullOrEmpty(sourceFullPath) || string.IsNullOrEmpty(targetFullPath))
                return;

            if (Log.IsDebugEnabled)
                Log.Debug($"{"ReplaceTargetFileWithSourceFile"}, Source: '{sourceFullPath.ToUpperInvariant()}' => Target: '{targetFullPath.ToUpperInvariant()}'");

            try
            {
                //if no update is needed then another concurrent process will have updated this file just moments ago..
                if (sourceFullPath.Is(targetFullPath))
                    return;

                // The two-argument File.Copy refuses an existing target, so an OK answer deletes
                // the target first.
                if (System.IO.File.Exists(targetFullPath))
                {
                    var messageWindow = new MessageWindow.MessageWindow(
                            $"The file ({targetFullPath}) already exists.{System.Environment.NewLine}Overwrite?",
                            "File exists",
                            MessageBoxButton.OKCancel, windowScalingFactor);
                    messageWindow.ShowDialog();
                    if (messageWindow.Result == MessageBoxResult.OK)
                        System.IO.File.Delete(targetFullPath);
                }

                // Creates the target folder when copying there for the first time.
                FileUtils.EnsureDirectoryExists(Directory.GetParent(targetFullPath).ToString());
                System.IO.File.Copy(sourceFullPath, targetFullPath);

            }
            catch (System.Exception ex)
            {
                // Failures are logged and not rethrown, so callers get no sign that the copy did
                // not happen.
                Log.Error("Exception in:ReplaceTargetFileWithSourceFile => ", ex);
            }
        }

        /// <summary>
        /// Claim lock on selected WIM / SWIM folder
        /// </summary>
        public static bool ClaimProject(string selectedFolder, bool isDosMode, double windowScaleFactor)
        {
            // Returns false without any prompt when the folder is empty or does not exist.
            if (string.IsNullOrEmpty(selectedFolder))
                return false;

            if(!FileUtils.DirectoryExists(selectedFolder))
                return false;

            // The current project folder is already owned by Everyone? then return
            if (FileUtils.TakeAccessControlOfCurrentProjectFolder(selectedFolder))
                return true;

            // Take control over WIM folder already taken by Everyone ?
            if (AskUserToClaimProject(isDosMode, windowScaleFactor))
                return FileUtils.ForceTakeAccessControlOfCurrentProjectFolder(selectedFolder);

            // A declined prompt leaves the lock where it was.
            return false;
        }

        /// <summary>
        /// Ask user to claim ID / territory / swim folder ?
        /// </summary>
        /// <param name="isDosMode">Dos mode always return true</param>
        public static bool AskUserToClaimProject(bool isDosMode, double windowScaleFactor)
        {
            // When isDosMode is set, no dialog is shown and the lock is always taken.
            if (isDosMode)
                return true;

            var window = new MessageWindow.MessageWindow(
                "This project is locked for writing by another instance of Sesam Wind Manager." + System.Environment.NewLine +
                "Do you want to take control?",
                "Warning",
                MessageBoxButton.OKCancel,
                windowScaleFactor);

            window.ShowDialog();

            // Only an explicit OK counts. Cancel, closing the window and the auto-close timeout
            // all decline.
            return MessageBoxResult.OK == window.Result;
        }
    }
}
