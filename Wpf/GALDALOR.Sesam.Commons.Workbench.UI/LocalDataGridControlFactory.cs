/*
 * Builds the WPF controls for data-grid cells. It turns the custom definitions from
 * LocalDataGridCellDefinitionFactory into concept combo boxes, number-format editors and
 * multi-select lists, and adds behaviors to standard text cells. The display and edit paths branch
 * on the definition's type, and anything unrecognized goes to the base factory. The dialog and
 * localization services go to the number-format editor, and the event aggregator goes to the
 * link-following behavior on read-only link cells.
 */
using Microsoft.Xaml.Behaviors;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Presentation.Controls;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LocalDataGridControlFactory : DataGridControlFactory
    {
        private readonly IDialogService dialogService;
        private readonly ILocalizationService localizationService;
        private readonly IEventAggregator eventAggregator;

        public LocalDataGridControlFactory(IDialogService dialogService, ILocalizationService localizationService, IEventAggregator eventAggregator) : base()
        {
            this.dialogService = dialogService;
            this.localizationService = localizationService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Cached after the first successful lookup; while the resource is missing, each access
        /// searches again and returns null.
        /// </summary>
        private DataTemplate dv;
        private DataTemplate ConceptSelectorTemplate => dv ?? (dv = Application.Current.TryFindResource("ConceptSelectorTemplate") as DataTemplate);

        protected override FrameworkElement CreateDisplayControlOverride(CellDefinition d)
        {
            var rd = d as ReferenceCellDefinition;
            if (rd != null)
            {
                return CreateConceptDisplayControl(rd);
            }

            return base.CreateDisplayControlOverride(d);
        }

        protected override FrameworkElement CreateEditControlOverride(CellDefinition d)
        {
            // Quantity cells only have their converter swapped, replacing any number converter
            // ApplyProperties set, and they still fall through to the base factory for the editor
            // itself.
            if (d is QuantityCellDefinition quantityCellDefinition)
            {
                quantityCellDefinition.Converter = new QuantityConverter { SourceType = quantityCellDefinition.SourceType };
            }
            else if (d is ReferenceCellDefinition refDefinition)
            {
                return CreateConceptSelector(refDefinition);
            }
            else if (d is NumberFormatCellDefinition numberFormatDefinition)
            {
                return CreateNumberFormatEditor(numberFormatDefinition);
            }
            else if (d is MultiSelectCellDefinition multiSelectDefinition)
            {
                return CreateMultipleSelectionComboBox(multiSelectDefinition);
            }

            return base.CreateEditControlOverride(d);
        }

        /// <summary>
        /// Both text-block overloads go through CustomizeTextBlock; if the base returns something
        /// other than a TextBlock, the cast yields null, which CustomizeTextBlock tolerates.
        /// </summary>
        protected override FrameworkElement CreateTextBlockControl(CellDefinition d)
        {
            var element = base.CreateTextBlockControl(d);
            CustomizeTextBlock(d, element as TextBlock);
            return element;
        }

        protected override FrameworkElement CreateTextBlockControl(SelectorCellDefinition d)
        {
            var element = base.CreateTextBlockControl(d);
            CustomizeTextBlock(d, element as TextBlock);
            return element;
        }

        protected override FrameworkElement CreateTextBox(TextCellDefinition d)
        {
            // The direct cast assumes the base returns a TextBox and throws otherwise.
            var textBox = (TextBox)base.CreateTextBox(d);
            Interaction.GetBehaviors(textBox).Add(new TextBoxKeyDownBehavior());
            textBox.IsUndoEnabled = false;
            return textBox;
        }

        private FrameworkElement CreateConceptDisplayControl(ReferenceCellDefinition rd)
        {
            var cont = new ContentControl
            {
                ContentTemplate = ConceptSelectorTemplate,
                Margin = new Thickness(4, 0, 4, 0)
            };

            cont.SetBinding(ContentControl.ContentProperty, CreateBinding(rd));
            return cont;
        }

        private void CustomizeTextBlock(CellDefinition d, TextBlock textBlock)
        {
            // Read-only cells are drawn in royal blue. Read-only link cells get a follow-link
            // behavior and return early, so they never receive the mouse-enter behavior that every
            // other text block gets. An editable LinkCellDefinition gets no link behavior.
            if (d.IsReadOnly && textBlock != null)
            {
                textBlock.Foreground = Brushes.RoyalBlue;

                if (d is LinkCellDefinition linkCellDefinition)
                {
                    Interaction.GetBehaviors(textBlock).Add(new TextBlockFollowLinkBehavior(linkCellDefinition.Link, eventAggregator));
                    return;
                }
            }

            if (textBlock != null)
            {
                Interaction.GetBehaviors(textBlock).Add(new TextBlockMouseEnterBehavior());
            }
        }

        private FrameworkElement CreateConceptSelector(SelectorCellDefinition d)
        {
            var comboBox = new ComboBox { ItemTemplate = ConceptSelectorTemplate };

            // The items-source binding wraps the definition's converter in a ListConverter of
            // ReferenceViewModel; without ItemsSourceProperty the combo box has no items source at
            // all.
            var converter = new ListConverter<ReferenceViewModel>(d.Converter);
            if (d.ItemsSourceProperty != null)
            {
                comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(d.ItemsSourceProperty) { Converter = converter });
            }

            comboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding(d));
            return comboBox;
        }

        private FrameworkElement CreateNumberFormatEditor(CellDefinition d)
        {
            FrameworkElement fe = new NumberFormatEditor(dialogService, localizationService);
            fe.SetBinding(NumberFormatEditor.TextProperty, CreateBinding(d));
            return fe;
        }


        private FrameworkElement CreateMultipleSelectionComboBox(MultiSelectCellDefinition d)
        {
            // A fixed ItemsSource is set first, and a binding from ItemsSourceProperty replaces it
            // when one is given. The selection binds two-way straight to BindingPath, without the
            // definition's converter.
            var comboBox = new MultiSelectComboBox { ItemsSource = d.ItemsSource };

            if (d.ItemsSourceProperty != null)
            {
                comboBox.SetBinding(MultiSelectComboBox.ItemsSourceProperty, new Binding(d.ItemsSourceProperty));
            }

            comboBox.SetBinding(MultiSelectComboBox.SelectedItemsProperty, new Binding(d.BindingPath) { Mode = BindingMode.TwoWay });
            return comboBox;
        }
    }
}
