/*
 * Cleared-able output text with a view-activation switch; OutputChangeType names added or cleared
 * changes.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public enum OutputChangeType {
        Added,

        Cleared
    }

    public interface IOutputService {
        bool ActivateOutputView { set; }

        string Output { get; }

        void Clear ();
    }
}
