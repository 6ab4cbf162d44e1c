using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// A component that is placed on a menu or a toolbar
    /// </summary>
    public class MenuItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MenuItem()
        {
            // An item with no child elements keeps this empty list rather than null.
            this.Items = new List<MenuItem>();
        }

        /// <summary>
        /// Gets/sets Command. The command to execute. With extended part if needed.
        /// </summary>
        [XmlAttribute]
        public string CommandFile { get; set; }

        /// <summary>
        /// Gets/sets Header. The name of the menu or toolbar button.
        /// </summary>
        [XmlAttribute]
        public string Header { get; set; }

        /// <summary>
        /// Gets/sets the Icon
        /// </summary>
        /// <remarks>
        /// Supports defining icons by file name.
        /// </remarks>
        [XmlAttribute]
        public string Icon { get; set; }

        /// <summary>
        /// Gets/sets Items. The sub menu items.
        /// </summary>
        [XmlElement(typeof(MenuItem))]
        [XmlElement(typeof(Separator))]
        public List<MenuItem> Items { get; set; }

        /// <summary>
        /// Gets/sets Key. Used for HotKeys. If supplied, must be used with Modifiers.
        /// </summary>
        [XmlAttribute]
        public string Key { get; set; }

        /// <summary>
        /// Gets/sets Modifiers. Used for Hotkeys. If supplied, must be used with Key.
        /// </summary>
        [XmlAttribute]
        public string Modifiers { get; set; }
    }
}
