/*
 * Defines the XML-serialized model for one type's localization: its keyed display strings and the
 * layout of its list, properties, results and tools views. A TypeDictionary holds Item strings
 * plus four views. The properties, results and tools views hold Tabs, tabs hold Groups, and groups
 * hold Property entries of several subclasses; table-like properties and the list view hold
 * TableColumns. Constructors create empty collections and set defaults that stay in effect
 * whenever the XML omits the matching attribute. TypeDictionary also resolves strings by key
 * through a lazily built map, creating a readable default text for unknown keys.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore.Localization
{
    /// <summary>
    /// A property shown as a button; ActionHandler and ButtonText are read as attributes of the
    /// same element.
    /// </summary>
    public class ButtonProperty : Property
    {
        public ButtonProperty()
        {
        }
        // The handler that is executed when pressing the button
        [XmlAttribute]
        public string ActionHandler { get; set; }
        [XmlAttribute]
        public string ButtonText { get; set; }
    }

    /// <summary>
    /// Carries the same column and header attributes as TableProperty but derives directly from
    /// Property, so it has none of the insert, delete, edit, input direction or refresh settings.
    /// </summary>
    public class ConceptTableProperty : Property
    {
        public ConceptTableProperty()
        {
            TableColumns = new System.Collections.ObjectModel.Collection<TableColumn>();
        }

        [XmlElement("TableColumn")]
        public System.Collections.ObjectModel.Collection<TableColumn> TableColumns { get; set; }
        [XmlAttribute]
        public string RowHeaderSource { get; set; }
        [XmlAttribute]
        public string ColumnHeaderSource { get; set; }
        [XmlAttribute]
        public string ColumnHeaderFormatString { get; set; }
        [XmlAttribute]
        public string RowHeaderFormatString { get; set; }
    }

    /// <summary>
    /// A TableProperty with one extra attribute; DefaultExpanded is false unless the XML sets it.
    /// </summary>
    public class ExpandableTableProperty : TableProperty
    {
        public ExpandableTableProperty()
        {
            DefaultExpanded = false;
        }
        [XmlAttribute]
        public bool DefaultExpanded { get; set; }
    }

    /// <summary>
    /// One localized string. The Key attribute identifies it and the element's text content is the
    /// displayed Value, e.g. a String element whose Key is MaxValue and whose text is Max value.
    /// </summary>
    public class Item
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }

        public override string ToString()
        {
            return Key;
        }
    }

    /// <summary>
    /// Base description of one entry in a group. The element's text becomes Description and every
    /// other setting comes from attributes.
    /// </summary>
    public class Property
    {
        public Property()
        {
            // Height stays NaN unless the XML supplies the attribute, so NaN distinguishes an
            // unset height from an explicit 0.
            Height = Double.NaN;
        }
        [XmlText]
        public string Description { get; set; }

        [XmlAttribute]
        public string Header { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool IsReadOnly { get; set; }

        [XmlAttribute]
        public bool IsComment { get; set; }

        [XmlAttribute]
        public int IndentationLevel { get; set; }

        [XmlAttribute]
        public string FormatString { get; set; }

        [XmlAttribute]
        public string Font { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }
        
        [XmlAttribute]
        public double Height { get; set; }

        [XmlAttribute]
        public bool FillTab { get; set; }


        [XmlAttribute]
        public SelectorStyle SelectorStyle { get; set; }


        [XmlAttribute]
        public string VisibleBy { get; set; }

        public object Dummy { get; set; }

        public override string ToString()
        {
            return Name;
        }

    }

    /// <summary>
    /// Describes a table within a group. Columns come from repeated TableColumn elements, and
    /// refresh triggers come from repeated RefreshTrigger elements holding plain strings.
    /// </summary>
    public class TableProperty : Property
    {
        public TableProperty()
        {
            TableColumns = new System.Collections.ObjectModel.Collection<TableColumn>();
            RefreshTriggers = new System.Collections.ObjectModel.Collection<string>();
            // Inserting and deleting rows are allowed, and multiple and group editing are off,
            // unless the XML attributes say otherwise. XmlSerializer only assigns attributes that
            // are present, so these constructor values act as defaults.
            CanDelete = true;
            CanInsert = true;
            CanMultipleEdit = false;
            CanEditByGroup = false;
        }

        [XmlElement("TableColumn")]
        public System.Collections.ObjectModel.Collection<TableColumn> TableColumns { get; set; }
        [XmlElement("RefreshTrigger")]
        public System.Collections.ObjectModel.Collection<string> RefreshTriggers { get; set; }
        [XmlAttribute]
        public string RowHeaderSource { get; set; }
        [XmlAttribute]
        public string ColumnHeaderSource { get; set; }
        [XmlAttribute]
        public string ColumnHeaderFormatString { get; set; }
        [XmlAttribute]
        public string RowHeaderFormatString { get; set; }
        [XmlAttribute]
        public bool CanInsert { get; set; }
        [XmlAttribute]
        public bool CanDelete { get; set; }
        [XmlAttribute]
        public bool CanMultipleEdit { get; set; }
        [XmlAttribute]
        public bool CanEditByGroup { get; set; }
        [XmlAttribute]
        public TableInputDirection InputDirection { get; set; }   
        
        [XmlAttribute]
        public string ItemHeaderProperty { get; set; }        
    }

    /// <summary>
    /// Localization and layout data for one type, named by the Type attribute; AssemblyDictionary
    /// looks entries up by that name.
    /// </summary>
    [XmlInclude(typeof(Item))]
    public class TypeDictionary
    {
        /// <summary>
        /// Used by XmlSerializer. It creates all four views but leaves Dictionary for the
        /// serializer to fill.
        /// </summary>
        public TypeDictionary()
        {
            PropertiesView = new PropertiesView();
            ResultsView = new ResultsView();
            ToolsView = new ToolsView();
            ListView = new ListView();
        }

        /// <summary>
        /// Used when AssemblyDictionary.Get creates an entry at run time; the empty string
        /// collection lets GetItem add to it at once.
        /// </summary>
        public TypeDictionary(string type):this()
        {
            Type = type;
            Dictionary = new System.Collections.ObjectModel.Collection<Item>();
        }


        /// <summary>
        /// Each String element becomes one Item in this collection.
        /// </summary>
        [XmlElement("String")]
        public System.Collections.ObjectModel.Collection<Item> Dictionary { get; set; }

        [XmlElement]
        public ListView ListView { get; set; }

        [XmlElement]
        public PropertiesView PropertiesView { get; set; }

        [XmlElement]
        public ResultsView ResultsView { get; set; }

        [XmlElement]
        public ToolsView ToolsView { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlIgnore]
        private Dictionary<string, Item> keyMap;

        [XmlIgnore]
        private Dictionary<string, Item> KeyMap
        {
            get
            {
                // Built on first access from the Dictionary collection and afterwards updated only
                // by Add, so items put into Dictionary directly after that are not found by key.
                if (keyMap != null)
                {
                    return keyMap;
                }

                keyMap = new Dictionary<string, Item>();
                foreach (var strings in this.Dictionary)
                {
                    // Duplication check
                    if (!keyMap.TryAdd(strings.Key, strings))
                    {
                        // A repeated Key in the XML fails the first lookup, and the message names
                        // the key and, through ToString, the Type.
                        throw new InvalidOperationException($"{strings.Key} already exists in {this}");
                    }
                }

                return keyMap;
            }
        }

        /// <summary>
        /// Unlike AssemblyDictionary.Get, a miss with createIfNotFound false throws instead of
        /// returning null. With true, it stores a new item whose Value is the key split into words,
        /// e.g. MaxValue gives Max value.
        /// </summary>
        public Item GetItem(string key, bool createIfNotFound = true)
        {
            Item string1;
            if (!KeyMap.TryGetValue(key, out string1))
            {
                if (createIfNotFound)
                {
                    return Add(key, InsertSpaces(key));
                }
                else
                {
                    throw new InvalidOperationException("No localized string found for key " + key + " in " + Type);
                }
            }
            return string1;
        }

        /// <summary>
        /// Looks up without creating anything; item is null when false is returned.
        /// </summary>
        public bool TryGetItem(string key, out Item item)
        {
            if (!KeyMap.TryGetValue(key, out item))
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return Type;
        }


        /// <summary>
        /// Puts a space before an uppercase letter that directly follows a lowercase one and lowers
        /// that letter; other characters pass through unchanged. word records whether the previous
        /// character was lowercase.
        /// </summary>
        private static string InsertSpaces(string input)
        {
            var word = false;
            var sb = new System.Text.StringBuilder();
            foreach (var c in input)
            {
                if (char.IsUpper(c) && word)
                {
                    sb.Append(" ");
                    sb.Append(char.ToLower(c));
                    word = false;
                }
                else
                {
                    // Any non-lowercase character, such as a digit or a second capital, resets
                    // word, so runs of capitals stay joined: maxID gives max iD, and HTTPServer
                    // comes out unchanged.
                    word = char.IsLower(c) ? true : false;
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private Item Add(string key, string value)
        {
            var item = new Item { Key = key, Value = value };
            // KeyMap is read before Dictionary changes. If the map still has to be built, it is
            // built without the new item, so this Add cannot hit a duplicate.
            this.KeyMap.Add(key, item);
            this.Dictionary.Add(item);
            return item;
        }
    }

    /// <summary>
    /// A TableColumn that also carries a System.Type for its values; ColumnType has no XML
    /// attribute.
    /// </summary>
    public class DynamicTableColumn : TableColumn
    {
        public DynamicTableColumn()
        {
        }

        public Type ColumnType { get; set; }
    }

    /// <summary>
    /// A titled set of properties inside a tab.
    /// </summary>
    public class Group
    {
        public Group()
        {
            Properties = new System.Collections.ObjectModel.Collection<Property>();
        }

        [XmlText]
        public string Description { get; set; }

        [XmlAttribute]
        public string Header { get; set; }

        /// <summary>
        /// The element name selects the class created: a Property element yields Property, a
        /// ButtonProperty element yields ButtonProperty, and likewise for the other listed types.
        /// All are kept in one collection in document order.
        /// </summary>
        [XmlElement(typeof(Property))]
        [XmlElement(typeof(TableProperty))]
        [XmlElement(typeof(ExpandableTableProperty))]
        [XmlElement(typeof(ConceptTableProperty))]
        [XmlElement(typeof(ButtonProperty))]
        public System.Collections.ObjectModel.Collection<Property> Properties { get; set; }

        public override string ToString()
        {
            return Header;
        }
    }

    /// <summary>
    /// Columns for the type's list view, read from repeated TableColumn elements.
    /// </summary>
    [XmlInclude(typeof(TableColumn))]
    public class ListView
    {
        public ListView()
        {
            TableColumns = new System.Collections.ObjectModel.Collection<TableColumn>();
        }

        [XmlElement("TableColumn")]
        public System.Collections.ObjectModel.Collection<TableColumn> TableColumns { get; set; }

    }

    [XmlInclude(typeof(Tab))]
    public class PropertiesView
    {
        public PropertiesView()
        {
            Tabs = new System.Collections.ObjectModel.Collection<Tab>();
        }

        [XmlElement("Tab")]
        public System.Collections.ObjectModel.Collection<Tab> Tabs { get; set; }
    }

    /// <summary>
    /// Same shape as PropertiesView and ToolsView: a list of Tab elements.
    /// </summary>
    [XmlInclude(typeof(Tab))]
    public class ResultsView
    {
        public ResultsView()
        {
            Tabs = new System.Collections.ObjectModel.Collection<Tab>();
        }

        [XmlElement("Tab")]
        public System.Collections.ObjectModel.Collection<Tab> Tabs { get; set; }
    }

    /// <summary>
    /// A tab in one of the three tab-based views. Unlike Group and Property, its Description is a
    /// child element rather than the element's text.
    /// </summary>
    [XmlInclude(typeof(Group))]
    public class Tab
    {
        public Tab()
        {
            Groups = new System.Collections.ObjectModel.Collection<Group>();
        }

        [XmlElement("Description")]
        public string Description { get; set; }

        [XmlElement("Group")]
        public System.Collections.ObjectModel.Collection<Group> Groups { get; set; }

        [XmlAttribute]
        public string Header { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        public override string ToString()
        {
            return Header;
        }
    }

    /// <summary>
    /// One column of a list or table; Width and Alignment are kept as raw strings and are not
    /// parsed here.
    /// </summary>
    public class TableColumn
    {
        public TableColumn()
        {

        }
        [XmlAttribute]
        public string Alignment { get; set; }

        [XmlText]
        public string Description { get; set; }

        [XmlAttribute]
        public string FormatString { get; set; }

        [XmlAttribute]
        public string Header { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool IsReadOnly { get; set; }

        [XmlAttribute]
        public bool IsMultiEditable { get; set; }

        /// <summary>
        /// Sorting is on unless the XML sets CanSort to false.
        /// </summary>
        [XmlAttribute]
        public bool CanSort { get; set; } = true;

        [XmlAttribute]
        public string Width { get; set; }

        [XmlAttribute]
        public string CommandName { get; set; }

        [XmlAttribute]
        public string CommandDisplayName { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    [XmlInclude(typeof(Tab))]
    public class ToolsView
    {
        public ToolsView()
        {
            Tabs = new System.Collections.ObjectModel.Collection<Tab>();
        }

        [XmlElement("Tab")]
        public System.Collections.ObjectModel.Collection<Tab> Tabs { get; set; }
    }
}
