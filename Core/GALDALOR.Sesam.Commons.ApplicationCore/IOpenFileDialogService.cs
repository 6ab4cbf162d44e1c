/*
 * Open-file dialog wrapper; extension and filter are write-only, and ShowDialog returns a nullable
 * bool.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IOpenFileDialogService {
        string DefaultExtension { set; }

        string FileName { get; set; }

        string Filter { set; }

        string InitialDirectory { get; set; }

        bool? ShowDialog ();
    }
}
