/*
 * Keeps the items of an Actipro Backstage in step with the Items collection of the
 * BackstageViewModel set as its data context. When the data context changes, the behavior
 * unsubscribes from the old view model's collection, subscribes to the new one and builds a
 * control for each item already present. Later Add and Remove notifications create or remove
 * single controls. The controls dictionary ties each view model to the control it produced, so
 * removal finds that exact instance, and the RibbonBehavior passed in is handed to every creation
 * and removal call.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class BackstageBehavior : Behavior<Backstage>
    {
        /// <summary>
        /// Passed to CreateControl and OnRemoving so every view model works against the same ribbon
        /// root.
        /// </summary>
        private readonly RibbonBehavior root;

        /// <summary>
        /// Maps each view model to the control it created; a view model added twice keeps only its
        /// latest control here.
        /// </summary>
        private readonly Dictionary<ControlViewModel, object> controls = new Dictionary<ControlViewModel, object>();

        public BackstageBehavior(RibbonBehavior root)
        {
            this.root = root;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private void AddControls(IEnumerable<ControlViewModel> controlViewModels)
        {
            foreach (ControlViewModel controlViewModel in controlViewModels)
            {
                object control = controlViewModel.CreateControl(root);
                // Indexer assignment rather than Add, so a repeated view model replaces its entry
                // instead of throwing.
                controls[controlViewModel] = control;
                base.AssociatedObject.Items.Add(control);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is BackstageViewModel backstageViewModel)
            {
                backstageViewModel.Items.CollectionChanged -= OnItemsCollectionChanged;
            }
            if (e.NewValue is BackstageViewModel backstageViewModel2)
            {
                backstageViewModel2.Items.CollectionChanged += OnItemsCollectionChanged;
                // Builds controls for items that existed before the subscription, since no Add
                // notification will arrive for them.
                AddControls(backstageViewModel2.Items);
            }
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddControls(e.NewItems.Cast<ControlViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveControls(e.OldItems.Cast<ControlViewModel>());
                    break;
            }
        }

        private void RemoveControls(IEnumerable<ControlViewModel> controlViewModels)
        {
            foreach (ControlViewModel controlViewModel in controlViewModels)
            {
                // Runs before the control is taken out of the Items collection, and even when no
                // control is found.
                controlViewModel.OnRemoving(root);
                // The search uses the control created for the view model, so nothing is removed
                // unless the items collection still holds that control.
                int index = controls.TryGetValue(controlViewModel, out object control) ? base.AssociatedObject.Items.IndexOf(control) : -1;
                controls.Remove(controlViewModel);
                if (index != -1)
                {
                    base.AssociatedObject.Items.RemoveAt(index);
                }
            }
        }
    }
}
