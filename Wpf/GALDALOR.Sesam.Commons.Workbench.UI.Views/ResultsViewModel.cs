/*
 * Drives the results panel for the current concept selection, deciding what the view lists in
 * Results and which result set and sub-result set are picked. Selection changes and property
 * changes on a selected concept both run UpdateResultProperties, which rebuilds that state and
 * tries to keep the previous picks by title. Picking a result set cascades to a sub-result set and
 * then to Results. A SelectedResultSetMessage drills into an object after saving the current view
 * on a stack that BackCommand pops. GenerateTableCommand turns the selected tab's data sources
 * into Table concepts inside an undo transaction scope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class ResultsViewModel : SelectedConceptsViewModel
    {
        /// <summary>
        /// Snapshots of Results and both selections, pushed before each drill-in from a
        /// SelectedResultSetMessage and popped by GoBack; its count alone decides CanGoBack and
        /// ShowBackCommand.
        /// </summary>
        private readonly Stack<ResultViewModelState> resultBackNavigationStack;

        private readonly IWorkspaceService workspaceService;

        private ResultSet selectedSubResultSet;

        private IList<ResultSet> resultSets;

        /// <summary>
        /// What the view lists: a one-element array holding a result set's Results, the selected
        /// concepts themselves when several are selected, a single concept that provides no
        /// results, or a restored snapshot list.
        /// </summary>
        private IEnumerable results;

        private ResultSet selectedResultSet;

        private string selectedTabId;

        public ResultsViewModel(
            ILocalizationService localizationService,
            IEventAggregator eventAggregator,
            IWorkspaceService workspaceService,
            IScriptingEnvironment scriptingEnvironment,
            IDialogService dialogService,
            IMessageBoxService messageBoxService,
            ITelemetryLogger telemetryLogger = null)
            : base(
                  localizationService,
                  eventAggregator,
                  workspaceService,
                  scriptingEnvironment,
                  dialogService,
                  messageBoxService,
                  telemetryLogger)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);

            PropertyItemFactory = new LocalPropertyGridOperator(
                localizationService,
                workspaceService,
                PropertyViewType.ResultsView);

            GenerateTableCommand = new DelegateCommand(GenerateTables, CanGenerateTable);

            BackCommand = new DelegateCommand(GoBack, CanGoBack);

            this.workspaceService = workspaceService;
            GenerateTableImage = IconProvider.GetIcon(this.GetType().Assembly, "GenerateTable");
            GenerateTableTooltip = this.GetLocalizedString(LocalizationKeys.GenerateTable);
            resultBackNavigationStack = new Stack<ResultViewModelState>();
            // Subscribed only after the back stack is created, since the handler pushes onto it.
            eventAggregator.Subscribe<SelectedResultSetMessage>(HandleSelectedResultObjectChanged);
        }

        /// <summary>
        /// Has no backing field of its own, so the ResultSets and Results setters raise its change
        /// notification for it.
        /// </summary>
        public bool ShowBackCommand => CanGoBack();

        public string GoBackCommandToolTip
        {
            get { return "Return to previous result view"; }
        }

        public IList<ResultSet> ResultSets
        {
            get
            {
                return resultSets;
            }

            private set
            {
                SetValue(ref resultSets, value, nameof(ResultSets));
                // Every flag that reads ResultSets is re-announced here; SubResultSets in
                // particular returns null while ResultSets is null, so its bindings must refresh
                // once the list is assigned.
                RaisePropertyChanged(nameof(ShowResultSets));
                RaisePropertyChanged(nameof(SubResultSets));
                RaisePropertyChanged(nameof(ShowSubResultSets));
                RaisePropertyChanged(nameof(ShowGenerateTable));
                RaisePropertyChanged(nameof(ShowBackCommand));
            }
        }

        public IList<ResultSet> SubResultSets
        {
            get
            {
                // Null when either the list or the selection is missing, even if SelectedResultSet
                // has sub-result sets, which is why UpdateResultProperties assigns ResultSets
                // after choosing the selection.
                if (ResultSets == null || SelectedResultSet == null)
                {
                    return null;
                }

                return SelectedResultSet.SubResultSets;
            }
        }

        public IEnumerable Results
        {
            get
            {
                return results;
            }

            private set
            {
                SetValue(ref results, value, nameof(Results));
                RaisePropertyChanged(nameof(ShowBackCommand));
            }
        }

        public ResultSet SelectedResultSet
        {
            get
            {
                return selectedResultSet;
            }

            set
            {
                // Compared with Equals, so assigning an equal set does nothing and does not
                // re-pick the sub-result set or refresh Results.
                if (!Equals(selectedResultSet, value))
                {
                    selectedResultSet = value;
                    // These notifications go out before the cascade below, which raises its own
                    // changes for SelectedSubResultSet and Results.
                    RaisePropertyChanged(nameof(SelectedSubResultSet));
                    RaisePropertyChanged(nameof(SubResultSets));
                    RaisePropertyChanged(nameof(ShowSubResultSets));

                    if (selectedResultSet != null)
                    {
                        // A set without sub-result sets shows its own Results wrapped in a
                        // one-element array; otherwise the first sub-result set is picked, or null
                        // when that list is empty, and the sub-set setter fills Results.
                        if (selectedResultSet.SubResultSets == null)
                        {
                            SelectedSubResultSet = null;
                            Results = new[] { selectedResultSet.Results };
                        }
                        else
                        {
                            SelectedSubResultSet = selectedResultSet.SubResultSets.FirstOrDefault();
                        }
                    }
                    else
                    {
                        // Clearing the selection clears Results but leaves SelectedSubResultSet as
                        // it was.
                        Results = null;
                    }

                    RaisePropertyChanged(nameof(SelectedResultSet));
                }
            }
        }

        public ResultSet SelectedSubResultSet
        {
            get
            {
                return selectedSubResultSet;
            }

            set
            {
                // Results follows the sub-result set only when the value changes; assigning null
                // while it is already null leaves Results untouched.
                if (!Equals(selectedSubResultSet, value))
                {
                    selectedSubResultSet = value;
                    RaisePropertyChanged(nameof(SelectedSubResultSet));
                    Results = selectedSubResultSet != null ? new[] { selectedSubResultSet.Results } : null;
                }
            }
        }

        public string SelectedTabId
        {
            get
            {
                return selectedTabId;
            }

            set
            {
                SetValue(ref selectedTabId, value, nameof(SelectedTabId));
                // The generate-table button depends on the tab, so its visibility is re-evaluated
                // whenever the tab changes.
                RaisePropertyChanged(nameof(ShowGenerateTable));
            }
        }

        public bool ShowResultSets
        {
            get
            {
                // The result-set picker appears only with two or more sets; a single set is
                // selected without offering a choice.
                return ResultSets != null && ResultSets.Count > 1;
            }
        }

        public bool ShowSubResultSets
        {
            get
            {
                // Same rule as ShowResultSets, applied to the sub-result sets of the selected set.
                return SubResultSets != null && SubResultSets.Count > 1;
            }
        }

        public string GenerateTableKey => LocalizationService.GetString("GenerateTable", typeof(ResultsViewModel));

        public bool ShowGenerateTable
        {
            get
            {
                // True only when the selected concept implements ITabDataSourcesMap and returns a
                // data source for the current tab and the titles of the selected set and sub-set,
                // the same lookup GenerateTables uses.
                var tabDataSource = SelectedConcept as ITabDataSourcesMap;

                string selectedItemsSource = SelectedResultSet?.Title;

                string selectedSubItemsSource = SelectedSubResultSet?.Title;

                return tabDataSource != null &&
                       tabDataSource.GetDataSourcesByTab(SelectedTabId, selectedItemsSource, selectedSubItemsSource) !=
                       null;
            }
        }

        public ImageSource GenerateTableImage { get; private set; }

        public string GenerateTableTooltip { get; private set; }

        public ICommand GenerateTableCommand { get; set; }

        public ICommand BackCommand { get; set; }

        protected override void OnConceptPropertyChanged(PropertyChangedMessage m)
        {
            base.OnConceptPropertyChanged(m);

            // Only changes raised by one of the selected concepts trigger a rebuild; a source that
            // is not an IConcept becomes null in the Contains check.
            if (SelectedConcepts != null && SelectedConcepts.Contains(m.Source as IConcept))
            {
                UpdateResultProperties();
            }
        }

        protected override void OnSelectedConceptsChanged()
        {
            base.OnSelectedConceptsChanged();
            UpdateResultProperties();
        }

        private bool CanGoBack()
        {
            return resultBackNavigationStack.Count > 0;
        }

        /// <summary>
        /// Rebuilds the results state from SelectedConcepts in three cases: none, several or one; a
        /// non-null but empty selection takes the single-concept path with a null concept, so
        /// Results becomes a one-element array holding null.
        /// </summary>
        private void UpdateResultProperties()
        {
            if (SelectedConcepts == null)
            {
                ResultSets = null;
                SelectedResultSet = null;
                SelectedSubResultSet = null;
                Results = null;
            }
            else if (SelectedConcepts.Count() > 1)
            {
                ResultSets = null;
                SelectedResultSet = null;
                SelectedSubResultSet = null;
                // With several concepts selected the concepts themselves are listed and no result
                // set is offered.
                Results = SelectedConcepts;
            }
            else
            {
                IConcept selectedConcept = SelectedConcepts.FirstOrDefault();
                IResultsProvider resultsSelectedConcept = selectedConcept as IResultsProvider;
                if (resultsSelectedConcept != null)
                {
                    // The old picks are captured first because assigning SelectedResultSet below
                    // overwrites selectedSubResultSet through its cascade.
                    ResultSet currentSelectedResultSet = SelectedResultSet;
                    ResultSet currentSelectedSubResultSet = selectedSubResultSet;

                    ResultSet[] resultSetsNew = resultsSelectedConcept.GetResults().ToArray();

                    // Keeps the previous set by title: if a set titled like the old one still
                    // exists it is reselected, otherwise the first new set is used, or null when
                    // GetResults yields nothing.
                    ResultSet resultSetNew = currentSelectedResultSet != null
                                                 ? resultSetsNew.FirstOrDefault(
                                                     (ResultSet r) =>
                                                         string.Equals(r.Title, currentSelectedResultSet.Title))
                                                 : null;

                    SelectedResultSet = resultSetNew ?? resultSetsNew.FirstOrDefault();

                    if (SelectedResultSet != null)
                    {
                        if (SelectedResultSet.SubResultSets != null)
                        {
                            // This overrides whatever sub-set the setter chose: with an old
                            // sub-set its title is matched in the new list, and no match leaves
                            // SelectedSubResultSet null.
                            if (currentSelectedResultSet != null && currentSelectedSubResultSet != null)
                            {
                                SelectedSubResultSet = SelectedResultSet.SubResultSets.FirstOrDefault(
                                    (ResultSet r) =>
                                        string.Equals(r.Title, currentSelectedSubResultSet.Title));
                            }
                            else
                            {
                                SelectedSubResultSet = SelectedResultSet.SubResultSets.FirstOrDefault();
                            }
                        }
                        else
                        {
                            // Restated here because the setter skips its cascade when the
                            // reselected set equals the old one, yet the concept's results may
                            // have changed.
                            SelectedSubResultSet = null;
                            Results = new[] { SelectedResultSet.Results };
                        }
                    }

                    // Assigned last so its setter re-announces SubResultSets and ShowSubResultSets
                    // now that both the list and the selection are set.
                    ResultSets = resultSetsNew;
                }
                else
                {
                    ResultSets = null;
                    SelectedResultSet = null;
                    SelectedSubResultSet = null;
                    // A concept that provides no results is listed on its own.
                    Results = new[] { selectedConcept };
                }
            }
        }

        /// <summary>
        /// Always true, so the command is always executable; whether the button is shown is decided
        /// by ShowGenerateTable.
        /// </summary>
        private bool CanGenerateTable()
        {
            return true;
        }

        /// <summary>
        /// Restores the newest snapshot; nothing happens when the stack is empty.
        /// </summary>
        private void GoBack()
        {
            if (!resultBackNavigationStack.TryPop(out ResultViewModelState lastResultState))
            {
                return;
            }

            if (lastResultState.SelectedResultSet != null)
            {
                // Restoring the set lets the setter pick a sub-result set, so the saved sub-set is
                // applied afterwards to override that pick.
                SelectedResultSet = lastResultState.SelectedResultSet;
            }

            if (lastResultState.SelectedSubResultSet != null)
            {
                SelectedSubResultSet = lastResultState.SelectedSubResultSet;
            }

            // A snapshot without a result set stood for a plain list, such as several selected
            // concepts, so the selections are cleared and that list is put back directly.
            if (lastResultState.Results != null && lastResultState.SelectedResultSet == null)
            {
                SelectedResultSet = null;
                SelectedSubResultSet = null;
                Results = lastResultState.Results;
            }
        }

        /// <summary>
        /// Saves the current view before drilling in; the new ResultSet wraps the message's object
        /// and name, and assigning it runs the usual cascade into Results.
        /// </summary>
        private void HandleSelectedResultObjectChanged(SelectedResultSetMessage message)
        {
            resultBackNavigationStack.Push(
                new ResultViewModelState(Results, SelectedResultSet, SelectedSubResultSet));

            SelectedResultSet = new ResultSet(message.Object, message.Name);
        }

        /// <summary>
        /// Creates the tables inside an UndoTransactionScope that is completed only after every
        /// table has been created; returning early when no data source is found skips Complete.
        /// </summary>
        private void GenerateTables()
        {
            var tabDataSource = SelectedConcept as ITabDataSourcesMap;
            if (tabDataSource == null)
            {
                return;
            }

            var workspace = workspaceService.GetCurrentWorkspace();

            using (var scope = new UndoTransactionScope(workspace.GetUndoRedoService()))
            {
                string selectedItemsSource = SelectedResultSet?.Title;

                string selectedSubItemsSource = SelectedSubResultSet?.Title;

                DataSource dataSources = tabDataSource.GetDataSourcesByTab(
                    SelectedTabId,
                    selectedItemsSource,
                    selectedSubItemsSource);

                if (dataSources == null)
                {
                    return;
                }

                // No groups yields one table with a null sub-item source; otherwise one table per
                // group, e.g. groups A and B give two tables sharing ItemsSource, with
                // SubItemsSource A and B.
                if (dataSources.GroupItems == null)
                {
                    CreateTable(dataSources.Name, null);
                }
                else
                {
                    foreach (var groupItem in dataSources.GroupItems)
                    {
                        CreateTable(dataSources.Name, groupItem.Name);
                    }
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// Does nothing unless the selected concept is a Concept and LocalizationService also
        /// implements IResultsViewProvider, which supplies the tab layout used for the columns.
        /// </summary>
        private void CreateTable(string itemName, string subItemName)
        {
            var concept = SelectedConcept as Concept;
            if (concept == null)
            {
                return;
            }

            var resultsViewProvider = LocalizationService as IResultsViewProvider;
            if (resultsViewProvider != null)
            {
                // Picks the type whose results view defines the columns: the selected set's
                // Results type, else the sub-set's Results type when the set holds no Results,
                // else the concept's own type.
                var instanceType = SelectedResultSet != null
                                      ? (SelectedResultSet.Results != null
                                             ? SelectedResultSet.Results.GetType()
                                             : (SelectedSubResultSet != null
                                                    ? SelectedSubResultSet.Results.GetType()
                                                    : SelectedConcept.GetType()))
                                      : SelectedConcept.GetType();

                var propertyList = GetProperties(resultsViewProvider, instanceType, out bool isFlipped);

                TablesFolder tablesFolder = concept.GetWorkspace().FindFirst<TablesFolder>();
                // Every call for the same concept and tab asks for the same name, e.g. concept M1
                // and tab Loads give M1_Loads, including each table of a grouped data source.
                string conceptName = string.Format("{0}_{1}", SelectedConcept.Name, SelectedTabId);
                var table = workspaceService.CreateConcept(typeof(Table), tablesFolder, conceptName) as Table;

                if (table != null && SelectedConcept is IDataSourceProvider)
                {
                    table.Source = new Reference<IDataSourceProvider>(SelectedConcept as IDataSourceProvider);
                    table.ItemsSource = itemName;
                    table.SubItemsSource = subItemName;
                    table.IsFlipped = isFlipped;

                    var propertyNames = propertyList as string[] ?? propertyList.ToArray();
                    // All is true for an empty list too, so a tab with no properties, or a tab
                    // that was not found, gets every column.
                    if (propertyNames.All(string.IsNullOrWhiteSpace))
                    {
                        table.GenerateAllColumns();
                    }
                    else
                    {
                        table.GenerateColumns(propertyNames);
                    }
                }
            }
        }

        /// <summary>
        ///     Gets the names of the properties shown in the selected results tab.
        /// </summary>
        /// <returns>The list of properties.</returns>
        private IEnumerable<string> GetProperties(
            IResultsViewProvider rvp,
            Type instanceType,
            out bool isFlipped)
        {
            isFlipped = false;
            if (rvp == null)
            {
                return null;
            }

            var resultList = new List<string>();

            // The tab is matched on SelectedTabId; when none matches, the list stays empty and
            // isFlipped ends up true.
            var tab = rvp.GetResultsView(instanceType).Tabs.FirstOrDefault(t => t.Id == SelectedTabId);

            bool containsTableProperty = false;
            if (tab != null)
            {
                foreach (var group in tab.Groups)
                {
                    foreach (var prop in group.Properties)
                    {
                        // A TableProperty contributes its column names instead of its own name.
                        var tableProperty = prop as TableProperty;
                        if (tableProperty != null)
                        {
                            containsTableProperty = true;
                            resultList.AddRange(
                                tableProperty.TableColumns.Select(tableColumn => tableColumn.Name));
                        }
                        else
                        {
                            resultList.Add(prop.Name);
                        }
                    }
                }
            }

            // Example: a tab of plain properties P and Q yields [P, Q] with isFlipped true; any
            // TableProperty in the tab makes isFlipped false.
            isFlipped = !containsTableProperty;

            return resultList;
        }

        private enum LocalizationKeys
        {
            Title,

            GenerateTable
        }

        /// <summary>
        /// Immutable snapshot taken by HandleSelectedResultObjectChanged and restored by GoBack.
        /// </summary>
        private class ResultViewModelState
        {
            public ResultViewModelState(
                IEnumerable result,
                ResultSet selectedResultSet,
                ResultSet selectedSubResultSet)
            {
                Results = result;
                SelectedResultSet = selectedResultSet;
                SelectedSubResultSet = selectedSubResultSet;
            }

            public IEnumerable Results { get; }

            public ResultSet SelectedResultSet { get; }

            public ResultSet SelectedSubResultSet { get; }
        }
    }
}
