using System;
using System.Collections.Generic;
using System.Windows;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers
{
    /// <summary>
    /// Interface for DataGrid subscription managers.
    /// </summary>
    public interface IDataGridSubscriptionManager : IDisposable
    {
        /// <summary>
        /// Sets up dynamic column handling for a DataGrid.
        /// </summary>
        /// <param name="dataGrid">The DataGrid to set up column handling for.</param>
        /// <param name="property">The property item being bound.</param>
        /// <param name="watchedProperties">The property names being watched.</param>
        void SetupDynamicColumnHandling(LocalDataGrid dataGrid, PropertyItem property, IReadOnlyCollection<string> watchedProperties);

        /// <summary>
        /// Checks subscription health and performs cleanup of dead references.
        /// </summary>
        void CleanupDeadReferences();
    }
}
