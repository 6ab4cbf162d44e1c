/*
 * Holds a template's display name and file name, both fixed at construction, and looks up an icon
 * for it on every read of Icon.
 */
using System.Windows.Media;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class ConceptTemplateItem
    {
        private const string IconName = "Hydct";

        public ConceptTemplateItem(string name, string fileName)
        {
            this.Name = name;
            this.FileName = fileName;
        }

        public string Name { get; private set; }

        public ImageSource Icon => IconProvider.GetIcon(IconName, this);

        public string FileName { get; private set; }
    }
}
