using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	public static class PreferencesServiceExtensions
	{
		/// <summary>
		/// Gets a user preference saved on this machine
		/// </summary>
		/// <typeparam name="T">The type of the value, must me serializable</typeparam>
		/// <param name="service">The preference service instance</param>
		/// <param name="key">The name of the property, cannot be null.</param>
		/// <param name="defaultValue">Default value to use if preference has not been saved.</param>
		/// <returns>The value saved, or default if not found.</returns>
		public static T Get<T>(this IPreferencesService service, object key, T defaultValue)
		{
			// Keys may be any object; ToString() of the object becomes the stored name, so enum
			// members give stable names.
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			// The scope is applied by the service, so callers must not add it to the key
			// themselves.
			return service.Get<T>(key.ToString(), defaultValue);
		}

		public static T[] GetArray<T>(this IPreferencesService service, object key, T[] defaultValue)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			return service.GetArray<T>(key.ToString(), defaultValue);
		}

		/// <summary>
		/// Saves a user preference on this machine, replacing it if it is already present.
		/// </summary>
		/// <typeparam name="T">Type of the value. Has to be serializable.</typeparam>
		/// <param name="service">The preference service instance</param>
		/// <param name="key">The name of the property, cannot be null.</param>
		/// <param name="value">The value to be saved.</param>
		public static void Set<T>(this IPreferencesService service, object key, T value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			service.Set<T>(key.ToString(), value);
		}

		/// <summary>
		/// Only string, int and double element types are accepted; the service throws for any other
		/// type.
		/// </summary>
		public static void SetArray<T>(this IPreferencesService service, object key, T[] value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			service.SetArray<T>(key.ToString(), value);
		}
	}
}
