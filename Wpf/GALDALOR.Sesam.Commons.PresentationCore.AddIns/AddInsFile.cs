using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    // ReSharper disable once UnusedMember.Global
    [XmlInclude(typeof(Menu))]
    [XmlInclude(typeof(ToolBar))]
    [XmlRoot("AddIns")]
    public class AddInsFile
    {
        /// <summary>
        /// One shared serializer is used for every load and save. Building an XmlSerializer for a
        /// type is costly, so it is made once.
        /// </summary>
        private static readonly XmlSerializer Serializer = new (typeof(AddInsFile));

        public AddInsFile()
        {
            this.Menus = new List<Menu>();
            this.ToolBars = new List<ToolBar>();
        }

        [XmlIgnore]
        public string FilePath { get; private set; }

        [XmlElement("Menu")]
        public List<Menu> Menus { get; set; }

        [XmlElement("ToolBar")]
        public List<ToolBar> ToolBars { get; set; }

        /// <summary>
        /// Load add-ins from an xml file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The loaded add-ins file.</returns>
        /// <exception cref="DirectoryNotFoundException">When directory portion of the path doesn't exist.</exception>
        public static AddInsFile Load(string path)
        {
            using var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            // DTDs are refused and external resources are never resolved, so an add-in file cannot
            // pull in other content.
            using var reader = XmlReader.Create(s, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            var file = (AddInsFile)Serializer.Deserialize(reader);
            // FilePath is not serialized, so it is set after reading to show where the file came
            // from.
            file.FilePath = path;
                        
            return file;
        }

        /// <summary>
        /// Saves the add-ins to an xml file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <exception cref="DirectoryNotFoundException">When directory portion of the path doesn't exist.</exception>
        public void Save(string path)
        {
            // FileMode.Create overwrites an existing file. FilePath is updated only when Serialize
            // succeeds.
            using var s = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write);

            Serializer.Serialize(s, this);
            this.FilePath = path;
        }
    }
}
