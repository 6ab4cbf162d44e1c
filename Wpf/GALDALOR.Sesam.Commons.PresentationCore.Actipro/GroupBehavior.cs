/*
 * Keeps an Actipro ribbon Group's items in step with the GroupViewModel in its DataContext. When
 * the DataContext becomes a GroupViewModel, the behavior subscribes to its Items collection and
 * adds one control per ControlViewModel through CreateControl(root). When the DataContext moves
 * away, it unsubscribes, calls OnRemoving(root) and clears the group. It also borrows a group icon
 * from the items when the view model lacks one. On each CommandManager.RequerySuggested it
 * re-picks that borrowed icon while the group is at large size, so the icon can follow the first
 * toggle button that is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class GroupBehavior : Behavior<Group>
    {
        /// <summary>
        /// The ribbon-wide behavior passed to every CreateControl and OnRemoving call made for this
        /// group's items.
        /// </summary>
        private readonly RibbonBehavior root;
        /// <summary>
        /// True once EnsureGroupIcon has written an icon into the view model. Refresh passes act
        /// only while it is true, so icons the view model supplied itself are never overwritten.
        /// </summary>
        private bool autoAssignedGroupIcon;

        public GroupBehavior(RibbonBehavior root)
        {
            this.root = root;
        }

        /// <summary>
        /// Compares by reference, so only the exact view model instance bound to this group
        /// matches.
        /// </summary>
        public bool Matches(GroupViewModel viewModel)
        {
            return AssociatedObject.DataContext == viewModel;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            // RequerySuggested is a static event, so the matching unsubscribe in OnDetaching is
            // what lets this behavior stop receiving it.
            System.Windows.Input.CommandManager.RequerySuggested += OnRequerySuggested;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            System.Windows.Input.CommandManager.RequerySuggested -= OnRequerySuggested;
        }

        private void AddControls(IEnumerable<ControlViewModel> controlViewModels)
        {
            foreach (ControlViewModel controlViewModel in controlViewModels)
            {
                AssociatedObject.Items.Add(controlViewModel.CreateControl(root));
            }
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New controls are appended to the end of the group's Items.
                    AddControls(e.NewItems!.Cast<ControlViewModel>());
                    // A group that had no icon can pick one up from the first added item that
                    // carries an image.
                    if (AssociatedObject.DataContext is GroupViewModel groupForGallery)
                    {
                        EnsureGroupIcon(groupForGallery);
                    }
                    break;
                // Reset, Replace and Move rebuild the group's items from the view model.
                case NotifyCollectionChangedAction.Remove:
                    RemoveControls(e.OldItems!.Cast<ControlViewModel>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    if (AssociatedObject.DataContext is GroupViewModel groupForRebuild)
                    {
                        // The controls shown so far release their registrations before they are
                        // rebuilt, so no id or shortcut is left behind or registered twice.
                        RemoveControls(AssociatedObject.Items.OfType<FrameworkElement>().Select(x => x.DataContext).OfType<ControlViewModel>().ToList());
                        AssociatedObject.Items.Clear();
                        AddControls(groupForRebuild.Items);
                        EnsureGroupIcon(groupForRebuild);
                    }
                    break;
            }
        }

        /// <summary>
        /// The old view model is fully detached and its controls released before the new one is
        /// wired, so a group never shows controls from two view models.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is GroupViewModel oldViewModel)
            {
                oldViewModel.Items.CollectionChanged -= OnCollectionChanged;
                RemoveControls(oldViewModel.Items);
                AssociatedObject.Items.Clear();
            }

            if (e.NewValue is not GroupViewModel viewModel)
            {
                return;
            }

            viewModel.Items.CollectionChanged += OnCollectionChanged;
            // Cleared before EnsureGroupIcon so that an icon borrowed for a previous view model
            // does not let refreshes overwrite the new view model's own icons.
            autoAssignedGroupIcon = false;
            EnsureGroupIcon(viewModel);
            AddControls(viewModel.Items);
        }

        /// <summary>
        /// Without allowRefresh, this fills only missing images and returns when both are set. With
        /// allowRefresh, it runs only after an earlier auto-assignment and overwrites both images.
        /// Example: items are a button A with only a small image and a toggle B that is on with
        /// only a large image. B wins, so Small = B.Large and Large = B.Large. If B were off, A is
        /// chosen instead, giving Small = A.Small and Large = A.Small.
        /// </summary>
        private void EnsureGroupIcon(GroupViewModel groupViewModel, bool allowRefresh = false)
        {
            if (!allowRefresh && groupViewModel.ImageSourceSmall is not null && groupViewModel.ImageSourceLarge is not null)
            {
                return;
            }

            if (allowRefresh && !autoAssignedGroupIcon)
            {
                return;
            }

            // A toggle counts as on only when its StateReader exists and returns true.
            ControlViewModel? firstAvailableImage = groupViewModel.Items
                .OfType<ToggleButtonViewModel>()
                .FirstOrDefault(item => (item.StateReader?.Invoke() ?? false)
                                        && (item.ImageSourceSmall is not null || item.ImageSourceLarge is not null));

            firstAvailableImage ??= groupViewModel.Items.FirstOrDefault(item => item.ImageSourceSmall is not null || item.ImageSourceLarge is not null);
            // With no item carrying an image, nothing changes and the flag keeps its previous
            // value.
            if (firstAvailableImage is null)
            {
                return;
            }

            if (allowRefresh)
            {
                groupViewModel.ImageSourceSmall = firstAvailableImage.ImageSourceSmall ?? firstAvailableImage.ImageSourceLarge;
                groupViewModel.ImageSourceLarge = firstAvailableImage.ImageSourceLarge ?? firstAvailableImage.ImageSourceSmall;
            }
            else
            {
                groupViewModel.ImageSourceSmall ??= firstAvailableImage.ImageSourceSmall ?? firstAvailableImage.ImageSourceLarge;
                groupViewModel.ImageSourceLarge ??= firstAvailableImage.ImageSourceLarge ?? firstAvailableImage.ImageSourceSmall;
            }

            autoAssignedGroupIcon = true;
        }

        private void OnRequerySuggested(object? sender, EventArgs e)
        {
            // Groups at any other variant size skip the refresh entirely.
            if (AssociatedObject.VariantSize != VariantSize.Large)
            {
                return;
            }

            if (AssociatedObject.DataContext is GroupViewModel groupViewModel)
            {
                EnsureGroupIcon(groupViewModel, true);
            }
        }

        private void RemoveControls(IEnumerable<ControlViewModel> controlViewModels)
        {
            foreach (ControlViewModel controlViewModel in controlViewModels)
            {
                // Runs for every view model, even when no matching control is found below.
                controlViewModel.OnRemoving(root);
                // Looks the control up by its DataContext, which CreateControl sets to the view
                // model (a combo box takes its source's instead, so it is not found). An index of
                // -1 is skipped silently.
                var index = AssociatedObject.Items.IndexOf(AssociatedObject.Items.OfType<FrameworkElement>().FirstOrDefault(x => x.DataContext == controlViewModel));
                if (index >= 0)
                {
                    AssociatedObject.Items.RemoveAt(index);
                }
            }
        }
    }
}
