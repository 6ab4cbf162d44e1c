using System.Windows;
using System.Windows.Controls;
using PropertyTools.Wpf;
using PropertyItem = PropertyTools.Wpf.PropertyItem;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers
{
    /// <summary>
    /// Interface for handling property grid input operations.
    /// </summary>
    public interface IPropertyGridInputHandler
    {
        /// <summary>
        /// Sets focus to a control based on the property item.
        /// </summary>
        /// <param name="control">The framework element to set focus on</param>
        /// <param name="propertyItem">The property item associated with the control</param>
        void SetFocus(FrameworkElement control, PropertyTools.Wpf.PropertyItem propertyItem);

        /// <summary>
        /// Handles the PointSelected event.
        /// </summary>
        /// <param name="evt">The PointSelected event</param>
        void HandlePointSelected(PointSelected evt);

        /// <summary>
        /// Handles the PartSelected event.
        /// </summary>
        /// <param name="evt">The PartSelected event</param>
        void HandlePartSelected(PartSelected evt);

        /// <summary>
        /// Reacts to a change in the setting that adds rows to tables automatically.
        /// </summary>
        void HandleAutoAddRowSettingChanged(AutoAddRowChangedMessage message);
    }
}
