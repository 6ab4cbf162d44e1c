/*
 * Composes extensions from a settable folder list and retrieves those implementing a requested
 * IExtension type.
 */
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IExtensionService {
        void Compose ();

        IEnumerable<T> Get<T> () where T : IExtension;

        string[] ExtensionFolders {
            get;
            set;
        }
    }
}
