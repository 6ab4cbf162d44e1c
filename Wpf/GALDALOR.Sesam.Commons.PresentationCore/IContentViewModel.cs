using System.Windows.Media;

using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// The common contract for content shown in the shell, whether a document or a tool.
    /// </summary>
    public interface IContentViewModel
    {
        ImageSource Icon { get; }

        bool IsActive { get; }

        /// <summary>
        /// The title to show in the titlebar and the title of the tab holding the view, when open.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Returns the contextual ribbon tabs this content contributes.
        /// </summary>
        ContextualTabGroupViewModel CreateContextualTabs();
    }
}
