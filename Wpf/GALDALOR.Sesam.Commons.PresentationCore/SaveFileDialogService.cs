/*
 * Creates a new Win32 save-file dialog on each ShowDialog call from the service's properties and
 * copies the chosen name back into FileName.
 */
using Microsoft.Win32;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class SaveFileDialogService : ISaveFileDialogService
    {
        public string DefaultExtension { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public bool? ShowDialog()
        {
            // Unlike the open-file service, InitialDirectory is passed through without checking
            // that it exists.
            var saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = this.InitialDirectory,
                FileName = this.FileName,
                Filter = this.Filter,
                DefaultExt = this.DefaultExtension
            };

            var openDialog =  saveFileDialog.ShowDialog();

            // Overwritten even when the user cancels.
            this.FileName = saveFileDialog.FileName;

            return openDialog;

        }
    }
}
