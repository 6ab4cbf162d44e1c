using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// A component that is placed on a menu or a toolbar. Used for splitbutton ref. xsd.
    /// </summary>
    public class Button : MenuItem
    {
        /// <summary>
        /// Gets/sets description of sub buttons.
        /// </summary>
        [XmlText]
        public string Description { get; set; }
    }
}
