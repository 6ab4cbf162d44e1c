using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// Culture names use the form shown in the comments, for example en-GB.
    /// </summary>
    public interface ILocalizationService {
        /// <summary>
        /// Gets or sets the current language.
        /// </summary>
        /// <value>The current language e.g. en-GB.</value>
        string CurrentCulture {
            get;
            set;
        }

        /// <summary>
        /// Gets the available cultures.
        /// </summary>
        /// <returns>The available cultures e.g. en-GB.</returns>
        IEnumerable<string> GetCultures ();

        /// <summary>
        /// The scope type selects which resources the key is looked up in.
        /// </summary>
        string GetString (string key, System.Type scope);

        /// <summary>
        /// Retrieves the text associated with the key.
        /// </summary>
        /// <param name="key">The key associated with the text.</param>
        /// <param name="localizedString">Var used to store the string.</param>
        /// <remarks>If the key parameter do not exist in the associated resource file, the key parameter will not be returned instead a string/message indicating that the key is not in the resource file.
        ///  Use the returned value to determine if the value exists in the resource file.</remarks>
        /// <returns>true if string exists.</returns>
        bool TryGetString (string key, System.Type scope, out string localizedString);
    }
}
