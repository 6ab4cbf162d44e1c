/*
 * Builds a WPF GridView that lists the currently selected concepts in columns. The item set comes
 * from the workspace selection at construction. It is replaced on each selection message from
 * another sender and cleared when the workspace closes. Setting Items announces a change of View,
 * and each read of View builds a fresh GridView whose columns come from the list-view definition
 * of the concepts' biggest common type. Each column's cell template depends on the property type:
 * a coloured square for Color, converted text for references, formatted text otherwise.
 */
using PropertyTools.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class ListViewModel : ToolViewModel
    {
        private enum LocalizationKeys
        {
            Title
        }

        /// <summary>
        /// Header styles are built once in the static constructor and shared by every instance and
        /// column; each one only sets the horizontal content alignment of a column header.
        /// </summary>
        private static Style CenterAlignmentStyle { get; set; }

        private static Style LeftAlignmentStyle { get; set; }

        private static Style RightAlignmentStyle { get; set; }

        /// <summary>
        /// Null when nothing is selected; View then returns null too.
        /// </summary>
        IEnumerable<Concept> items;

        private readonly IEventAggregator eventAggregator;
        private readonly IListViewProvider listViewProvider;

        static ListViewModel()
        {
            RightAlignmentStyle = new Style(typeof(GridViewColumnHeader));
            RightAlignmentStyle.Setters.Add( new Setter( Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right )     );

            CenterAlignmentStyle = new Style(typeof(GridViewColumnHeader));
            CenterAlignmentStyle.Setters.Add(new Setter( Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center )  );

            LeftAlignmentStyle = new Style(typeof(GridViewColumnHeader));
            LeftAlignmentStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left)   );
        }

        public ListViewModel(ILocalizationService localizationService, IWorkspaceService workspaceService, IEventAggregator eventAggregator)
            : base(localizationService)
        {
            // The localization service also serves as the list-view provider; a service that does
            // not implement IListViewProvider leaves this field null.
            this.listViewProvider = this.LocalizationService as IListViewProvider;
            this.eventAggregator = eventAggregator;

            this.Title = this.GetLocalizedString(LocalizationKeys.Title);
            // Items is filled from the current workspace selection before subscribing, so the list
            // is populated even if no message arrives later.
            SetItems(workspaceService.GetSelectedConcepts().ToList());

            if (this.eventAggregator != null)
            {
                eventAggregator.Subscribe<WorkspaceChangedMessage>(HandleWorkspaceChanged);
                eventAggregator.Subscribe<SelectionChangedMessage>(HandleSelectionChanged);
            }
        }

        /// <summary>
        /// Returns null without items and an empty GridView when TypeHelper finds no common type.
        /// Otherwise each table column is matched by name to a property of the common type; a
        /// missing property throws ConceptException, which aborts the whole view.
        /// </summary>
        private GridView CreateView()
        {
            if (this.Items == null)
            {
                return null;
            }

            GridView view = new GridView();

            Type commonType = TypeHelper.FindBiggestCommonType(this.Items);

            if (commonType != null)
            {
                var view2 = this.listViewProvider.GetListView(commonType);
                foreach (var column in view2.TableColumns)
                {
                    var pi = commonType.GetProperty(column.Name);
                    if (pi == null)
                    {
                        throw new ConceptException("Property not found: " + column.Name);
                    }
                    var pt = pi.PropertyType;

                    var frameworkElementFactory = CreateElementFactory(pt, column);

                    // The template's DataType is the common type, and the factory binds to
                    // column.Name on each row item.
                    var cellTemplate = new DataTemplate
                    {
                        VisualTree = frameworkElementFactory,
                        DataType = commonType,
                    };

                    view.Columns.Add(
                        new GridViewColumn
                        {
                            Header = column.Header,
                            HeaderContainerStyle = this.GetHeaderContainerStyle(column.Alignment),
                            CellTemplate = cellTemplate
                        });
                }
            }

            return view;
        }

        /// <summary>
        /// Alignment strings are matched exactly and case-sensitively: "Right" and "Left" pick
        /// their style, while "right", null or any other value gives the centred style.
        /// </summary>
        private Style GetHeaderContainerStyle(string alignment)
        {
            switch (alignment)
            {
                case "Right":
                    return RightAlignmentStyle;
                case "Left":
                    return LeftAlignmentStyle;
                default:
                    return CenterAlignmentStyle;
            }
        }

        /// <summary>
        /// Color properties get a centred 12 by 12 rectangle whose Fill binds through
        /// ColorToBrushConverter. Every other type gets a TextBlock bound to the property with the
        /// column's format string, adding ReferenceToViewModelConverter when the type implements
        /// IReference; its text alignment follows the same mapping as the header.
        /// </summary>
        private static FrameworkElementFactory CreateElementFactory(Type propertyType, ConceptCore.Localization.TableColumn column)
        {
            if (propertyType == typeof(Color))
            {
                var rectangleFactory = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
                rectangleFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                rectangleFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                rectangleFactory.SetValue(FrameworkElement.WidthProperty, 12.0);
                rectangleFactory.SetValue(FrameworkElement.HeightProperty, 12.0);
                rectangleFactory.SetBinding(System.Windows.Shapes.Rectangle.FillProperty, new Binding(column.Name) { Converter = new ColorToBrushConverter() });
                return rectangleFactory;
            }

            IValueConverter converter = null;
            if (typeof(IReference).IsAssignableFrom(propertyType))
            {
                converter = new ReferenceToViewModelConverter();
            }

            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(TextBlock.TextAlignmentProperty, ConvertColumnTextAlignment(column.Alignment));
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding(column.Name) { StringFormat = column.FormatString, Converter = converter});
            return textBlockFactory;
        }

        /// <summary>
        /// Same exact-match rule as GetHeaderContainerStyle, so header and cells fall back to
        /// centre together.
        /// </summary>
        private static TextAlignment ConvertColumnTextAlignment(string alignment)
        {
            switch(alignment)
            {
                case "Right":
                    return TextAlignment.Right;
                case "Left":
                    return TextAlignment.Left;
                default:
                    return TextAlignment.Center;
            }
        }

        public IEnumerable<Concept> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                // View has no backing field, so announcing its change makes bindings read it again
                // and build a new GridView for the new items.
                if (SetValue(ref items, value))
                {
                    RaisePropertyChanged(nameof(this.View));
                }
            }
        }

        /// <summary>
        /// Builds a new GridView on every read; nothing is cached.
        /// </summary>
        public GridView View
        {
            get { return this.CreateView(); }
        }

        private void HandleSelectionChanged(SelectionChangedMessage m)
        {
            // Selections this view model sent itself are ignored.
            if (m.Sender == this)
            {
                return;
            }

            SetItems(m.GetSelectedConcepts().ToArray());
        }

        private void HandleWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            // Only Closed is handled, by clearing the list; other actions leave Items as they are.
            switch (msg.Action)
            {
                case WorkspaceChangeAction.Closed:
                    SetItems(null);
                    break;
            }
        }

        /// <summary>
        /// Null or empty input sets Items to null rather than to an empty list. With
        /// expandComposites set, a CompositeConcept with children is replaced by those children, so
        /// one composite with 4 children gives 4 rows; otherwise each concept is kept as is, and
        /// one that is not a Concept becomes a null entry through the as cast.
        /// </summary>
        private void SetItems(IList<IConcept> concepts, bool expandComposites = false)
        {
            if (concepts == null || !concepts.Any())
            {
                Items = null;
                return;
            }

            var list = new List<Concept>();
            foreach (var concept in concepts)
            {
                var compositeConcept = concept as CompositeConcept;
                if (expandComposites && compositeConcept != null && compositeConcept.Children.Count > 0)
                {
                    list.AddRange(compositeConcept.Children);
                }
                else
                {
                    list.Add(concept as Concept);
                }
            }
            Items = list;
        }
    }
}
