/*
 * Checks an assembly's localization data and collects problems as text lines instead of throwing,
 * for use in tests. GetLocalizationFileValidationErrors builds one XmlLocalizationService for a
 * culture, and a fixed series of checks all append to one shared error list. They cover type names
 * in the localization dictionaries, LocalizationKeys enum members, public enums, the property and
 * results views of concrete IConcept types, and schema validation of embedded XML resources. The
 * list is joined with newlines at the end, so an empty string means nothing was reported.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using System.Collections;
using System;
using System.IO;
using System.Xml.Schema;
using System.Xml;
using System.Text;

namespace GALDALOR.Sesam.Commons.TestUtilities {
    public static class LocalizationTestUtilities
    {
        /// <summary>
        /// Runs all checks for the given culture, en-GB by default, and returns the errors one per
        /// line.
        /// </summary>
        public static string GetLocalizationFileValidationErrors(Assembly assembly, string culture = "en-GB", bool validateEnums = true)
        {
            return ItemsToString(GetLocalizationFileValidationErrorList(assembly, culture, validateEnums), null, CultureInfo.InvariantCulture, "\n");
        }

        /// <summary>
        /// Joins items with the separator placed only between them, formatting each through the
        /// provider; a null sequence gives null rather than an empty string.
        /// </summary>
        private static string ItemsToString(this IEnumerable items, string? format = null, IFormatProvider? formatProvider = null, string separator = ", ")
        {
            if (items == null) return null;

            var sb = new StringBuilder();
            // A format such as N2 becomes the pattern {0:N2}; with no format each item is written
            // as {0}.
            string type = string.IsNullOrEmpty(format) ? "{0}" : "{0:" + format + "}";
            foreach (var item in items)
            {
                if (sb.Length > 0)
                    sb.Append(separator);
                sb.Append(string.Format(formatProvider, type, item));
            }
            return sb.ToString();
        }

        private static IEnumerable<string> GetLocalizationFileValidationErrorList(Assembly assembly, string culture = "en-GB", bool validateEnums = true)
        {
            var errors = new List<string>();

            // All checks below share this one service instance, so every lookup uses the same
            // culture and Locale directory.
            var localizationService = new XmlLocalizationService
            {
                RootDirectory = "Locale",
                LocalizationFolder = "Locale",
                CurrentCulture = culture
            };

            ValidateTypes(localizationService, assembly, errors);
            ValidateLocalizationKeys(localizationService, assembly, errors);
            // Enum checking can be switched off because otherwise every public top-level enum
            // without NotLocalizedAttribute needs a string for each member.
            if (validateEnums)
                ValidateEnums(localizationService, assembly, errors);
            ValidateProperties(localizationService, assembly, errors);
            // This check does not use the localization service; it reads the assembly's embedded
            // resources directly.
            ValidateXmlFiles(assembly, errors);
            return errors;
        }

        /// <summary>
        /// Each type dictionary loaded for the assembly names a type by string, and names the
        /// assembly itself cannot resolve are reported.
        /// </summary>
        private static void ValidateTypes(XmlLocalizationService localizationService, Assembly assembly, List<string> errors)
        {
            foreach (TypeDictionary dict in localizationService.GetDictionary(assembly, false).TypeDictionaries)
            {
                // The false argument makes GetType return null instead of throwing for an unknown
                // name.
                if (assembly.GetType(dict.Type, false) == null)
                    errors.Add("Invalid type in XML file: " + dict.Type);
            }
        }

        private static void ValidateProperties(XmlLocalizationService localizationService, Assembly assembly, IList<string> errors)
        {

            foreach (Type type in assembly.GetTypes())
            {
                if (typeof(IConcept).IsAssignableFrom(type) && type.IsAbstract == false)
                    ValidateProperties(type, localizationService, errors);
            }
        }

        /// <summary>
        /// Checks the properties view and the results view of one concept class against its
        /// property descriptors; a class with neither view adds no errors.
        /// </summary>
        private static void ValidateProperties(Type conceptClass, XmlLocalizationService localizationService, IList<string> errors)
        {
            var localizedProperties = new HashSet<string>();

            var descriptors = TypeDescriptor.GetProperties(conceptClass);
            PropertiesView view = localizationService.GetPropertiesView(conceptClass);
            if (view != null)
            {
                ValidateView(conceptClass, view.Tabs, descriptors, localizedProperties, errors);
            }

            ResultsView resultsView = localizationService.GetResultsView(conceptClass);
            if (resultsView != null)
            {
                ValidateView(conceptClass, resultsView.Tabs, descriptors, localizedProperties, errors);
            }
        }

        private static void ValidateView(Type conceptClass, IEnumerable<Tab> tabs, PropertyDescriptorCollection descriptors, HashSet<string> localizedProperties, IList<string> errors)
        {
            foreach (Tab tab in tabs)
            {
                foreach (Group group in tab.Groups)
                {
                    foreach (Property property in group.Properties)
                    {
                        if (property is ButtonProperty)
                            return;

                        // A localized property whose name matches no descriptor on the class is
                        // reported as invalid.
                        if (descriptors[property.Name] == null)
                            errors.Add("Invalid property: " + property.Name);
                        // Every localized property needs a description; the error names
                        // Class.Property so the entry can be found.
                        if (string.IsNullOrEmpty(property.Description))
                            errors.Add("No description: " + conceptClass.Name + "." + property.Name);

                        if (localizedProperties.Contains(property.Name) == false)
                            localizedProperties.Add(property.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Looks in every type of the assembly for a nested type named exactly LocalizationKeys,
        /// public or not, and checks its members against the outer type's strings.
        /// </summary>
        private static void ValidateLocalizationKeys(XmlLocalizationService localizationService, Assembly assembly, IList<string> errors)
        {
            foreach (Type type in assembly.GetTypes())
            {
                Type keysType = type.GetNestedType("LocalizationKeys", BindingFlags.Public|BindingFlags.NonPublic);
                if (keysType != null)
                    ValidateLocalizationKeys(type, keysType, localizationService, errors);
            }
        }

        private static void ValidateEnums(XmlLocalizationService localizationService, Assembly assembly, IList<string> errors)
        {
            // Only public, top-level enums without NotLocalizedAttribute are checked here; nested
            // enums such as LocalizationKeys are left out of this check.
            var enumTypes = assembly.GetTypes().Where(t => t.IsEnum && t.IsPublic && !t.IsNested && t.GetCustomAttribute<NotLocalizedAttribute>() == null);

            foreach (var type in enumTypes)
            {
                foreach (var item in Enum.GetValues(type))
                {
                    var key = item.ToString();
                    string? value = null;
                    // Each member name is looked up under the enum's own type, and a thrown
                    // exception counts the same as a missing string.
                    try
                    {
                        value = localizationService.GetString(key!, type);
                    }
                    catch
                    {
                        //NOTE: don't interfere with the test run if a string is not found
                    }
                    if (value == null)
                        errors.Add("No localized string found for " + type.Name + "." + key);
                }
            }
        }

        private static void ValidateLocalizationKeys(Type parentType, Type localizationKeysType, XmlLocalizationService localizationService, IList<string> errors)
        {
            // LocalizationKeys must be an enum; otherwise one error is added and no members are
            // checked.
            if (!typeof(Enum).IsAssignableFrom(localizationKeysType))
            {
                errors.Add($"The {localizationKeysType} type should be an Enum.");
                return;
            }

            // Each member name is a key under the outer type; for example a member Title in
            // Foo.LocalizationKeys with no string yields "No localized string found for
            // Foo.Title".
            foreach (var item in Enum.GetValues(localizationKeysType))
            {
                var key = item.ToString();
                string? value = null;
                try
                {
                    value = localizationService.GetString(key!, parentType);
                }
                catch
                {
                    //NOTE: don't interfere with the test run if a string is not found
                }
                if (value == null)
                    errors.Add("No localized string found for " + parentType.Name + "." + key);
            }
        }

        private static void ValidateXmlFiles(Assembly assembly, IList<string> errors)
        {
            // Only embedded resources whose names end in .xml are validated.
            var resourceNames = assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xml"));
            foreach (var resourceName in resourceNames.ToArray())
            {
                // Each resource name goes to the console, so test output shows which files were
                // processed.
                Console.WriteLine(resourceName);
                using (var stream = assembly.GetManifestResourceStream(resourceName)!)
                    ValidateXmlFile(stream, assembly.GetName().Name, errors);
            }
        }

        /// <summary>
        /// The schema is loaded afresh from this utility assembly's own embedded resources for
        /// every file, not from the assembly under test.
        /// </summary>
        private static void ValidateXmlFile(Stream stream, string? assemblyName, IList<string> errors)
        {
            var schemaSet = new XmlSchemaSet();
            var schemaReader = XmlReader.Create(typeof(LocalizationTestUtilities).Assembly.GetManifestResourceStream("OBBEBEX.Sigma.ConceptCore.Schemas.OBBEBEX.Sigma.Localization.xsd"));

            schemaSet.Add("http://www.melvenix.com/software/2012/Sesam/Localization", schemaReader);

            // DTDs are ignored, while inline schemas and schemas referenced from the file are
            // processed along with the embedded one.
            var settings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Document,
                DtdProcessing = DtdProcessing.Ignore,
                ValidationType = ValidationType.Schema,
                Schemas = schemaSet,
                ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation
            };

            XmlReader? reader = null;
            // Schema warnings and errors are collected rather than thrown, so one file can report
            // several problems and validation runs on to the end.
            settings.ValidationEventHandler += delegate (object sender, ValidationEventArgs args)
            {
                // reader is captured here but only assigned by the using statement below, before
                // the first Read, so it is set whenever an event fires.
                var lineInfo = (IXmlLineInfo)reader!;
                string level = args.Severity.ToString().ToLower(CultureInfo.InvariantCulture);
                string error = $"XML validation {level} in {assemblyName}, line {lineInfo.LineNumber}: {args.Message}";
                errors.Add(error);
            };

            // Reading every node to the end drives schema validation; the loop has no body.
            using (reader = XmlReader.Create(stream, settings))
            {
                while (reader.Read()) ;
            }
        }
    }
}
