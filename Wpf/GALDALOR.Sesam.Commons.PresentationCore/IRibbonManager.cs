/*
 * Exposes the same ribbon collections, selected tab, backstage and application-menu flag as
 * RibbonViewModel, without the contextual tab groups, and adds a Refresh call.
 */
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IRibbonManager
    {
        System.Collections.ObjectModel.ObservableCollection<TabViewModel> Tabs { get; }

        System.Collections.ObjectModel.ObservableCollection<ControlViewModel> TabPanelItems { get; }

        System.Collections.ObjectModel.ObservableCollection<ControlViewModel> QuickAccessToolBarCommonItems { get; }

        TabViewModel SelectedTab { get; set; }

        BackstageViewModel Backstage { get; }

        bool IsApplicationMenuOpen { get; set; }

        void Refresh();
    }
}
