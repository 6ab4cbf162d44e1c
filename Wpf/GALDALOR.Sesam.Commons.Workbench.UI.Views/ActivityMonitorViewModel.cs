/*
 * Keeps a newest-first list of ActivityViewModel wrappers for the activities of the task execution
 * service, and lets the user abort, suspend, resume, remove or go to the owner of the selected
 * ones. The constructor loads the activities that already exist, then listens on the event
 * aggregator for new activities and for workspace changes; new ones are added on the UI
 * dispatcher. The commands and the context menu call the same private action and can-execute
 * methods, and every can-execute check reads the IsSelected and Status values of the wrappers.
 * Closing the workspace aborts executing activities, detaches each wrapper from the aggregator and
 * empties the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class ActivityMonitorViewModel : ToolViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IWorkspaceService workspaceService;

        public ActivityMonitorViewModel(ILocalizationService localizationService, IWorkspaceService workspaceService, ITaskExecutionService taskExecutionService, IEventAggregator eventAggregator)
            : base(localizationService)
        {
            this.workspaceService = workspaceService;
            this.eventAggregator = eventAggregator;

            this.Title = this.GetLocalizedString(LocalizationKeys.Title);
            // The collection has to exist before the loop below, because AddActivity inserts into
            // it.
            this.Activities = new ObservableCollection<ActivityViewModel>();

            // Each activity is inserted at the top, so the last one returned by GetActivities ends
            // up first in the list.
            foreach (IActivity activity in taskExecutionService.GetActivities())
            {
                AddActivity(activity);
            }

            if (eventAggregator != null)
            {
                eventAggregator.Subscribe<ActivityAddedMessage>(HandleActivityAdded);
                eventAggregator.Subscribe<WorkspaceChangedMessage>(HandleWorkspaceChanged);
            }

            // The context menu built in CreateContextMenuViewModel calls the same action and
            // can-execute pairs as these commands.
            GoToActivityCommand      = new DelegateCommand(GoToConcept, CanGoToConcept);
            RemoveActivityCommand    = new DelegateCommand(RemoveActivity, CanRemoveActivity);
            RemoveCompletedActivitiesCommand = new DelegateCommand(RemoveCompletedActivities, CanRemoveCompletedActivities);
            AbortActivityCommand     = new DelegateCommand(AbortActivity, CanAbortActivity);
            SuspendActivityCommand   = new DelegateCommand(SuspendActivity, CanSuspendActivity);
            ResumeActivityCommand    = new DelegateCommand(ResumeActivity, CanResumeActivity);
        }

        public ICommand AbortActivityCommand { get; private set; }
        public ObservableCollection<ActivityViewModel> Activities { get; private set; }
        public ICommand GoToActivityCommand { get; private set; }
        /// <summary>
        /// A new menu is built on every read, so raising a change for this property makes the view
        /// fetch items that reflect the current selection and statuses.
        /// </summary>
        public IList<MenuItemViewModel> ListContextMenuItems => CreateContextMenuViewModel();
        public ICommand RemoveActivityCommand { get; private set; }
        public ICommand RemoveCompletedActivitiesCommand { get; private set; }
        public ICommand ResumeActivityCommand { get; private set; }
        public ICommand SuspendActivityCommand { get; private set; }

        /// <summary>
        /// Each entry gets a key gesture: Enter to go to the concept, Ctrl+Delete and Delete for
        /// the two removals, Ctrl+C to abort, Pause to suspend and Space to resume. The separator
        /// divides list upkeep from control of running activities.
        /// </summary>
        protected IList<MenuItemViewModel> CreateContextMenuViewModel()
        {
            var viewModel = new MenuItemViewModel(this, this);
            viewModel.Add(LocalizationKeys.GoToConcept, this.GoToConcept, this.CanGoToConcept, Key.Enter, ModifierKeys.None, true, true, false, null);
            viewModel.Add(LocalizationKeys.RemoveCompletedActivities, this.RemoveCompletedActivities, this.CanRemoveCompletedActivities, Key.Delete, ModifierKeys.Control, true, false, false, null);
            viewModel.Add(LocalizationKeys.RemoveActivity, this.RemoveActivity, this.CanRemoveActivity, Key.Delete, ModifierKeys.None, true, true, false, null);
            viewModel.AddSeparator();
            viewModel.Add(LocalizationKeys.AbortActivity, this.AbortActivity, this.CanAbortActivity, Key.C, ModifierKeys.Control, true, true, false, null);
            viewModel.Add(LocalizationKeys.SuspendActivity, this.SuspendActivity, this.CanSuspendActivity, Key.Pause, ModifierKeys.None, true, true, false, null);
            viewModel.Add(LocalizationKeys.ResumeActivity, this.ResumeActivity, this.CanResumeActivity, Key.Space, ModifierKeys.None, true, true, false, null);
            return viewModel.Items;
        }

        private void AbortActivity() => ForEachSelectedActivity(a => a.Abort());

        private void AddActivity(IActivity a)
        {
            // The wrapper is given the aggregator so it can follow property messages about its own
            // activity.
            var avm = new ActivityViewModel(a, this.eventAggregator);
            // Status and selection drive the can-execute checks of the menu items, so a change to
            // either one re-announces the menu.
            avm.PropertyChanged += (s, e) => {
                if (e.PropertyName == "Status" || e.PropertyName == "IsSelected")
                {
                    RaisePropertyChanged("ListContextMenuItems");
                }
            };
            Activities.Insert(0, avm);
        }

        /// <summary>
        /// True when at least one selected wrapper matches, and false when nothing is selected.
        /// </summary>
        private bool AnySelected(Func<ActivityViewModel, bool> predicate) => this.Activities.Where(a => a.IsSelected).Any(predicate);

        private bool CanAbortActivity() => AnySelected(a => a.CanAbort());
        private bool CanGoToConcept() => this.Activities.Any(a => a.IsSelected);
        /// <summary>
        /// Removal is offered when at least one selected activity has finished (completed, faulted
        /// or aborted) or has not started yet.
        /// </summary>
        private bool CanRemoveActivity() => AnySelected(a => a.IsCompleted || a.Status == ActivityStatus.NotStarted);
        private bool CanRemoveCompletedActivities() => this.Activities.Any(a => a.IsCompleted);
        private bool CanResumeActivity() => AnySelected(a => a.CanResume());
        private bool CanSuspendActivity() => AnySelected(a => a.CanSuspend());

        private void ForEachSelectedActivity(Action<IActivity> invoke)
        {
            foreach (var avm in this.Activities.Where(a => a.IsSelected))
            {
                invoke(avm.Activity);
            }
        }

        private void GoToConcept()
        {
            // Selected activities without an IConcept owner are skipped; if none of them has one,
            // an empty selection is passed.
            this.workspaceService.SetSelectedConcepts(this, this.Activities.Where(a => a.IsSelected && a.Owner != null).Select(a => a.Owner));
        }

        private void HandleActivityAdded(ActivityAddedMessage m)
        {
            // The message may be published off the UI thread, so the insertion into the bound
            // collection is queued on the dispatcher. When there is no current application, the
            // activity is not added.
            Application.Current?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() => AddActivity(m.Activity)));
        }

        private void RemoveActivitiesWhere(Func<ActivityViewModel, bool> predicate)
        {
            // The matches are copied into a list first, so the collection is not changed while the
            // query over it is still being enumerated.
            var toRemove = this.Activities.Where(predicate).ToList();
            foreach (var a in toRemove)
            {
                // Each activity is taken out of the execution queue before its wrapper leaves the
                // list.
                a.Unqueue();
            }
            this.Activities.Remove(toRemove);
        }

        private void RemoveActivity() => RemoveActivitiesWhere(a => a.IsSelected);

        private void RemoveCompletedActivities() => RemoveActivitiesWhere(a => a.IsCompleted);

        private void ResumeActivity() => ForEachSelectedActivity(a => a.Resume());

        private void SuspendActivity() => ForEachSelectedActivity(a => a.Suspend());

        private enum LocalizationKeys
        {
            AbortActivity,
            GoToConcept,
            RemoveActivity,
            RemoveCompletedActivities,
            ResumeActivity,
            SuspendActivity,
            Title
        }

        private void HandleWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            if (msg.Action == WorkspaceChangeAction.Closed)
            {
                // Only executing activities are aborted. The array snapshot keeps the loop on a
                // fixed set while aborting changes their status.
                foreach (var activity in this.Activities.Where(x => x.Status == ActivityStatus.Executing).ToArray())
                {
                    activity.Abort();
                }
                // Each wrapper drops its aggregator subscription before the list is emptied, so
                // discarded wrappers stop receiving property messages.
                this.Activities.ForEach(x => x.Cleanup());
                this.Activities.Clear();
            }
        }
    }
}
