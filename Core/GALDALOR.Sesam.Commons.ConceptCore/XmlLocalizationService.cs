/*
 * Loads localized strings and view descriptions from XML, per assembly and culture, and serves
 * them by type name. Each public lookup runs under syncRoot and goes to GetTypeDictionary. That
 * method checks the type-name cache and otherwise asks GetDictionary for the assembly's
 * dictionary. GetDictionary calls Load, which reads the assembly-level XML from an embedded
 * resource or from a file beside the assembly. Load also reads every embedded .xml resource that
 * deserializes as a type dictionary. Both caches are shared plain dictionaries, and changing
 * CurrentCulture clears the per-assembly one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class XmlLocalizationService : ILocalizationService, IPropertiesViewProvider, IResultsViewProvider, IListViewProvider, IToolsViewProvider
	{
		private static readonly XmlSerializer TypeDictionarySerializer = new XmlSerializer(typeof(TypeDictionary), "http://www.melvenix.com/software/2012/Sesam/Localization");
		private static readonly XmlSerializer AssemblyDictionarySerializer = new XmlSerializer(typeof(AssemblyDictionary), "http://www.melvenix.com/software/2012/Sesam/Localization");
		/// <summary>
		/// Matches a newline together with any non-newline whitespace on either side of it; Trim
		/// replaces each match with a bare newline.
		/// </summary>
		private static readonly Regex TrimExpression = new Regex(@"[^\S\n]*\n[^\S\n]*", RegexOptions.Compiled);

		private readonly object syncRoot = new object();
		private string? currentCulture;

		public XmlLocalizationService()
		{
			AssemblyDictionaries = [];
			TypeDictionaries = [];
			// Set through the property so that the setter runs; the culture stays en-GB until a
			// caller changes it.
			CurrentCulture = "en-GB";
		}

		public string CurrentCulture
		{
			get
			{
				return currentCulture!;
			}
			set
			{
				// Clearing makes the next GetDictionary call run Load again for each assembly,
				// under the new culture.
				AssemblyDictionaries.Clear();
				currentCulture = value;
			}
		}

		public string? RootDirectory { get; set; }

		public string? LocalizationFolder { get; set; }

		private Dictionary<Assembly, AssemblyDictionary> AssemblyDictionaries { get; set; }

		/// <summary>
		/// Keyed by the Type.ToString() name that each loaded dictionary declares; Load fills it
		/// with TryAdd, so the first dictionary seen for a name is kept.
		/// </summary>
		private Dictionary<string, TypeDictionary> TypeDictionaries { get; set; }

		/// <summary>
		/// Example: "  a  \n   b " becomes "a  \n   b" after string.Trim and then "a\nb"; line
		/// breaks stay, but the blanks around them go.
		/// </summary>
		public static string? Trim(string? input)
		{
			if (input == null)
				return null;
			input = input.Trim();
			input = TrimExpression.Replace(input, "\n");
			return input;
		}

		/// <summary>
		/// Each subfolder name of RootDirectory counts as a culture, so RootDirectory/en-GB yields
		/// en-GB; with no RootDirectory the list is empty.
		/// </summary>
		public IEnumerable<string> GetCultures()
		{
			if (RootDirectory != null)
				return Directory.GetDirectories(RootDirectory).Select(x => Path.GetFileName(x)!);
			return [];
		}

		/// <summary>
		/// The view getters pass createIfNotFound as true, so a missing assembly dictionary is
		/// added empty instead of raising an exception.
		/// </summary>
		public ListView GetListView(Type type)
		{
			lock (syncRoot)
			{
				return GetTypeDictionary(type)!.ListView;
			}
		}

		public PropertiesView GetPropertiesView(Type type)
		{
			lock (syncRoot)
			{
				return GetTypeDictionary(type)!.PropertiesView;
			}
		}

		public ResultsView GetResultsView(Type type)
		{
			lock (syncRoot)
			{
				return GetTypeDictionary(type)!.ResultsView;
			}
		}

		public ToolsView GetToolsView(Type type)
		{
			lock (syncRoot)
			{
				return GetTypeDictionary(type)!.ToolsView;
			}
		}

		public string? GetString(string key, Type? type = null)
		{
			lock (syncRoot)
			{
				var item = GetItem(type, key);
				var value = item?.Value;
				return value != null ? Trim(value)! : null;
			}
		}

		/// <summary>
		/// Returns false when no dictionary or item is found. It also returns false when the found
		/// text is empty or whitespace after Trim; localizedString then holds that trimmed text, so
		/// "  " becomes "".
		/// </summary>
		public bool TryGetString(string key, Type? type, out string? localizedString)
		{
			lock (syncRoot)
			{
				if (!TryGetItem(type, key, out var item))
				{
					localizedString = null;
					return false;
				}
				localizedString = item?.Value != null ? Trim(item.Value)! : null;
				return !string.IsNullOrWhiteSpace(localizedString);
			}
		}

		/// <summary>
		/// Example: assembly Foo.Bar in C:\app, with LocalizationFolder Locale and culture en-GB,
		/// gives C:\app\Locale\en-GB\Foo.Bar.en-GB.xml.
		/// </summary>
		private string GetPath(Assembly assembly)
		{
			var root = Path.GetDirectoryName(assembly.Location) ?? string.Empty;
			var directory = Path.Combine(root, LocalizationFolder!);
			var name = assembly.GetName().Name;
			var relative = Path.Combine(CurrentCulture!, $"{name}.{CurrentCulture}.xml");
			return Path.Combine(directory, relative);
		}

		private Stream? OpenResourceStream(Assembly assembly)
		{
			// An embedded resource takes precedence over a file. For Foo.Bar and en-GB the name is
			// Foo.Bar.Locale.en_GB.Foo.Bar_en-GB.xml; the hyphen becomes an underscore only in the
			// folder part.
			var rn = $"{assembly.GetName().Name}.Locale.{CurrentCulture!.Replace('-', '_')}.{assembly.GetName().Name}_{CurrentCulture}.xml";
			var stream = assembly.GetManifestResourceStream(rn);
			if (stream != null)
				return stream;

			var localizationFile = GetPath(assembly);
			if (File.Exists(localizationFile))
			{
				return File.Open(localizationFile, FileMode.Open, FileAccess.Read);
			}
			// With neither a resource nor a file, Load adds no assembly-level dictionary from this
			// source.
			return null;
		}

		/// <summary>
		/// Load runs only for an assembly that has no entry yet; when it fails, createIfMissing
		/// decides between adding an empty dictionary and throwing FileNotFoundException.
		/// </summary>
		internal AssemblyDictionary GetDictionary(Assembly assembly, bool createIfMissing = true)
		{
			if (!AssemblyDictionaries.ContainsKey(assembly))
				if (!Load(assembly))
				{
					if (createIfMissing)
					{
						AssemblyDictionaries.Add(assembly, new AssemblyDictionary());
					}
					else
					{
						throw new FileNotFoundException($"Localization file missing for {assembly}.");
					}
				}
			// Load adds an entry, empty if needed, whenever it returns true, so this throws only
			// when no entry is present.
			if (AssemblyDictionaries.TryGetValue(assembly, out var d))
				return d;
			throw new InvalidOperationException($"Localization file missing for {assembly}.");
		}

		/// <summary>
		/// The name is Type.ToString(), such as System.String, and is the key for both
		/// TypeDictionaries and AssemblyDictionary.Get; a null type throws ArgumentNullException.
		/// </summary>
		private static string GetTypeName(Type type)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));
			return type.ToString();
		}

		/// <summary>
		/// Where TryGetItem returns false, this throws InvalidOperationException when no type
		/// dictionary exists; otherwise it takes the item for the key without creating one.
		/// </summary>
		private Item? GetItem(Type? type, string key)
		{
			var typeDictionary = GetTypeDictionary(type, false);
			if (typeDictionary == null)
				throw new InvalidOperationException($"No localized string found for key {key} in {type}");
			return typeDictionary.GetItem(key, false);
		}

		private bool TryGetItem(Type? type, string key, out Item? item)
		{
			var typeDictionary = GetTypeDictionary(type, false);
			if (typeDictionary == null)
			{
				item = null;
				return false;
			}
			return typeDictionary.TryGetItem(key, out item);
		}

		/// <summary>
		/// The type-name cache is checked first, so a dictionary loaded from an embedded resource
		/// is found without going through the assembly cache.
		/// </summary>
		private TypeDictionary? GetTypeDictionary(Type? type, bool createIfNotFound = true)
		{
			var name = GetTypeName(type!);
			if (TypeDictionaries.TryGetValue(name, out var typeDictionary))
				return typeDictionary;
			return GetDictionary(type!.Assembly, createIfNotFound).Get(name, createIfNotFound);
		}

		private bool Load(Assembly assembly)
		{
			try
			{
				// Every embedded .xml resource name is collected first and later tried as a type
				// dictionary; a failure on one resource is swallowed so the others still load.
				var typeDictionaryResources = (from n in assembly.GetManifestResourceNames() where n.EndsWith(".xml") select n).ToArray();
				var bodyStream = OpenResourceStream(assembly);
				if (bodyStream != null)
				{
					var dict = AssemblyDictionarySerializer.Deserialize(bodyStream) as AssemblyDictionary;
					// Add rather than TryAdd: GetDictionary calls Load only when the assembly has
					// no entry yet.
					AssemblyDictionaries.Add(assembly, dict!);
				}

				foreach (var typeDictionaryResource in typeDictionaryResources)
				{
					try
					{
						var typeDictionarybody = assembly.GetManifestResourceStream(typeDictionaryResource);
						if (TypeDictionarySerializer.Deserialize(typeDictionarybody!) is TypeDictionary typeDictionary)
						{
							// A type dictionary needs a parent even when no assembly-level XML
							// exists, so an empty AssemblyDictionary is created on first use.
							if (!AssemblyDictionaries.TryGetValue(assembly, out var assemblyDict))
							{
								assemblyDict = new AssemblyDictionary();
								AssemblyDictionaries.Add(assembly, assemblyDict);
							}
							assemblyDict.TypeDictionaries.Add(typeDictionary);
							TypeDictionaries.TryAdd(typeDictionary.Type!, typeDictionary);
						}
					}
					catch
					{
						// Ignore
					}
				}
				// Ensures an entry exists after a successful load, so GetDictionary finds one even
				// when no XML was found.
				AssemblyDictionaries.TryAdd(assembly, new AssemblyDictionary());
				return true;
			}
			catch (Exception ex)
			{
				// Any other failure is traced and reported as false, which lets GetDictionary
				// choose between an empty dictionary and an exception.
				System.Diagnostics.Trace.WriteLine(ex);
			}
			return false;
		}
	}
}
