/*
 * Builds Actipro ribbon controls from ribbon view models, and later undoes what that building
 * registered. The public CreateControl picks the private factory that matches the view model's
 * runtime type. That factory sets DataContext, binds control properties to view model properties,
 * attaches behaviors, and registers the control Id (and for several kinds an input gesture) with
 * the shared RibbonBehavior. The public OnRemoving dispatches the same way and reverses those
 * registrations, walking child collections (tab groups, group and popup items, backstage items,
 * contextual tabs) depth first. Removal has to be given the same RibbonBehavior the control was
 * created with, since that object holds every registered Id, input binding and command binding.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using ComboBox = ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox;
using Tab = ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro {
    /// <summary>
    /// Stateless extension methods; all shared state lives in the RibbonBehavior passed to each
    /// call.
    /// </summary>
    public static class RibbonControlViewModelExtensions {
        #region polymorphic members
        /// <summary>
        /// Switch arms are tried top to bottom and the first match wins, so a derived view model
        /// type must sit above any listed base type. Any type not listed, and a null view model,
        /// falls to the throwing arm. The result is typed as a plain Control because the factories
        /// return different Actipro classes.
        /// </summary>
        public static global::System.Windows.Controls.Control CreateControl(this Ribbon.ControlViewModel viewModel, RibbonBehavior ribbonBehavior) {
            return viewModel switch {
                Ribbon.BackstageTabViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.BackstageViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.ButtonViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.ComboBoxViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.ContextualTabGroupViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.GroupViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.PopupButtonViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.TabViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.ToggleButtonViewModel x => CreateControl(x, ribbonBehavior),
                Ribbon.ToggleMinimizationButtonViewModel x => CreateControl(x, ribbonBehavior),
                _ => throw new InvalidOperationException(),
            };
        }

        /// <summary>
        /// Mirrors the CreateControl dispatch arm for arm, so a new view model type needs a case in
        /// both switches. An unlisted type or null throws instead of being silently skipped.
        /// </summary>
        public static void OnRemoving(this Ribbon.ControlViewModel viewModel, RibbonBehavior ribbonBehavior) {
            switch (viewModel) {
                case Ribbon.BackstageTabViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.BackstageViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.ButtonViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.ComboBoxViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.ContextualTabGroupViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.GroupViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.PopupButtonViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.TabViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.ToggleButtonViewModel x: OnRemoving(x, ribbonBehavior); return;
                case Ribbon.ToggleMinimizationButtonViewModel  x: OnRemoving(x, ribbonBehavior); return;
                default:  throw new InvalidOperationException();
            }
        }
        #endregion

        /// <summary>
        /// Bindings have no Source, so they resolve against the DataContext set in the initializer,
        /// which is the view model itself. Header is bound by a string path rather than nameof, so
        /// renaming that property will not be caught at compile time. No input gesture is
        /// registered, which matches the BackstageTab OnRemoving that removes only the Id.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.BackstageTab CreateControl(Ribbon.BackstageTabViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.BackstageTab {
                DataContext = viewModel
            };

            result.SetBinding(System.Windows.Controls.HeaderedContentControl.HeaderProperty, new System.Windows.Data.Binding("Header"));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.BackstageTab.KeyTipAccessTextProperty, new System.Windows.Data.Binding(nameof(viewModel.KeyTipAccessText)));
            result.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding(nameof(viewModel.Content)));

            ribbonBehavior.AddControlId(viewModel.Id);

            return result;
        }
        /// <summary>
        /// No property bindings are made on the Backstage. Besides the Id registration, the only
        /// wiring is the BackstageBehavior, which receives the shared RibbonBehavior. DataContext
        /// is assigned only after the behavior has been attached.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.Backstage CreateControl(Ribbon.BackstageViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Backstage();

            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(result).Add(new BackstageBehavior(ribbonBehavior));
            ribbonBehavior.AddControlId(viewModel.Id);
            result.DataContext = viewModel;

            return result;
        }
        /// <summary>
        /// Every binding path is relative to the DataContext, which is the view model, so property
        /// changes raised by the view model flow to the control.
        /// </summary>
        private static Button CreateControl(Ribbon.ButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new Button {
                DataContext = viewModel
            };

            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.LabelProperty, new System.Windows.Data.Binding(nameof(viewModel.Label)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ImageSourceLargeProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceLarge)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ImageSourceSmallProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceSmall)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.KeyTipAccessTextProperty, new System.Windows.Data.Binding(nameof(viewModel.KeyTipAccessText)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipHeaderProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipHeader)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipDescriptionProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipDescription)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipFooterProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipFooter)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.CommandParameterProperty, new System.Windows.Data.Binding(nameof(viewModel.CommandParameter)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.CommandProperty, new System.Windows.Data.Binding(nameof(viewModel.Command)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ButtonBase.InputGestureTextProperty, new System.Windows.Data.Binding(nameof(viewModel.InputGestureText)));

            // AddInputBinding receives the gesture, command and parameter values current at this
            // moment. A later change to viewModel.Command updates the button through its binding,
            // but not what was handed to the input binding.
            ribbonBehavior.AddControlId(viewModel.Id);
            ribbonBehavior.AddInputBinding(viewModel.InputGesture, viewModel.Command, viewModel.CommandParameter);

            return result;
        }
        /// <summary>
        /// DataContext is set to viewModel.DataContext, not to the view model, so the Id binding
        /// below names the view model as its Source. MinWidth, ItemTemplate and the screen tips are
        /// copied once and do not follow later changes.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox CreateControl(Ribbon.ComboBoxViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ComboBox {
                DataContext = viewModel.DataContext,
                MinWidth = viewModel.MinWidth,
                ItemTemplate = viewModel.ItemTemplate,
                ScreenTipHeader = viewModel.ScreenTipHeader,
                ScreenTipDescription = viewModel.ScreenTipDescription
            };

            // An explicit Source is needed here because DataContext is not the view model. Without
            // it the Id path would be looked up on viewModel.DataContext.
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)) { Source = viewModel });

            // No ItemsSource, SelectedItem or Command binding is set on the combo box itself.
            // ComboBoxBehavior receives the DataContext object, the item converter and the paths
            // for items and selection through these attached setters.
            ComboBoxBehavior.SetDataContextSource(result, viewModel.DataContext);
            ComboBoxBehavior.SetItemConverter(result, viewModel.ItemConverter);
            ComboBoxBehavior.SetItemsSourcePath(result, viewModel.ItemsSourcePath);
            ComboBoxBehavior.SetSelectedItemPath(result, viewModel.SelectedItemPath);

            ribbonBehavior.AddControlId(viewModel.Id);
            // The view model's command reaches the combo box only through this input binding,
            // because the control has no Command binding of its own.
            ribbonBehavior.AddInputBinding(viewModel.InputGesture, viewModel.Command, viewModel.CommandParameter);

            return result;
        }
        /// <summary>
        /// Every binding names the view model as Source, so they work regardless of DataContext.
        /// The paths are string literals, so they must match the view model's property names by
        /// hand. No tabs are created here.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextualTabGroup CreateControl(Ribbon.ContextualTabGroupViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextualTabGroup();

            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.IdProperty, new System.Windows.Data.Binding("Id") { Source = viewModel });
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.LabelProperty, new System.Windows.Data.Binding("Label") { Source = viewModel });
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextualTabGroup.ColorProperty, new System.Windows.Data.Binding("Color") { Source = viewModel });
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextualTabGroup.IsActiveProperty, new System.Windows.Data.Binding("IsActive") { Source = viewModel });

            // The behavior is attached before DataContext is set, and the Id is registered last.
            // Child tabs are not built here, but the ContextualTabGroup OnRemoving does walk
            // viewModel.Tabs.
            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(result).Add(new ContextualTabGroupBehavior(ribbonBehavior));
            result.DataContext = viewModel;
            ribbonBehavior.AddControlId(viewModel.Id);

            return result;
        }
        /// <summary>
        /// Unlike the contextual tab group, these bindings have no Source. They resolve only once
        /// DataContext is assigned further down; WPF re-evaluates a binding when the DataContext of
        /// its target changes.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.Group CreateControl(Ribbon.GroupViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Group();

            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.LabelProperty, new System.Windows.Data.Binding(nameof(viewModel.Label)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.CommandParameterProperty, new System.Windows.Data.Binding(nameof(viewModel.CommandParameter)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.CommandProperty, new System.Windows.Data.Binding(nameof(viewModel.Command)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.ScreenTipHeaderProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipHeader)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.ScreenTipDescriptionProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipDescription)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.ScreenTipFooterProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipFooter)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.ImageSourceLargeProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceLarge)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ItemsControlBase.ImageSourceSmallProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceSmall)));

            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(result).Add(new GroupBehavior(ribbonBehavior));
            result.DataContext = viewModel;
            ribbonBehavior.AddControlId(viewModel.Id);
            // A group registers an input gesture as well as its Id, and its OnRemoving removes
            // both.
            ribbonBehavior.AddInputBinding(viewModel.InputGesture, viewModel.Command, viewModel.CommandParameter);

            return result;
        }
        /// <summary>
        /// Builds the popup menu before the button itself. Items are enumerated once, so adding or
        /// removing items in viewModel.Items afterwards does not change this menu. An empty Items
        /// collection yields an empty Menu.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton CreateControl(Ribbon.PopupButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var content = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu();

            foreach (var itemViewModel in viewModel.Items) {
                // Each child goes back through the public dispatcher, so any supported view model
                // type can appear in the menu. Each child registers its own Id before the popup
                // button's Id is registered. Add returns the new index, which is discarded.
                _ = content.Items.Add(
                    new ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.MenuItem {
                        Content = CreateControl(itemViewModel, ribbonBehavior)
                    }
                );
            }

            // No Command or KeyTip binding is made for the popup button, and no input gesture is
            // registered, which matches its OnRemoving.
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton { DataContext = viewModel };

            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.LabelProperty, new System.Windows.Data.Binding(nameof(viewModel.Label)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ImageSourceLargeProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceLarge)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ImageSourceSmallProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceSmall)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipHeaderProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipHeader)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipDescriptionProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipDescription)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipFooterProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipFooter)));
            // The popup content is a fixed Menu instance; nothing here keeps it in sync with the
            // view model.
            result.PopupContent = content;

            ribbonBehavior.AddControlId(viewModel.Id);

            return result;
        }
        /// <summary>
        /// Bindings carry an explicit Source, so they resolve even before DataContext is set two
        /// steps later. Groups are not created here, although the Tab OnRemoving walks
        /// viewModel.Groups.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab CreateControl(Ribbon.TabViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab();

            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)) { Source = viewModel });
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.LabelProperty, new System.Windows.Data.Binding(nameof(viewModel.Label)) { Source = viewModel });
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.KeyTipAccessTextProperty, new System.Windows.Data.Binding(nameof(viewModel.KeyTipAccessText)) { Source = viewModel });

            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(result).Add(new TabBehavior(ribbonBehavior));
            result.DataContext = viewModel;
            ribbonBehavior.AddControlId(viewModel.Id);

            return result;
        }
        /// <summary>
        /// Returns an ordinary ribbon Button driven by a private command, not by viewModel.Command.
        /// The checked state is never bound. It is read through StateReader and written through
        /// StateWriter inside the command binding below.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.Button CreateControl(Ribbon.ToggleButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button {
                DataContext = viewModel
            };

            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.LabelProperty, new System.Windows.Data.Binding(nameof(viewModel.Label)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ImageSourceLargeProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceLarge)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ImageSourceSmallProperty, new System.Windows.Data.Binding(nameof(viewModel.ImageSourceSmall)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipHeaderProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipHeader)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipDescriptionProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipDescription)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.ScreenTipFooterProperty, new System.Windows.Data.Binding(nameof(viewModel.ScreenTipFooter)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.KeyTipAccessTextProperty, new System.Windows.Data.Binding(nameof(viewModel.KeyTipAccessText)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ButtonBase.InputGestureTextProperty, new System.Windows.Data.Binding(nameof(viewModel.InputGestureText)));

            // A fresh command and parameter per button, so each toggle's CommandBinding matches
            // only its own command instance.
            var x = new RibbonCommand();
            // Tag receives whatever Label holds at this moment; it is not bound and does not
            // follow later label changes.
            var y = new CheckableCommandParameter { Tag = result.Label };

            result.Command = x;
            result.CommandParameter = y;
            // The binding is added to the shared RibbonBehavior, so the command only works where
            // that behavior's command bindings are in effect.
            ribbonBehavior.CommandBindings.Items.Add(
                new CommandBinding(x,
                    (o, e) => {
                        // Execute flips the stored state. For example, StateReader returning false
                        // leads to StateWriter(true), and the next CanExecute query then reports
                        // IsChecked as true.
                        viewModel.StateWriter(!viewModel.StateReader());
                    },
                    (object o, CanExecuteRoutedEventArgs e) => {
                        // The command is always executable, and the query is marked handled so it
                        // goes no further up the route.
                        e.CanExecute = true;
                        e.Handled = true;

                        // The parameter is checked by type because CanExecute can be queried with
                        // a different parameter; only a CheckableCommandParameter gets the checked
                        // state. Handled and IsChecked are set on it so the button can read the
                        // current state from StateReader on every query.
                        if (e.Parameter is CheckableCommandParameter commandParameter) {
                            commandParameter.Handled = true;
                            commandParameter.IsChecked = viewModel.StateReader();
                        }
                    }
                )
            );

            ribbonBehavior.AddControlId(viewModel.Id);
            // The keyboard gesture uses the same command and parameter objects as the button. A
            // shortcut therefore toggles the state and refreshes the checked display exactly as a
            // click does.
            ribbonBehavior.AddInputBinding(viewModel.InputGesture, x, y);

            return result;
        }
        /// <summary>
        /// Only Id, Label and InputGestureText are bound; no command or input gesture is
        /// registered.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.ToggleMinimizationButton CreateControl(Ribbon.ToggleMinimizationButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            var result = new ActiproSoftware.Windows.Controls.Ribbon.Controls.ToggleMinimizationButton {
                DataContext = viewModel
            };

            // SetBinding on LabelProperty a few lines down replaces this local value. The literal
            // only stands until then.
            result.Label = "ToggleMinimizationButton";
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.IdProperty, new System.Windows.Data.Binding(nameof(viewModel.Id)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase.LabelProperty, new System.Windows.Data.Binding(nameof(viewModel.Label)));
            result.SetBinding(ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ButtonBase.InputGestureTextProperty, new System.Windows.Data.Binding(nameof(viewModel.InputGestureText)));

            ribbonBehavior.AddControlId(viewModel.Id);

            return result;
        }

        /// <summary>
        /// Removes only the Id, matching CreateControl, which registers nothing else for this type.
        /// </summary>
        private static void OnRemoving(Ribbon.ToggleMinimizationButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
        }
        /// <summary>
        /// Removes the input gesture by viewModel.InputGesture, so the gesture must still be the
        /// one used when the button was created.
        /// </summary>
        private static void OnRemoving(Ribbon.ToggleButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            ribbonBehavior.RemoveInputBinding(viewModel.InputGesture);
        }
        /// <summary>
        /// Removes the tab's own Id first, then each group's Id, gesture and items through the
        /// typed group overload.
        /// </summary>
        private static void OnRemoving(Ribbon.TabViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            foreach (var x in viewModel.Groups) {
                OnRemoving(x, ribbonBehavior);
            }
        }
        /// <summary>
        /// Popup children are cleared through overloads, mirroring the recursive creation of the
        /// menu items.
        /// </summary>
        private static void OnRemoving(Ribbon.PopupButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            foreach (var x in viewModel.Items) {
                OnRemoving(x, ribbonBehavior);
            }
        }
        /// <summary>
        /// Order is the group's Id, then its gesture, then each item depth first. Items that
        /// themselves contain items, such as popup buttons, recurse further.
        /// </summary>
        private static void OnRemoving(Ribbon.GroupViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            ribbonBehavior.RemoveInputBinding(viewModel.InputGesture);
            foreach (var x in viewModel.Items) {
                OnRemoving(x, ribbonBehavior);
            }
        }
        /// <summary>
        /// A contextual tab group reaches three levels down: the tabs, then their groups, then the
        /// groups' items.
        /// </summary>
        private static void OnRemoving(Ribbon.ContextualTabGroupViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            foreach (var x in viewModel.Tabs) {
                OnRemoving(x, ribbonBehavior);
            }
        }
        /// <summary>
        /// Removes the gesture registered together with the view model's command at creation,
        /// looked up by the current viewModel.InputGesture.
        /// </summary>
        private static void OnRemoving(Ribbon.ComboBoxViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            ribbonBehavior.RemoveInputBinding(viewModel.InputGesture);
        }
        /// <summary>
        /// Reverses the two registrations made when the button was created.
        /// </summary>
        private static void OnRemoving(Ribbon.ButtonViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
            ribbonBehavior.RemoveInputBinding(viewModel.InputGesture);
        }
        /// <summary>
        /// Clears the backstage Id, then each item through its matching overload. For backstage
        /// tabs that removes only their Id.
        /// </summary>
        private static void OnRemoving(Ribbon.BackstageViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);

            foreach (var x in viewModel.Items) {
                OnRemoving(x, ribbonBehavior);
            }
        }
        /// <summary>
        /// A backstage tab registered only its Id, so that is all there is to remove.
        /// </summary>
        private static void OnRemoving(Ribbon.BackstageTabViewModel viewModel, RibbonBehavior ribbonBehavior) {
            ribbonBehavior.RemoveControlId(viewModel.Id);
        }
    }
}
