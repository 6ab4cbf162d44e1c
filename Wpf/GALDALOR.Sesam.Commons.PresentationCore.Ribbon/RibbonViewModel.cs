/*
 * Holds the ribbon state for binding: tabs and the selected tab, tab-panel items, contextual tab
 * groups, quick-access items and a backstage. The collections and the backstage are created empty
 * in the constructor, and their private setters are not used anywhere else.
 */
using System.Collections.ObjectModel;

using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;


namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public class RibbonViewModel : ViewModelBase
    {
        private bool isApplicationMenuOpen;

        private TabViewModel selectedTab;

        public RibbonViewModel(ILocalizationService localizationService) : base(localizationService)
        {
            this.Backstage = new BackstageViewModel();
            this.Tabs = new ObservableCollection<TabViewModel>();
            this.TabPanelItems = new ObservableCollection<ControlViewModel>();
            this.ContextualTabGroups = new ObservableCollection<ContextualTabGroupViewModel>();
            this.QuickAccessToolBarCommonItems = new ObservableCollection<ControlViewModel>();
        }

        public bool IsApplicationMenuOpen
        {
            get => this.isApplicationMenuOpen;
            set
            {
                // The hook runs before the field is stored and receives the negated new value, so
                // opening the menu (true) calls it with false while overrides still see the old
                // state.
                this.OnApplicationMenuOpened(!value);

                this.SetValue(ref this.isApplicationMenuOpen, value);
            }
        }

        public BackstageViewModel Backstage { get; private set; }

        public ObservableCollection<ContextualTabGroupViewModel> ContextualTabGroups { get; private set; }

        public ObservableCollection<ControlViewModel> TabPanelItems { get; private set; }

        public ObservableCollection<TabViewModel> Tabs { get; private set; }
        public TabViewModel SelectedTab { get => this.selectedTab; set => this.SetValue(ref this.selectedTab, value); }
        public ObservableCollection<ControlViewModel> QuickAccessToolBarCommonItems { get; private set; }

        protected virtual void OnApplicationMenuOpened(bool value) { }
    }
}
