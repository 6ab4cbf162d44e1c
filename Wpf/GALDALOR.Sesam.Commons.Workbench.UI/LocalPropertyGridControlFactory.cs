/*
 * Builds the WPF editor controls for a property grid and keeps their validation display and grid
 * plumbing wired up. CreateControl picks a control by property item kind and value type: reference
 * selectors with go-to and create buttons, concept tables, data grids, angle combo boxes,
 * method-invoking buttons, text boxes and comment text blocks, with the base factory as fallback.
 * Value converters are placed on the PropertyItem before the base factory builds the control, so
 * bindings made from the item pick them up. The constructor subscribes number-format and selection
 * handlers to aggregator messages and keeps the tokens, which Dispose releases along with the
 * subscription manager and highlight handler. Error controls attach one ErrorsChanged handler per
 * instance and property and recompute the tab's error and warning flags from entry severities.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using OBBEBEX.Sigma.ConceptCore.DataAnnotations;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Presentation.Controls;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.Quantities;
using GALDALOR.Sesam.Commons.Workbench.UI.Handlers;
using Microsoft.Xaml.Behaviors;
using PropertyTools.Wpf;
using DataGrid = PropertyTools.Wpf.DataGrid;
using TextBoxBase = System.Windows.Controls.Primitives.TextBoxBase;

#endregion

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Extends the PropertyTools control factory; one instance serves every control it creates, so
    /// its converters, handlers and the error-handler table are shared across all of them.
    /// </summary>
    public class LocalPropertyGridControlFactory : PropertyGridControlFactory, ILocalizable, IDisposable
    {
        /// <summary>
        /// Handed to every data grid and concept table built here as their cell control factory.
        /// </summary>
        private readonly LocalDataGridControlFactory dataGridControlFactory;
        private readonly LocalizedEnumDescriptionConverter localizedEnumDescriptionConverter;
        private readonly LocalDataGridCellDefinitionFactory dataGridCellDefinitionFactory;
        /// <summary>
        /// Receives point and part selection messages and is told which control and property last
        /// got focus.
        /// </summary>
        private readonly IPropertyGridInputHandler pointSelectionHandler;
        /// <summary>
        /// Sets up refresh of dynamic columns for local data grids and is disposed with this
        /// factory.
        /// </summary>
        private readonly IDataGridSubscriptionManager subscriptionManager;
        private readonly IDataGridSelectionHighlightHandler dataGridSelectionHighlightHandler;
        /// <summary>
        /// Shared by every instance; CreateConceptSelector places it on reference properties so
        /// selected values and list items are both turned into ReferenceViewModel objects.
        /// </summary>
        private static readonly ReferenceToViewModelConverter ReferenceToViewModelConverter = new ReferenceToViewModelConverter();
        /// <summary>
        /// A style with no setters, used by SetValidationErrorStyle so controls get no validation
        /// styling of their own.
        /// </summary>
        private static readonly Style EmptyValidationErrorStyle = new Style(typeof(FrameworkElement));
        /// <summary>
        /// Shared converter for angle combo boxes, applied both to the bound value and to each
        /// entry of the items list.
        /// </summary>
        private static readonly AngleToViewModelConverter AngleToViewModelConverter = new AngleToViewModelConverter();
        private readonly ColorToMediaColorConverter colorConverter = new ColorToMediaColorConverter();
        /// <summary>
        /// Also handed to the default number format handler, so the handler and quantity properties
        /// use the same converter instance.
        /// </summary>
        private readonly QuantityConverter quantityConverter = new QuantityConverter();
        private readonly Position3DConverter position3DConverter = new Position3DConverter();
        private readonly Direction3DConverter direction3DConverter = new Direction3DConverter();
        private readonly Rectangle3DConverter rectangle3DConverter = new Rectangle3DConverter();
        private readonly IValueConverter oneVector3DConverter = new OneVector3DConverter();
        private readonly IValueConverter oneVectorConverter = new OneVectorConverter();
        private readonly IValueConverter vectorConverter = new VectorConverter();
        /// <summary>
        /// Tokens from the constructor's subscriptions, kept so Dispose can unsubscribe each one.
        /// </summary>
        private readonly List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();
        /// <summary>
        /// Keyed weakly by the validated object, so an entry does not keep that object alive; the
        /// inner map holds, per property name, the ErrorsChanged handler most recently attached by
        /// CreateErrorControl.
        /// </summary>
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<INotifyDataErrorInfo, Dictionary<string, EventHandler<DataErrorsChangedEventArgs>>> errorsChangedHandlers = new();

        /// <summary>
        /// Uses a fresh PropertyGridInputHandler and DataGridSubscriptionManager and passes null
        /// for the number format and highlight handlers, which the main constructor replaces with
        /// its own defaults.
        /// </summary>
        public LocalPropertyGridControlFactory(
            ILocalizationService localizationService,
            IDialogService dialogService,
            IWorkspaceService workspaceService,
            IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService,
            ITelemetryLogger? telemetryLogger = null)
            : this(
                localizationService,
                dialogService,
                workspaceService,
                eventAggregator,
                messageBoxService,
                new PropertyGridInputHandler(),
                new DataGridSubscriptionManager(),
                null,
                null,
                telemetryLogger)
        {
        }

        /// <summary>
        /// Main constructor; services are stored as given, and a null event aggregator means no
        /// message subscriptions are made.
        /// </summary>
        public LocalPropertyGridControlFactory(
            ILocalizationService localizationService,
            IDialogService dialogService,
            IWorkspaceService workspaceService,
            IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService,
            IPropertyGridInputHandler pointSelectionHandler,
            IDataGridSubscriptionManager subscriptionManager,
            INumberFormatHandler? numberFormatHandler,
            IDataGridSelectionHighlightHandler? dataGridSelectionHighlightHandler,
            ITelemetryLogger? telemetryLogger = null)
        {
            DialogService = dialogService;
            WorkspaceService = workspaceService;
            MessageBoxService = messageBoxService;
            EventAggregator = eventAggregator;
            this.telemetryLogger = telemetryLogger;
            localizedEnumDescriptionConverter = new LocalizedEnumDescriptionConverter(localizationService);
            LocalizationService = localizationService;
            // The data grid control factory and cell definition factory are built once here and
            // reused for every grid this factory creates.
            dataGridControlFactory = new LocalDataGridControlFactory(dialogService, localizationService, eventAggregator);
            dataGridCellDefinitionFactory = new LocalDataGridCellDefinitionFactory(workspaceService);
            this.pointSelectionHandler = pointSelectionHandler;
            this.subscriptionManager = subscriptionManager;
            // A missing highlight handler is replaced by one built on the same event aggregator,
            // so Dispose can always dispose it.
            this.dataGridSelectionHighlightHandler = dataGridSelectionHighlightHandler ?? new DataGridSelectionHighlightHandler(eventAggregator);
            
            // The number format handler is not stored in a field; only its subscriptions below
            // keep it reachable.
            INumberFormatHandler numberFormatHandlerToUse = numberFormatHandler 
                ?? new PropertyGridNumberFormatHandler(quantityConverter);
            
            // With no aggregator nothing is subscribed and the token list stays empty, so Dispose
            // has nothing to unsubscribe.
            if (eventAggregator != null)
            {
                subscriptionTokens.Add(eventAggregator.Subscribe<WorkspaceChangedMessage>(numberFormatHandlerToUse.HandleWorkspaceChanged));
                subscriptionTokens.Add(eventAggregator.Subscribe<NumberFormatChangedMessage>(numberFormatHandlerToUse.HandleNumberFormatChanged));
                // Point, part and auto-add-row messages go to the input handler, the same object
                // that GotFocus in CreateControl reports focus to.
                subscriptionTokens.Add(eventAggregator.Subscribe<PointSelected>(this.pointSelectionHandler.HandlePointSelected));
                subscriptionTokens.Add(eventAggregator.Subscribe<PartSelected>(this.pointSelectionHandler.HandlePartSelected));
                subscriptionTokens.Add(eventAggregator.Subscribe<AutoAddRowChangedMessage>(this.pointSelectionHandler.HandleAutoAddRowSettingChanged));
            }
            
            // By default grids and concept tables use the PropertyTools-based LocalDataGrid and
            // ConceptTable; the flag is read on each create call, so changing it affects only
            // controls created afterwards.
            UseWpfDataGrid = false;
        }

        #region Implementation of ILocalizable

        public ILocalizationService LocalizationService { get; }

        #endregion

        public IDialogService DialogService { get; }

        public IWorkspaceService WorkspaceService { get; }

        public IMessageBoxService MessageBoxService { get; }

        public IEventAggregator EventAggregator { get; }

        /// <summary>
        /// When true, CreateControl and CreateGridControl build plain
        /// System.Windows.Controls.DataGrid tables, except for expandable and large-collection
        /// grids.
        /// </summary>
        public bool UseWpfDataGrid { get; set; }

        #region Implementation of IDisposable

        /// <summary>
        /// Unsubscribes the constructor's tokens, then disposes the subscription manager and the
        /// highlight handler.
        /// </summary>
        public void Dispose()
        {
            if (EventAggregator != null)
            {
                foreach (var token in subscriptionTokens)
                    EventAggregator.Unsubscribe(token);
            }
            // Clearing the list means a second call unsubscribes nothing again.
            subscriptionTokens.Clear();
            this.subscriptionManager.Dispose();
            this.dataGridSelectionHighlightHandler.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Picks the control in a fixed order: button, reference selector, concept table, angle
        /// combo box, then the base factory; converters are placed on the item only if it has none
        /// yet.
        /// </summary>
        public override FrameworkElement CreateControl(PropertyItem property, PropertyControlFactoryOptions options)
        {
            // Check if property is a ButtonPropertyItem
            if (property is ButtonPropertyItem buttonProperty)
            {
                // Returning here skips the focus hookup and the error template reset that every
                // other control gets below.
                return CreateButtonControl(buttonProperty, options);
            }

            FrameworkElement? control = null;

            // CreateConceptSelector also sets rpi.Converter, so the converter block below is
            // skipped for reference properties.
            if (property is ReferencePropertyItem rpi)
                control = CreateConceptSelector(rpi);

            if (control == null && property is ConceptTablePropertyItem cpi)
            {
                // Both branches can end in a plain WPF grid, since CreateConceptTable falls back
                // to it when there is no workspace service.
                control = UseWpfDataGrid
                    ? CreateWpfConceptTable(cpi)
                    : CreateConceptTable(cpi);
            }

            // An angle property without an items source descriptor gets no combo box here and is
            // built by the base factory instead.
            if (control == null && property.ActualPropertyType.Is(typeof(QuantityTypes.Angle)))
            {
                if (property.ItemsSourceDescriptor != null)
                    control = CreateNullableAngleComboBox(property);
            }

            // The type checks are independent rather than else-if, so a type for which several Is
            // checks succeed ends up with the last matching converter.
            if (property.Converter == null)
            {
                if (property.ActualPropertyType.Is(typeof(GALDALOR.Sesam.Commons.ConceptCore.Color)))
                    property.Converter = colorConverter;

                if (property.ActualPropertyType.Is(typeof(QuantityTypes.IQuantity)))
                {
                    property.Converter = quantityConverter;
                    // The format string goes to the converter as its parameter, so the number
                    // format is applied during conversion; the color converter gets no parameter.
                    property.ConverterParameter = property.FormatString;
                }

                if (property.ActualPropertyType.Is(typeof(Direction3D)))
                {
                    property.Converter = direction3DConverter;
                    property.ConverterParameter = property.FormatString;
                }

                if (property.ActualPropertyType.Is(typeof(Position3D)))
                {
                    property.Converter = position3DConverter;
                    property.ConverterParameter = property.FormatString;
                }

                if (property.ActualPropertyType.Is(typeof(Rectangle3D)))
                {
                    property.Converter = rectangle3DConverter;
                    property.ConverterParameter = property.FormatString;
                }

                if (property.ActualPropertyType.Is(typeof(OBBEBEX.One.Geometry.Vector)))
                {
                    property.Converter = oneVectorConverter;
                    property.ConverterParameter = property.FormatString;
                }

                if (property.ActualPropertyType.Is(typeof(OBBEBEX.One.Geometry.Vector3D)))
                {
                    property.Converter = oneVector3DConverter;
                    property.ConverterParameter = property.FormatString;
                }

                if (property.ActualPropertyType.Is(typeof(GALDALOR.Sesam.Commons.ConceptCore.Vector)))
                {
                    property.Converter = vectorConverter;
                    property.ConverterParameter = property.FormatString;
                }
            }

            // Reached by every property the special cases above did not handle, now carrying any
            // converter assigned above.
            if (control == null)
                control = base.CreateControl(property, options);

            // The text box keeps no undo history of its own.
            if (control is TextBoxBase tb)
                tb.IsUndoEnabled = false;

            // Each control tells the input handler which control and property has focus; the
            // lambda captures both and is never detached, so it lives as long as the control.
            control.GotFocus += (_, _) => this.pointSelectionHandler.SetFocus(control, property);

            // Removes WPF's default error adorner; errors are shown through the control built by
            // CreateErrorControl instead.
            Validation.SetErrorTemplate(control, null);
            return control;
        }

        /// <summary>
        /// Multiple-selection items get a MultiSelectComboBox with two-way bound SelectedItems; any
        /// other item gets a standard ComboBox.
        /// </summary>
        protected override FrameworkElement CreateComboBoxControl(PropertyItem property)
        {
            if (property is MultipleSelectionPropertyItem mspi)
            {
                var control = new MultiSelectComboBox { ItemsSource = mspi.ItemsSource };
                // This binding replaces the ItemsSource set directly above, so the list follows
                // the item's items-source property.
                control.SetBinding(MultiSelectComboBox.ItemsSourceProperty, new Binding(property.ItemsSourceDescriptor.Name));
                control.SetBinding(MultiSelectComboBox.SelectedItemsProperty, new Binding(property.Descriptor.Name) { Mode = BindingMode.TwoWay });
                return control;
            }
            else
            {
                // The items-source binding below is added only when a descriptor exists; otherwise
                // the combo keeps the static ItemsSource.
                var combo = new ComboBox() { IsEditable = property.IsEditable, ItemsSource = property.ItemsSource, VerticalContentAlignment = VerticalAlignment.Center };
                if (property.ItemsSourceDescriptor != null)
                    combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(property.ItemsSourceDescriptor.Name));
                combo.SelectedValuePath = property.SelectedValuePath;

                // An editable combo binds its free text to the value; a non-editable one binds
                // SelectedValue, read through SelectedValuePath.
                if (property.IsEditable)
                    combo.SetBinding(ComboBox.TextProperty, property.CreateBinding());
                else
                    combo.SetBinding(Selector.SelectedValueProperty, property.CreateBinding());
                return combo;
            }
        }

        /// <summary>
        /// Uses EnumHelper's ordering and drops null entries, so a null value never becomes a
        /// choice.
        /// </summary>
        protected override IEnumerable<object> GetEnumValues(Type enumType)
        {
            return EnumHelper.GetOrderedValues(enumType).Where(v => v != null);
        }

        /// <summary>
        /// Only radio button lists get the localized description converter; any other control from
        /// the base factory is returned unchanged.
        /// </summary>
        protected override FrameworkElement CreateEnumControl(PropertyItem property, PropertyControlFactoryOptions options)
        {
            var control = base.CreateEnumControl(property, options);
            if (control is RadioButtonList radioButtonList)
                radioButtonList.DescriptionConverter = this.localizedEnumDescriptionConverter;
            return control;
        }

        /// <summary>
        /// Creates the error control.
        /// </summary>
        /// <returns>
        /// The System.Windows.Controls.ContentControl.
        /// </returns>
        public override ContentControl CreateErrorControl(PropertyItem pi, object instance, Tab tab, PropertyControlFactoryOptions options)
        {
            // When the instance implements both interfaces, INotifyDataErrorInfo is the one used
            // below.
            var dataErrorInfoInstance = instance as IDataErrorInfo;
            var notifyDataErrorInfoInstance = instance as INotifyDataErrorInfo;
            // If the application defines this resource it overwrites the template on the options
            // object, so later calls with the same options also use it.
            if (Application.Current.TryFindResource("ValidationErrorTemplateEx") != null)
            {
                options.ValidationErrorTemplate = (DataTemplate)Application.Current.TryFindResource("ValidationErrorTemplateEx");
            }

            var c = new ContentControl { ContentTemplate = options.ValidationErrorTemplate, Focusable = false };
            object model;
            if (notifyDataErrorInfoInstance != null)
            {
                // Kept in a local so the handler below captures the name itself rather than the
                // property item.
                var propertyName = pi.PropertyName;
                var errorViewModel = new ErrorViewModel(notifyDataErrorInfoInstance, pi.PropertyName);
                model = errorViewModel;
                // The handler captures the tab, the instance and the view model. A rebuild for the
                // same instance replaces the property's earlier handler, so handlers do not pile up.
                EventHandler<DataErrorsChangedEventArgs> onErrorsChanged = (_, _) =>
                {
                    UpdateTabForValidationResults(tab, notifyDataErrorInfoInstance);
                    errorViewModel.UpdateErrorList(notifyDataErrorInfoInstance, propertyName);
                };
                // The first call for an instance creates its empty handler map.
                var handlers = errorsChangedHandlers.GetOrCreateValue(notifyDataErrorInfoInstance);
                // Detaches the handler left by an earlier build for the same instance and
                // property; building the grid twice for one object leaves one attached handler,
                // not two.
                if (handlers.TryGetValue(propertyName, out var previousHandler))
                    notifyDataErrorInfoInstance.ErrorsChanged -= previousHandler;
                handlers[propertyName] = onErrorsChanged;
                notifyDataErrorInfoInstance.ErrorsChanged += onErrorsChanged;
            }
            else
            {
                // If the instance implements neither interface, the view model gets null and the
                // TargetUpdated handler does nothing.
                model = new ErrorViewModel(dataErrorInfoInstance, pi.PropertyName);
                c.TargetUpdated += (_, _) => { if (dataErrorInfoInstance != null) tab.UpdateHasErrors(dataErrorInfoInstance); };
            }

            // With no path the binding makes the error view model itself the content, and it does
            // not check notify-data errors itself.
            var binding = new Binding
            {
                ValidatesOnNotifyDataErrors = false,
                Source = model,
                NotifyOnSourceUpdated = true
            };
            c.SetBinding(ContentControl.ContentProperty, binding);
            return c;
        }

        /// <summary>
        /// Every control gets the same setter-less style; setting Style directly means any implicit
        /// type style from resources no longer applies to it.
        /// </summary>
        public override void SetValidationErrorStyle(FrameworkElement control, PropertyControlFactoryOptions options)
        {
            control.Style = EmptyValidationErrorStyle;
        }

        /// <summary>
        /// Updates the <see cref="Tab.HasErrors"/> property value.
        /// </summary>
        /// <param name="tab">The tab.</param>
        /// <param name="instance">The instance.</param>
        public override void UpdateTabForValidationResults(Tab tab, object instance)
        {
            // Flags are computed over every property in every group, so one bad property marks the
            // whole tab.
            var notifyDataError = instance as INotifyDataErrorInfo;
            if (notifyDataError != null)
            {
                // Only ErrorEntry objects count, and each severity sets its own flag; a property
                // with a single Warning entry leaves HasErrors false and sets HasWarnings true,
                // while plain strings are ignored.
                tab.HasErrors = tab.Groups.Any(g => g.Properties.Any(p => notifyDataError.GetErrors(p.PropertyName)
                    .Cast<object>().Any(o => o is ErrorEntry e && e.Severity == Severity.Error)));
                tab.HasWarnings = tab.Groups.Any(g => g.Properties.Any(p => notifyDataError.GetErrors(p.PropertyName)
                    .Cast<object>().Any(o => o is ErrorEntry e && e.Severity == Severity.Warning)));
            }
            else
            {
                // The IDataErrorInfo path sets only HasErrors, from any non-empty message;
                // HasWarnings keeps its value, and an instance implementing neither interface
                // changes nothing.
                var dei = instance as IDataErrorInfo;
                if (dei != null)
                    tab.HasErrors = tab.Groups.Any(g => g.Properties.Any(p => !string.IsNullOrEmpty(dei[p.PropertyName])));
            }
        }

        /// <summary>
        /// Picks a grid in order: large-collection grid, expandable grid, then the plain WPF or
        /// local grid chosen by UseWpfDataGrid.
        /// </summary>
        protected override FrameworkElement CreateGridControl(PropertyItem property)
        {
            // A direct cast, so a property item of another type throws an InvalidCastException
            // here.
            DataGridPropertyItem tp = (DataGridPropertyItem)property;
            if (tp == null)
                throw new InvalidOperationException();

            // Check for LargeCollectionAttribute
            var largeCollectionAttr = property.GetAttribute<LargeCollectionAttribute>();
            // The large-collection grid needs both services; with either missing, an attributed
            // property falls through to the normal grids.
            if (largeCollectionAttr != null && WorkspaceService != null && EventAggregator != null)
            {
                return ExtendedDataGrid.CreateInstance(property, WorkspaceService, EventAggregator);
            }

            // Expandable grids are built even when UseWpfDataGrid is true.
            if (tp.IsExpandable)
                return CreateLocalExpandableDataGrid(property, tp);

            return UseWpfDataGrid ? CreateWpfDataGrid(property) : CreateLocalDataGrid(property, tp);
        }

        /// <summary>
        /// Builds a TextBoxExtn bound to the value, styled from the item's text settings.
        /// </summary>
        protected override FrameworkElement CreateDefaultControl(PropertyItem property)
        {
            // With AutoUpdateText the source updates on every keystroke; otherwise only when the
            // box loses focus.
            var updateSourceTrigger = property.AutoUpdateText ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.LostFocus;
            var textBox = new TextBoxExtn()
            {
                AcceptsReturn = property.AcceptsReturn,
                MaxLength = property.MaxLength,
                IsReadOnly = property.IsReadOnly,
                TextWrapping = property.TextWrapping,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalContentAlignment = property.AcceptsReturn ? VerticalAlignment.Top : VerticalAlignment.Center
            };

            if (property.FontFamily != null)
                textBox.FontFamily = new FontFamily(property.FontFamily);
            // NaN means no size was given, so the box keeps its inherited font size.
            if (!double.IsNaN(property.FontSize))
                textBox.FontSize = property.FontSize;

            // Read-only values are drawn in royal blue.
            if (property.IsReadOnly)
                textBox.Foreground = Brushes.RoyalBlue;

            var binding = property.CreateBinding(updateSourceTrigger, true);
            // IsNullable is also true for reference types, so every non-string reference type gets
            // the empty TargetNullValue too; for int? a null shows as an empty box and clearing
            // the box writes null back, while a plain int gets no TargetNullValue.
            if (property.ActualPropertyType != typeof(string) && IsNullable(property.ActualPropertyType))
            {
                binding.TargetNullValue = string.Empty;
            }
            textBox.SetBinding(TextBox.TextProperty, binding);
            if (textBox is TextBox tb)
            {
                // A multi-line box takes Tab as text instead of moving focus.
                if (tb.AcceptsReturn)
                {
                    tb.AcceptsTab = true;
                }

                // Both behaviors are attached only when the control is a TextBox, which the
                // pattern match checks.
                Interaction.GetBehaviors(tb).Add(new TextBoxKeyDownBehavior());
                Interaction.GetBehaviors(tb).Add(new TextBoxQuantityFocusBehavior());
            }

            return textBox;
        }

        /// <summary>
        /// Builds a read-only, wrapping text block bound to the property value; a
        /// ClickableCommentAttribute turns it into a link.
        /// </summary>
        protected override FrameworkElement CreateCommentControl(PropertyItem property)
        {
            var c = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4),
                Focusable = false,
                TextWrapping = TextWrapping.Wrap
            };

            // Hides scroll bars if the text block is placed inside a ScrollViewer.
            ScrollViewer.SetHorizontalScrollBarVisibility(c, ScrollBarVisibility.Hidden);
            ScrollViewer.SetVerticalScrollBarVisibility(c, ScrollBarVisibility.Hidden);

            c.SetBinding(TextBlock.TextProperty, property.CreateBinding());

            var clickable = property.GetAttribute<ClickableCommentAttribute>();
            if (clickable != null)
            {
                // Styled like a hyperlink so users can see it is clickable.
                c.TextDecorations = TextDecorations.Underline;
                c.Focusable = false;
                c.Cursor = Cursors.Hand;
                c.Background = Brushes.Transparent;
                c.Foreground = Brushes.RoyalBlue;
                // The command is looked up by the attribute's CommandName on the data context,
                // bound one way, and run by TextBlockMouseDownBehavior on mouse down.
                var binding = new Binding(clickable.CommandName)
                {
                    Mode = BindingMode.OneWay,
                };
                c.SetBinding(TextBlockCommands.ClickCommandProperty, binding);
                Interaction.GetBehaviors(c).Add(new TextBlockMouseDownBehavior());
            }

            return c;
        }

        /// <summary>
        /// True for reference types and for Nullable&lt;T&gt;; false for any other value type, such
        /// as int or double.
        /// </summary>
        private static bool IsNullable(Type type) { if (!type.IsValueType) return true; if (Nullable.GetUnderlyingType(type) != null) return true; return false; }

        /// <summary>
        /// Row menu for local data grids; Insert and Delete are always present, and the edit
        /// commands are added only when the grid item enables them, each after its own separator.
        /// Headers are fixed English text.
        /// </summary>
        private static ContextMenu CreateRowsContextMenu(PropertyItem propertyItem)
        {
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(new MenuItem { Header = "Insert", Command = DataGridCommands.InsertRows });
            contextMenu.Items.Add(new MenuItem { Header = "Delete", Command = DataGridCommands.DeleteRows });

            if (propertyItem is DataGridPropertyItem { CanMultipleEdit: true })
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(new MenuItem { Header = "Edit selected...", Command = LocalDataGrid.MultipleEditCommand });
            }

            if (propertyItem is DataGridPropertyItem { CanEditByGroup: true })
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(new MenuItem { Header = "Edit by group...", Command = LocalDataGrid.EditByGroupCommand });
            }

            return contextMenu;
        }

        /// <summary>
        /// Column menu for local data grids: row insert and delete commands plus three sort
        /// commands; its items do not depend on the property item.
        /// </summary>
        private static ContextMenu CreateColumnsContextMenu(PropertyItem propertyItem)
        {
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(new MenuItem { Header = "Insert", Command = DataGridCommands.InsertRows });
            contextMenu.Items.Add(new MenuItem { Header = "Delete", Command = DataGridCommands.DeleteRows });

            contextMenu.Items.Add(new MenuItem { Header = "Sort ascending", Command = DataGridCommands.SortAscending });
            contextMenu.Items.Add(new MenuItem { Header = "Sort descending", Command = DataGridCommands.SortDescending });
            contextMenu.Items.Add(new MenuItem { Header = "Clear sort", Command = DataGridCommands.ClearSort });

            return contextMenu;
        }

        /// <summary>
        /// Shows angle choices as AngleViewModel items named by their Name member; CreateControl
        /// calls this only when an items source descriptor exists.
        /// </summary>
        private static FrameworkElement CreateNullableAngleComboBox(PropertyItem property)
        {
            var control = new ComboBox
            {
                IsEditable = property.IsEditable,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            // Set before CreateBinding is called below, so the bound value is converted to the
            // same view model type as the list items.
            property.Converter = AngleToViewModelConverter;

            // Applies the angle converter to each element of the bound list.
            ListConverter<AngleViewModel> c = new ListConverter<AngleViewModel>(AngleToViewModelConverter);

            if (property.ItemsSourceDescriptor != null)
                control.SetBinding(ItemsControl.ItemsSourceProperty,
                    new Binding(property.ItemsSourceDescriptor.Name) { Converter = c });

            control.DisplayMemberPath = "Name";

            if (property.IsEditable)
                control.SetBinding(ComboBox.TextProperty, property.CreateBinding());
            else
                control.SetBinding(Selector.SelectedItemProperty, property.CreateBinding());

            return control;
        }

        /// <summary>
        /// Concept table row menu: add and delete concept commands only.
        /// </summary>
        private static ContextMenu CreateRowsContextMenu()
        {
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(new MenuItem { Header = "Add", Command = ConceptTable.InsertConceptCommand });
            contextMenu.Items.Add(new MenuItem { Header = "Delete", Command = ConceptTable.DeleteConceptCommand });

            return contextMenu;
        }

        /// <summary>
        /// Plain WPF grid: each defined column becomes a text column bound to its PropertyName, and
        /// columns are generated automatically only when none are defined.
        /// </summary>
        private static FrameworkElement CreateWpfDataGrid(PropertyItem property)
        {
            var grid = new System.Windows.Controls.DataGrid
            {
                AutoGenerateColumns = property.Columns.Count == 0,
                Background = Brushes.White,
                HorizontalAlignment = property.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left,
                VerticalAlignment = property.FillTab ? VerticalAlignment.Stretch : VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };

            foreach (var c in property.Columns)
            {
                // A column whose PropertyName is empty takes the list's items source when one
                // exists; this changes the shared column definition itself, so the change persists
                // on the property item.
                if (c.PropertyName == string.Empty && property.ListItemItemsSource != null)
                {
                    c.ItemsSource = property.ListItemItemsSource;
                }
                var column = new DataGridTextColumn
                {
                    Header = c.Header,
                    Binding = new Binding(c.PropertyName),
                };
                grid.Columns.Add(column);
            }

            grid.SetBinding(ItemsControl.ItemsSourceProperty, property.CreateBinding());
            return grid;
        }

        /// <summary>
        /// Builds the PropertyTools-based grid with this factory's cell factories, services and row
        /// and column menus.
        /// </summary>
        private FrameworkElement CreateLocalDataGrid(PropertyItem property, DataGridPropertyItem tp)
        {
            // AutoInsert and CanInsert both follow ListCanAdd; insertion by keyboard is on and by
            // mouse is off.
            var grid = new LocalDataGrid
            {
                AutoGenerateColumns = property.Columns.Count == 0,
                AutoInsert = property.ListCanAdd,
                Background = Brushes.White,
                CanDelete = property.ListCanRemove,
                CanInsert = property.ListCanAdd,
                ColumnsContextMenu = CreateColumnsContextMenu(property),
                ControlFactory = this.dataGridControlFactory,
                CellDefinitionFactory = this.dataGridCellDefinitionFactory,
                DialogService = this.DialogService,
                MessageBoxService = this.MessageBoxService,
                LocalizationService = this.LocalizationService,
                UndoRedoService = WorkspaceService?.GetCurrentWorkspace()?.GetUndoRedoService(),
                IsEasyInsertByKeyboardEnabled = true,
                IsEasyInsertByMouseEnabled = false,
                HorizontalAlignment = property.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left,
                InputDirection = property.InputDirection,
                RowHeaderWidth = GridLength.Auto,
                RowsContextMenu = CreateRowsContextMenu(property),
                VerticalAlignment = property.FillTab ? VerticalAlignment.Stretch : VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Stretch,
            };

            foreach (var c in property.Columns)
            {
                if (c.PropertyName == string.Empty && property.ListItemItemsSource != null)
                {
                    c.ItemsSource = property.ListItemItemsSource;
                }
                grid.ColumnDefinitions.Add(c);
            }

            grid.SetBinding(PropertyTools.Wpf.DataGrid.ItemsSourceProperty, property.CreateBinding());
            // Header sources are bound one way and only when a non-blank path is given; otherwise
            // the grid keeps its own headers.
            if (!string.IsNullOrWhiteSpace(tp.RowHeaderPath))
                grid.SetBinding(DataGrid.RowHeadersSourceProperty, new Binding(tp.RowHeaderPath) { Mode = BindingMode.OneWay });
            if (!string.IsNullOrWhiteSpace(tp.ColumnHeaderPath))
                grid.SetBinding(DataGrid.ColumnHeadersSourceProperty, new Binding(tp.ColumnHeaderPath) { Mode = BindingMode.OneWay });

            grid.RowHeadersFormatString = tp.RowHeaderFormatString;
            grid.ColumnHeadersFormatString = tp.ColumnHeaderFormatString;
            grid.WrapItems = tp.WrapItems;

            // Hands the grid and its refresh triggers to the subscription manager, which Dispose
            // later disposes.
            SetupDynamicColumnHandling(grid, property, tp);
            
            // Local grids and concept tables get selection highlighting; expandable and plain WPF
            // grids do not.
            dataGridSelectionHighlightHandler.SetupCellSelectionHighlighting(grid);
            
            return grid;
        }

        /// <summary>
        /// Wraps a LocalDataGrid in an expandable header named after the property; services go in
        /// through the constructor, and grid settings are applied to the inner grid.
        /// </summary>
        private FrameworkElement CreateLocalExpandableDataGrid(PropertyItem property, DataGridPropertyItem tp)
        {
            var grid = new LocalExpandableDataGrid(
                this.DialogService,
                this.MessageBoxService,
                this.LocalizationService,
                this.WorkspaceService?.GetCurrentWorkspace()?.GetUndoRedoService())
            {
                Header = property.DisplayName,
                IsExpanded = tp.DefaultExpanded,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top
            };

            // Only a positive, non-NaN height caps the control; a Height of 300 limits it to 300,
            // while NaN lets it grow freely.
            if (!double.IsNaN(property.Height) && property.Height > 0)
            {
                grid.MaxHeight = property.Height;
            }

            var dataGrid = grid.DataGrid;
            dataGrid.AutoGenerateColumns = property.Columns.Count == 0;
            dataGrid.AutoInsert = property.ListCanAdd;
            dataGrid.Background = Brushes.White;
            dataGrid.CanDelete = property.ListCanRemove;
            dataGrid.CanInsert = property.ListCanAdd;
            dataGrid.ColumnsContextMenu = CreateColumnsContextMenu(property);
            dataGrid.ControlFactory = this.dataGridControlFactory;
            dataGrid.CellDefinitionFactory = this.dataGridCellDefinitionFactory;
            dataGrid.IsEasyInsertByKeyboardEnabled = true;
            dataGrid.IsEasyInsertByMouseEnabled = false;
            dataGrid.InputDirection = property.InputDirection;
            dataGrid.RowHeaderWidth = GridLength.Auto;
            dataGrid.RowsContextMenu = CreateRowsContextMenu(property);
            dataGrid.VerticalContentAlignment = VerticalAlignment.Stretch;
            dataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;

            foreach (var c in property.Columns)
            {
                if (c.PropertyName == string.Empty && property.ListItemItemsSource != null)
                {
                    c.ItemsSource = property.ListItemItemsSource;
                }
                dataGrid.ColumnDefinitions.Add(c);
            }

            // Bindings go through the wrapper's setter methods rather than straight onto the inner
            // grid.
            grid.SetItemsSourceBinding(property.CreateBinding());
            if (!string.IsNullOrWhiteSpace(tp.RowHeaderPath))
                grid.SetRowHeadersSourceBinding(new Binding(tp.RowHeaderPath) { Mode = BindingMode.OneWay });
            if (!string.IsNullOrWhiteSpace(tp.ColumnHeaderPath))
                grid.SetColumnHeadersSourceBinding(new Binding(tp.ColumnHeaderPath) { Mode = BindingMode.OneWay });

            dataGrid.RowHeadersFormatString = tp.RowHeaderFormatString;
            dataGrid.ColumnHeadersFormatString = tp.ColumnHeaderFormatString;
            dataGrid.WrapItems = tp.WrapItems;

            SetupDynamicColumnHandling(dataGrid, property, tp);
            
            return grid;
        }

        /// <summary>
        /// Passes the item's refresh triggers to the subscription manager for this grid.
        /// </summary>
        private void SetupDynamicColumnHandling(LocalDataGrid dataGrid, PropertyItem property, DataGridPropertyItem tp)
        {
            subscriptionManager.SetupDynamicColumnHandling(dataGrid, property, tp.RefreshTriggers);
        }
        

        /// <summary>
        /// The go-to button is enabled only while the selection is a ReferenceViewModel.
        /// </summary>
        private static bool CanGoToReference(ComboBox c)
        {
            return c.SelectedItem is ReferenceViewModel;
        }

        /// <summary>
        /// Shows the create-concept dialog inside an undo transaction and, on OK, stores a
        /// reference to the new concept in the property.
        /// </summary>
        private void CreateConcept(ComboBox c, ReferencePropertyItem rpi)
        {
            if (rpi == null || DialogService == null)
                return;

            Concept parent = null;
            var pogPanelAttribute = rpi.GetAttribute<ValidParentAttribute>();

            // With a ValidParentAttribute, the parent is read from the edited concept's reference
            // named by ParentReference; parent stays null if the data context is not a Concept,
            // the descriptor is missing or its value is not a reference.
            if (pogPanelAttribute != null)
            {
                if ((c.DataContext as Concept) is {} selectedConcept)
                {
                    var parentReferenceDescriptor = rpi.GetDescriptor(pogPanelAttribute.ParentReference);
                    
                    if (parentReferenceDescriptor?.GetValue(selectedConcept) is IReference parentReference)
                        parent = parentReference.Value as Concept;
                }
            }

            var workspace = WorkspaceService?.GetCurrentWorkspace();
            if (workspace == null)
                return;

            // The scope wraps the dialog and the value change, and Complete runs whether the
            // dialog was accepted or cancelled.
            using (var undoCapture = new UndoTransactionScope(workspace.GetUndoRedoService(), null, null))
            {
                var result = DialogService.ShowDialog<CreateConceptViewModel>(
                    v => {
                        v.Initialize(workspace, rpi.GetConceptType(), parent);
                    }, true);

                if (result.DialogResult == DialogResult.OK)
                {
                    // The property type is built with a constructor that takes the created
                    // concept, so that type must offer one.
                    var value = Activator.CreateInstance(rpi.Descriptor.PropertyType, result.CreatedConcept);
                    
                    // The item list is refreshed before the value is set, so the new concept is
                    // already among the items when the selection binding updates.
                    c.GetBindingExpression(ItemsControl.ItemsSourceProperty)
                        ?.UpdateTarget();
                        
                    rpi.SetValue(c.DataContext, value);
                }

                undoCapture.Complete();
            }
        }

        /// <summary>
        /// Lays out the reference combo box in a stretching first column, with the go-to and create
        /// buttons in two auto-sized columns.
        /// </summary>
        private FrameworkElement CreateConceptSelector(ReferencePropertyItem rpi)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });

            var combo = new ComboBox();
            // Set before both bindings below, so the selected value and every list item pass
            // through the same converter.
            rpi.Converter = ReferenceToViewModelConverter;
            
            ListConverter<ReferenceViewModel> c = new ListConverter<ReferenceViewModel>(rpi.Converter);
            
            Binding itemSource;
            // Without an items source descriptor the list comes from the item's own AllConcepts
            // property, using the item as binding source.
            if (rpi.ItemsSourceDescriptor == null)
            {
                itemSource = new Binding("AllConcepts") { Source = rpi, Converter = c };
            }
            else
            {
                itemSource = new Binding(rpi.ItemsSourceDescriptor.Name) { Converter = c };
            }
            
            combo.SetBinding(ItemsControl.ItemsSourceProperty, itemSource);
            combo.SetBinding(Selector.SelectedItemProperty, rpi.CreateBinding());

            // TryFindResource returns null if the template is missing, leaving the combo's default
            // item display.
            combo.ItemTemplate =
                Application.Current.TryFindResource("ConceptSelectorTemplate") as DataTemplate;

            Validation.SetErrorTemplate(combo, null);

            // CanExecute is tied to CanGoToReference, so the button is disabled until a reference
            // view model is selected.
            Button goTo = new Button
            {
                Command = new DelegateCommand(() => GoToReference(combo), () => CanGoToReference(combo)),
                Style = Application.Current.TryFindResource("NavigationWindowForwardButtonStyle") as Style,
                Margin = new Thickness(4, 0, 0, 0),
                ToolTip = this.GetLocalizedString(LocalizationKeys.GoToConcept)
            };

            Button create = new Button
            {
                Command = new DelegateCommand(() => CreateConcept(combo, rpi)),
                Style = Application.Current.TryFindResource("CreateConceptButtonStyle") as Style,
                Margin = new Thickness(4, 0, 0, 0),
                ToolTip = this.GetLocalizedString(LocalizationKeys.AddNewConcept)
            };

            // The combo box stays in column 0 by default; only the buttons need a column set.
            Grid.SetColumn(goTo, 1);
            grid.Children.Add(combo);
            grid.Children.Add(goTo);
            Grid.SetColumn(create, 2);
            grid.Children.Add(create);

            return grid;
        }

        /// <summary>
        /// Plain WPF version of a concept table: text columns only and no add or delete menu.
        /// </summary>
        private FrameworkElement CreateWpfConceptTable(ConceptTablePropertyItem propertyItem)
        {
            var grid = new System.Windows.Controls.DataGrid
            {
                AutoGenerateColumns = propertyItem.Columns.Count == 0,
                Background = Brushes.White,
                HorizontalAlignment = propertyItem.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left,
                VerticalAlignment = propertyItem.FillTab ? VerticalAlignment.Stretch : VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Stretch,
            };

            foreach (var c in propertyItem.Columns)
            {
                if (c.PropertyName == string.Empty && propertyItem.ListItemItemsSource != null)
                {
                    c.ItemsSource = propertyItem.ListItemItemsSource;
                }
                var column = new DataGridTextColumn
                {
                    Header = c.Header,
                    Binding = new Binding(c.PropertyName),
                };
                grid.Columns.Add(column);
            }
            grid.SetBinding(ItemsControl.ItemsSourceProperty, propertyItem.CreateBinding());

            grid.Background = Brushes.White;
            grid.VerticalAlignment = propertyItem.FillTab ? VerticalAlignment.Stretch : VerticalAlignment.Top;
            grid.VerticalContentAlignment = VerticalAlignment.Stretch;
            grid.HorizontalAlignment = propertyItem.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left;

            return grid;
        }

        /// <summary>
        /// Without a workspace service it falls back to the plain WPF table.
        /// </summary>
        private FrameworkElement CreateConceptTable(ConceptTablePropertyItem propertyItem)
        {
            if (WorkspaceService == null)
                return CreateWpfConceptTable(propertyItem);

            var grid = new ConceptTable
            {
                AutoGenerateColumns = propertyItem.Columns.Count == 0,
                AutoInsert = propertyItem.ListCanAdd,
                Background = Brushes.White,
                CanDelete = propertyItem.ListCanRemove,
                CanInsert = propertyItem.ListCanAdd,
                ColumnsContextMenu = null,
                ControlFactory = this.dataGridControlFactory,
                CellDefinitionFactory = this.dataGridCellDefinitionFactory,
                IsEasyInsertByKeyboardEnabled = true,
                IsEasyInsertByMouseEnabled = false,
                HorizontalAlignment = propertyItem.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left,
                InputDirection = propertyItem.InputDirection,
                RowHeaderWidth = GridLength.Auto,
                RowsContextMenu = CreateRowsContextMenu(),
                VerticalAlignment = propertyItem.FillTab ? VerticalAlignment.Stretch : VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                WorkspaceService = WorkspaceService
            };

            foreach (var c in propertyItem.Columns)
            {
                if (c.PropertyName == string.Empty && propertyItem.ListItemItemsSource != null)
                {
                    c.ItemsSource = propertyItem.ListItemItemsSource;
                }
                grid.ColumnDefinitions.Add(c);
            }

            grid.SetBinding(PropertyTools.Wpf.DataGrid.ItemsSourceProperty, propertyItem.CreateBinding());

            grid.ControlFactory = this.dataGridControlFactory;
            grid.Background = Brushes.White;
            grid.VerticalAlignment = propertyItem.FillTab ? VerticalAlignment.Stretch : VerticalAlignment.Top;
            grid.VerticalContentAlignment = VerticalAlignment.Stretch;
            grid.HorizontalAlignment = propertyItem.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left;
            
            dataGridSelectionHighlightHandler.SetupCellSelectionHighlighting(grid);
            
            return grid;
        }

        /// <summary>
        /// Sends the selected reference's concept to the workspace as the new selection, naming
        /// this factory as sender; a view model with no concept does nothing.
        /// </summary>
        private void GoToReference(ComboBox c)
        {
            if (CanGoToReference(c))
            {
                ReferenceViewModel rvm = c.SelectedItem as ReferenceViewModel;
                if (rvm != null && rvm.Concept != null)
                    this.WorkspaceService?.SetSelectedConcepts(this, new[] { rvm.Concept });
            }
        }

        #region MyRegion

        /// <summary>
        /// Keys for the selector buttons' tooltips, passed to GetLocalizedString.
        /// </summary>
        private enum LocalizationKeys
        {
            GoToConcept,
            AddNewConcept,
        }

        #endregion

        #region Button property handler

        /// <summary>
        /// Builds a button that, when clicked, calls a method named by ActionHandler on the
        /// button's data context.
        /// </summary>
        protected virtual FrameworkElement CreateButtonControl(ButtonPropertyItem property,
            PropertyControlFactoryOptions options)
        {
            // ButtonText is used when it is not blank; otherwise the display name labels the
            // button.
            var button = new Button
            {
                Content = !string.IsNullOrWhiteSpace(property.ButtonText) ? property.ButtonText : property.DisplayName,
                ToolTip = property.Description,
                Margin = new Thickness(0, 4, 0, 4),
                Padding = new Thickness(10, 5, 10, 5),
                HorizontalAlignment = property.FillTab ? HorizontalAlignment.Stretch : HorizontalAlignment.Left
            };

            Action action = () =>
            {
                // The method is looked up by name on the data context when clicked, not when
                // built, so a changed data context is honoured; if none is found nothing happens.
                var methodInfo = button.DataContext?.GetType().GetMethod(property.ActionHandler);
                if (methodInfo == null)
                    return;

                try
                {
                    // Called with no arguments, so the handler must take no parameters; any
                    // exception it throws is swallowed.
                    methodInfo.Invoke(button.DataContext, null);
                }
                catch (Exception)
                {
                }
            };
            // The command is wrapped with telemetry under the item's CommandName, using the logger
            // from the constructor, which may be null.
            button.Command = new DelegateCommand(action).WithTelemetry(property.CommandName, this.telemetryLogger, TelemetryEventSources.PropertyGrid);

            return button;
        }
        
        /// <summary>
        /// Set by the main constructor; null when no logger was supplied.
        /// </summary>
        private readonly ITelemetryLogger? telemetryLogger;
        #endregion
        
    }
}
