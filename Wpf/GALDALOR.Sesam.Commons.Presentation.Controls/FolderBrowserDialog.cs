using System;
using Microsoft.Win32;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    /// <summary>
    /// The folder picker FolderDialogService wraps, on WPF's own folder dialog: the chosen folder comes back in
    /// SelectedPath; the dialog starts in SelectedPath, else in RootFolder.
    /// </summary>
    public class FolderBrowserDialog
    {
        public string Description { get; set; }

        public Environment.SpecialFolder RootFolder { get; set; } = Environment.SpecialFolder.Desktop;

        public string SelectedPath { get; set; } = string.Empty;

        /// <summary>WPF's dialog has no new-folder switch (it always offers one); kept for the callers.</summary>
        public bool ShowNewFolderButton { get; set; } = true;

        public bool? ShowDialog()
        {
            var dialog = new OpenFolderDialog
            {
                Title = Description,
                InitialDirectory = string.IsNullOrEmpty(SelectedPath) ? Environment.GetFolderPath(RootFolder) : SelectedPath,
            };
            var result = dialog.ShowDialog();
            if (result == true)
            {
                SelectedPath = dialog.FolderName;
            }
            return result;
        }
    }
}
