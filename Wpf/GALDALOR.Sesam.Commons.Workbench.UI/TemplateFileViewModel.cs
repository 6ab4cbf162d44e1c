/*
 * A template file entry that adds nothing to FileItemViewModel beyond its own type.
 */
namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class TemplateFileViewModel : FileItemViewModel
    {
        public TemplateFileViewModel(string filePath) : base(filePath)
        {
        }
    }
}
