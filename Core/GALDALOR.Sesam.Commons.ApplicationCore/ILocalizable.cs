/*
 * Marks a type that exposes the localization service it uses for text.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface ILocalizable {
        ILocalizationService LocalizationService {
            get;
        }
    }
}
