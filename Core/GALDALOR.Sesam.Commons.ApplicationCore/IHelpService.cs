/*
 * Opens a named help entry or returns the help file string for a name.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IHelpService {
        void OpenHelp (string name);

        string GetHelpFile (string name);
    }
}
