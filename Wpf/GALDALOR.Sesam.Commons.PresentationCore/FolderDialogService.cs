/*
 * Exposes a folder picker through IFolderDialogService by forwarding every property to one dialog
 * instance held for the service's lifetime, so settings and the last selected path carry over
 * between ShowDialog calls.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Presentation.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class FolderDialogService : IFolderDialogService
    {
        public string Description
        {
            get { return this.dialog.Description; }
            set { this.dialog.Description = value; }
        }

        public Environment.SpecialFolder RootFolder
        {
            get { return this.dialog.RootFolder; }
            set { this.dialog.RootFolder = value; }
        }

        public string SelectedPath
        {
            get { return this.dialog.SelectedPath; }
            set { this.dialog.SelectedPath = value; }
        }

        public bool ShowNewFolderButton
        {
            get { return this.dialog.ShowNewFolderButton; }
            set { this.dialog.ShowNewFolderButton = value; }
        }

        /// <summary>
        /// Created once with the service and never replaced, so every property read and write
        /// reaches the same dialog.
        /// </summary>
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public bool? ShowDialog()
        {
            return this.dialog.ShowDialog();
        }
    }
}
