/*
 * An extension supplies its own container through GetExtensionContainer.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IExtension {
        IExtensionContainer GetExtensionContainer();
    }
}
