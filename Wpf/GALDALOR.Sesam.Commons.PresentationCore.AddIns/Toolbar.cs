using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// ToolBar AddIn. Used to define toolbars to be used by the application.
    /// </summary>
    [XmlInclude(typeof(Button))]
    [XmlInclude(typeof(Separator))]
    public class ToolBar : AddInItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ToolBar()
        {
            this.Items = new List<MenuItem>();
        }

        /// <summary>
        /// Gets/sets Items. The toolbar items.
        /// </summary>
        [XmlElement(typeof(Button))]
        [XmlElement(typeof(Separator))]
        public List<MenuItem> Items { get; set; }
    }
}
