/*
 * Holds the per-type localization entries that XmlSerializer reads and finds them by type name.
 * The XML fills the TypeDictionaries list. A private map keyed by each entry's Type is built from
 * that list on the first lookup. After that, only Get keeps the map in step, appending any newly
 * created entry to both the list and the map.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore.Localization
{
    [XmlInclude(typeof(TypeDictionary))]
    public class AssemblyDictionary
    {
        public AssemblyDictionary()
        {
            TypeDictionaries = new List<TypeDictionary>();
        }

        [XmlElement("TypeDictionary")]
        public List<TypeDictionary> TypeDictionaries { get; set; }

        [XmlIgnore]
        private Dictionary<string, TypeDictionary> typeMap;

        [XmlIgnore]
        private Dictionary<string, TypeDictionary> TypeMap
        {
            get
            {
                // The map is built lazily, so it reflects the list as deserialization left it.
                // Entries added to TypeDictionaries directly after this point are not seen by Get.
                if (typeMap == null)
                {
                    CreateDictionary();
                }
                return typeMap;
            }
        }

        /// <summary>
        /// With createIfNotFound true (the default), a missing name yields a new, empty
        /// TypeDictionary that is stored. With false, it returns null and stores nothing.
        /// </summary>
        public TypeDictionary Get(string typeName, bool createIfNotFound = true)
        {
            TypeDictionary items;
            if (!TypeMap.TryGetValue(typeName, out items))
            {
                if (createIfNotFound)
                {
                    items = new TypeDictionary(typeName);
                    this.TypeDictionaries.Add(items);
                    this.TypeMap.Add(typeName, items);
                    return items;
                }
                return null;
            }
            return items;
        }
       
        private void CreateDictionary()
        {
            typeMap = new Dictionary<string, TypeDictionary>();
            foreach (var typeDictionary in this.TypeDictionaries)
            {
                // Duplication check
                if (typeMap.ContainsKey(typeDictionary.Type))
                {
                    // Two list entries with the same Type attribute make the first lookup fail
                    // here, instead of one of them silently winning.
                    throw new InvalidOperationException("Duplicate keys found for " + typeDictionary.Type);
                }
                typeMap.Add(typeDictionary.Type, typeDictionary);
            }
        }
    }

}
