/*
 * Stores typed user preferences through a LocalFileSettingsProvider. Each value is keyed as scope
 * plus key, and every value read or written is cached in an in-memory collection. Get checks the
 * cache first and, on a miss, loads that single property from the provider. Set only changes the
 * cache, and nothing reaches the file until Save writes the whole cached collection. Provider
 * access is guarded by a per-instance lock plus a named system mutex shared across processes, and
 * each wait on the mutex is limited to five seconds. Arrays of string, int or double are stored as
 * one semicolon-joined string.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Threading;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	public class PreferencesChangedMessage
	{
		public PreferencesChangedMessage()
		{
		}
	}

	/// <summary>
	/// This class provides Get() and Set() functions to store user preferences between OBBEBEX Workbench sessions.
	/// </summary>
	/// <remarks>The Get() and Set() functions provide the scope to avoid colission between general keys and 
	/// application-specific keys in the preferences service </remarks>
	[SupportedOSPlatform("windows")]
	public class PreferencesService : IPreferencesService
	{
		private const string ArrayDelimiter = ";";

		private readonly SettingsContext context;

		private readonly SettingsProvider provider;

		private readonly string preferencesScope;

		private readonly SettingsPropertyValueCollection values;

		private static readonly Mutex ConfigFileMutex = new Mutex(false, "MELVENIXWorkbenchPreferencesServiceMutex");

		private readonly object lockInstance = new object();

		/// <summary>
		/// Turns the split parts back into a typed array. Its keys are also the only element types
		/// that the array methods accept, and int.Parse and double.Parse use the current culture.
		/// </summary>
		private static readonly Dictionary<Type, Func<string[], object>> SupportedArrayTypeConverters = new Dictionary<Type, Func<string[], object>>
			{
				{ typeof(string), arr => arr },
				{ typeof(int), arr => arr.Select(int.Parse).ToArray() },
				{ typeof(double), arr => arr.Select(double.Parse).ToArray() },
			};

		/// <summary>
		/// The default scope is the uppercased string form of the current Windows identity, or of
		/// the WindowsIdentity type name when not running on Windows.
		/// </summary>
		public PreferencesService()
			: this(ApplicationUtilities.GetApplicationName(), (OperatingSystem.IsWindows() ? WindowsIdentity.GetCurrent().ToString() : typeof(WindowsIdentity).FullName).ToUpper())
		{ }

		private PreferencesService(string applicationName, string scope)
		{
			preferencesScope = scope;
			provider = new LocalFileSettingsProvider();
			context = new SettingsContext
			{
				{ "SettingsKey", string.Empty },
				{ "GroupName", applicationName }
			};
			values = new SettingsPropertyValueCollection();
		}

		private PreferencesService(SettingsProvider provider, SettingsContext context)
		{
			this.provider = provider;
			this.context = context;
			values = new SettingsPropertyValueCollection();
		}

		private PreferencesService(string applicationName, IIdentity identity) : this(applicationName, identity.Name)
		{ }

		public static PreferencesService Create(string applicationName, string scope)
		{
			return new PreferencesService(applicationName, scope);
		}

		public T Get<T>(string key, T defaultValue = default)
		{
			return Get(preferencesScope, key, defaultValue);
		}

		public T[] GetArray<T>(string key, T[] defaultValue)
		{
			ValidateArrayType<T>();

			// Reads the raw string under the key that SetArray wrote. A missing or empty value
			// returns defaultValue, and that includes a value saved from an empty or null array.
			string rawValue = Get(preferencesScope, key, string.Empty);
			if (string.IsNullOrEmpty(rawValue))
			{
				return defaultValue;
			}

			try
			{
				string[] items = rawValue.Split([ ArrayDelimiter ], StringSplitOptions.None);
				ValidateArrayType<T>();
				// Example: a stored "1;2;3" read as int gives [1, 2, 3]. If any part fails to
				// parse, the whole call returns defaultValue.
				return (T[]) SupportedArrayTypeConverters[typeof(T)](items);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		public void Save()
		{
			lock (lockInstance)
			{
				// The named mutex serialises file writes with other processes. If it can't be
				// acquired within five seconds, the call throws instead of waiting indefinitely.
				if (!ConfigFileMutex.WaitOne(TimeSpan.FromSeconds(5), false))
				{
					throw new TimeoutException("Unable to acquire configuration file mutex within the timeout period.");
				}
				try
				{
					provider.SetPropertyValues(context, values);
				}
				catch (ConfigurationErrorsException exception)
				{
					throw new ApplicationCoreException("Failed to save preferences due to configuration error.", exception);
				}
				finally
				{
					ConfigFileMutex.ReleaseMutex();
				}
			}
		}

		public void Set<T>(string key, T value)
		{
			Set(preferencesScope, key, value);
		}

		public void SetArray<T>(string key, T[] value)
		{
			ValidateArrayType<T>();
			// Null elements become empty strings and a null array becomes an empty string, which
			// GetArray later reads back as defaultValue.
			string[] items = value?.Select(v => v?.ToString() ?? string.Empty).ToArray() ?? Array.Empty<string>();
			string storedValue = string.Join(ArrayDelimiter, items);
			Set(preferencesScope, key, storedValue);
		}

		private static string CompleteKey(string scope, string key)
		{
			// Example: scope "ABC" and key "Width" give "ABC_Width"; an empty scope leaves the key
			// unchanged.
			return string.IsNullOrEmpty(scope) ?
				key :
				scope + "_" + key;
		}

		/// <summary>
		/// Describes one user-scoped property of type T, serialized as a string, with default(T) as
		/// its default value.
		/// </summary>
		private SettingsProperty CreateProperty<T>(string propertyName)
		{
			// for user scoped settings we need to use a UserScopedSettingAttribute when
			// collecting the SettingsPropertyCollection
			SettingsAttributeDictionary attributes = new SettingsAttributeDictionary();
			UserScopedSettingAttribute attribute = new UserScopedSettingAttribute();
			attributes.Add(attribute.TypeId, attribute);

			return new SettingsProperty(propertyName, typeof(T), provider, false, default(T), SettingsSerializeAs.String, attributes, false, false);

		}

		private T Get<T>(string scope, string key, T defaultValue)
		{
			string completeKey = CompleteKey(scope, key);
			lock (lockInstance)
			{
				// A cached value takes priority, so once a key has been read or set, later Gets
				// don't touch the file.
				SettingsPropertyValue value = values[completeKey];
				if (value == null)
				{
					SettingsPropertyCollection props = new SettingsPropertyCollection();
					SettingsProperty property = CreateProperty<T>(completeKey);
					props.Add(property);
					if (!ConfigFileMutex.WaitOne(TimeSpan.FromSeconds(5), false))
					{
						throw new TimeoutException("Unable to acquire configuration file mutex within the timeout period.");
					}
					try
					{
						value = provider.GetPropertyValues(context, props)[completeKey];
					}
					catch (ConfigurationErrorsException exception)
					{
						throw new ApplicationCoreException("Failed to read preferences due to configuration error.", exception);
					}
					finally
					{
						ConfigFileMutex.ReleaseMutex();
					}
					// Only a value returned by the provider is cached; otherwise the next Get asks
					// the provider again.
					if (value != null)
					{
						values.Add(value);
					}
				}

				try
				{
					// An absent value, or one the provider filled from the property default rather
					// than from the file, yields defaultValue.
					if (value?.PropertyValue == null || value.UsingDefaultValue)
					{
						return defaultValue;
					}

					// The cached property's type must match T exactly. For example, a key first
					// read or set as string and then requested as int returns defaultValue.
					if (value.Property.PropertyType == typeof(T))
					{
						return (T)value.PropertyValue;
					}
				}
				catch (Exception)
				{
					return defaultValue;
				}
			}

			return defaultValue;
		}

		private void Set<T>(string scope, string key, T value)
		{
			string completeKey = CompleteKey(scope, key);
			SettingsPropertyValue settingValue;
			lock (lockInstance)
			{
				settingValue = values[completeKey];
				if (settingValue == null)
				{
					settingValue = new SettingsPropertyValue(CreateProperty<T>(completeKey));
					values.Add(settingValue);
				}
				// This replaces the value but keeps the property type fixed when the key was first
				// cached.
				settingValue.PropertyValue = value;
			}

			// Reading SerializedValue forces serialization now, so a reference-type value that
			// can't be turned into a string makes Set throw, although the value is already in the
			// cache.
			if (!typeof(T).IsValueType && value != null && settingValue.SerializedValue == null)
			{
				throw new ApplicationCoreException("Unable to serialize preference " + key, null);
			}
		}

		private static void ValidateArrayType<T>()
		{
			string supportedTypeNames = string.Join(", ", SupportedArrayTypeConverters.Keys.Select(t => t.Name + "[]"));
			Type arrayType = typeof(T);
			if (!SupportedArrayTypeConverters.ContainsKey(arrayType))
			{
				throw new ApplicationCoreException(string.Format("Unsupported array type: {0}[]. Supported types are {1}.", arrayType.Name, supportedTypeNames), null);
			}
		}
	}
}
