using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers
{
    /// <summary>
    /// Interface for number format handlers that manage formatting of VectorBase properties.
    /// </summary>
    public interface INumberFormatHandler
    {
        /// <summary>
        /// Handles workspace changes by updating format templates with new number format settings.
        /// </summary>
        /// <param name="message">The workspace changed message containing Workspace information.</param>
        void HandleWorkspaceChanged(WorkspaceChangedMessage message);

        /// <summary>
        /// Handles number format changes by updating format templates with new number format settings.
        /// </summary>
        /// <param name="message">The number format changed message containing new format settings.</param>
        void HandleNumberFormatChanged(NumberFormatChangedMessage message);
    }
}
