using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// A component that is placed on a menu or a toolbar
    /// </summary>
    [XmlInclude(typeof(MenuItem))]
    [XmlInclude(typeof(Separator))]
    public class Menu : AddInItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Menu()
        {
            // Starts with an empty list so that a menu with no child elements still has Items.
            this.Items = new List<MenuItem>();
        }

        /// <summary>
        /// Gets/sets Header. The name of the menu or toolbar button.
        /// </summary>
        [XmlAttribute]
        public string Header { get; set; }

        /// <summary>
        /// Gets/sets Items. The sub menu items.
        /// </summary>
        [XmlElement(typeof(MenuItem))]
        [XmlElement(typeof(Separator))]
        public List<MenuItem> Items { get; set; }
    }
}
