namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// Service that enables access to user specific settings.
    /// </summary>
    public interface IPreferencesService {
        /// <summary>
        /// Saves the preferences file.
        /// </summary>
        void Save ();

        /// <summary>
        /// Sets a value to be associated with the specified key.
        /// </summary>
        /// <param name="key">The key to identify the value with e.g. generalPreferences.appContext.QuantityServiceProvider</param>
        /// <param name="value">The value to be associated with the key.</param>
        void Set<T> (string key, T value);

        /// <summary>
        /// Gets the value from the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns>The value.</returns>
        T Get<T> (string key, T defaultValue = default);

        /// <summary>
        /// Sets the values.
        /// </summary>
        /// <param name="key">The key (split into fragments via /).</param>
        /// <param name="value">The value.</param>
        void SetArray<T>(string key, T[] value);

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The saved values or default value.</returns>
        T[] GetArray<T>(string key, T[] defaultValue);
    }
}
