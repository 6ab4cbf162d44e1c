/*
 * Creates a new Win32 open-file dialog on each ShowDialog call, seeds it from the service's
 * properties and writes the chosen name back into FileName.
 */
using System.IO;
using Microsoft.Win32;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class OpenFileDialogService : IOpenFileDialogService
    {
        public string DefaultExtension { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public bool? ShowDialog() 
        {
            var openFileDialog = new OpenFileDialog
            { 
                FileName = this.FileName, 
                Filter = this.Filter,
                DefaultExt = this.DefaultExtension
            };

            // A null or nonexistent directory leaves the dialog's start folder unset; a relative
            // path is made absolute against the current directory.
            if (this.InitialDirectory != null && Directory.Exists(this.InitialDirectory))
            {
                openFileDialog.InitialDirectory = Path.GetFullPath(this.InitialDirectory);
            }

            var openDialog = openFileDialog.ShowDialog();

            // Copied back whatever the result, so callers should check the returned value before
            // using FileName.
            this.FileName = openFileDialog.FileName;

            return openDialog;
        }
    }
}
