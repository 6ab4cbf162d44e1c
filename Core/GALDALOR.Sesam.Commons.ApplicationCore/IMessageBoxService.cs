namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IMessageBoxService {
        /// <summary>
        /// Blocks until the user closes the box. Optional parameters default to an OK button with
        /// no icon.
        /// </summary>
        DialogResult Show (
            string message,
            string title = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None,
            object owner = null);

        /// <summary>
        /// Returns immediately without a result.
        /// </summary>
        void ShowNonBlocking (
            string message,
            string title = null,
            MessageBoxIcon icon = MessageBoxIcon.None);
    }

    public enum MessageBoxButtons {
        OK,
        OKCancel,
        YesNoCancel,
        YesNo
    }

    public enum DialogResult {
        /// <summary>
        /// None is the default value and means no button result.
        /// </summary>
        None, // Nothing returned (dialog box continues running)
        OK, // OK button (usually sent from a button labeled OK)
        Cancel, // Cancel button (usually sent from a button labeled Cancel)
        Yes, // Yes button (usually sent from a button labeled Yes)
        No, // No button (usually sent from a button labeled No)
    }
}
