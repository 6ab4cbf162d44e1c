namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IFolderDialogService {
        /// <summary>
        /// Set these properties before ShowDialog. Read SelectedPath afterwards.
        /// </summary>
        string Description { get; set; }

        string SelectedPath { get; set; }

        bool ShowNewFolderButton { get; set; }

        /// <summary>
        /// Shows a dialog box with the specified nonstandard owner window
        /// that specifies an initial preselected folder in the folder tree,
        /// an edit box in which to type the folder name, a brief description,
        /// and buttons to create a new folder, if the dialog box is so
        /// instructed.
        /// </summary>
        /// <returns>The return value is true if the user clicks the OK button; 
        /// it is false if the user clicks the Cancel button.
        /// </returns> 
        bool? ShowDialog ();
    }
}
