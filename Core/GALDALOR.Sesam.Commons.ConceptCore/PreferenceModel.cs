using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Base class representing a preference group model.
    /// </summary>
    public abstract class PreferenceModel : ValidatableObject, ILocalizable
    {
        /// <summary>Initializes a new instance of the <see cref="PreferenceModel"/> class.</summary>
        /// <param name="preferencesService">The preferences service.</param>
        /// <param name="localizationService">The localization service.</param>
        protected PreferenceModel(IPreferencesService preferencesService, ILocalizationService localizationService)
        {
            // Both services are stored as given; null is not checked here.
            this.LocalizationService = localizationService;
            this.PreferencesService = preferencesService;
        }

        /// <summary>Gets the title.</summary>
        /// <value>The title.</value>
        public string Title { get; protected set; }

        /// <summary>Gets the description.</summary>
        /// <value>The description.</value>
        public string Description { get; protected set; }

        /// <summary>Gets the localization service.</summary>
        /// <value>The localization service.</value>
        public ILocalizationService LocalizationService { get; private set; }

        /// <summary>Gets the preferences service.</summary>
        /// <value>The preferences service.</value>
        protected IPreferencesService PreferencesService { get; private set; }

        /// <summary>Resets this instance.</summary>
        public abstract void Reset();

        /// <summary>Saves this instance.</summary>
        public abstract void Save();

        /// <summary>Returns a string that represents this <see cref="PreferenceModel"/>.</summary>
        /// <returns>A <see cref="string"/> that represents this <see cref="PreferenceModel"/>.</returns>
        public override string ToString()
        {
            // Title has only a protected setter and may be null until a derived page assigns it.
            return Title;
        }

        /// <summary>Gets the specified object.</summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The preference value for <paramref name="key" />.</returns>
        protected T Get<T>(object key, T defaultValue)
        {
            // All reads go through the preferences service given at construction; a null service
            // fails here rather than in the constructor.
            return PreferencesService.Get<T>(key, defaultValue);
        }

        /// <summary>Gets an array for the specified key.</summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The preference array for <paramref name="key" />.</returns>
        protected T[] GetArray<T>(object key, T[] defaultValue)
        {
            return PreferencesService.GetArray<T>(key, defaultValue);
        }

        /// <summary>Sets the preference value for the specified key.</summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        protected void Set<T>(object key, T value)
        {
            // Set only hands the value to the preferences service; derived pages decide in Save
            // when values are written.
            PreferencesService.Set<T>(key, value);
        }

        /// <summary>Sets the preference array for the specified key.</summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        protected void SetArray<T>(object key, T[] value)
        {
            PreferencesService.SetArray<T>(key, value);
        }
    }
}
