/*
 * Chooses which kind of data-grid cell to build for a property, then sets the value converter that
 * cell uses. CreateCellDefinitionOverride picks the cell type by testing the property's type, its
 * attributes and finally its current value in a fixed order, and falls back to the base factory.
 * ApplyProperties fills in a definition after the base has applied its own settings, mostly by
 * replacing the converter according to the property type. Converter instances are created once per
 * factory and reused, while number converters are built fresh from the current workspace's
 * number-format settings.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Quantities;
using PropertyTools.Wpf;
using System;
using System.Linq;
using Vector = GALDALOR.Sesam.Commons.ConceptCore.Vector;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LocalDataGridCellDefinitionFactory : CellDefinitionFactory
    {
        /// <summary>
        /// May be null; the number-formatting steps below then do nothing and leave the converter
        /// as it was.
        /// </summary>
        private readonly IWorkspaceService workspaceService;
        /// <summary>
        /// These converters are shared by every cell definition this factory configures rather than
        /// created per cell.
        /// </summary>
        private readonly ReferenceToViewModelConverter referenceToViewModelConverter = new ReferenceToViewModelConverter();
        private readonly CollectionToStringConverter collectionToStringConverter = new CollectionToStringConverter();
        private readonly ColorToMediaColorConverter colorToMediaColorConverter = new ColorToMediaColorConverter();
        private readonly Direction3DConverter direction3DConverter = new Direction3DConverter();
        private readonly Position3DConverter position3DConverter = new Position3DConverter();
        private readonly Rectangle3DConverter rectangle3DConverter = new Rectangle3DConverter();
        private readonly OneVector3DConverter oneVector3DConverter = new OneVector3DConverter();
        private readonly OneVectorConverter oneVectorConverter = new OneVectorConverter();
        private readonly VectorConverter vectorConverter = new VectorConverter();

        public LocalDataGridCellDefinitionFactory(IWorkspaceService workspaceService)
        {
            this.workspaceService = workspaceService;
        }

        /// <summary>
        /// The first matching test wins, so a Color or quantity property never reaches the
        /// attribute checks, and an enum marked with MultipleSelectionAttribute becomes a
        /// multi-select cell rather than a selector.
        /// </summary>
        protected override CellDefinition CreateCellDefinitionOverride(CellDescriptor cd)
        {
            if (TypeHelper.Is(cd.PropertyType, typeof(Color)))
            {
                return new ColorCellDefinition { Converter = colorToMediaColorConverter };
            }

            if (TypeHelper.Is(cd.PropertyType, typeof(QuantityTypes.IQuantity)))
            {
                return new QuantityCellDefinition { SourceType = cd.PropertyType };
            }

            if (TypeHelper.Is(cd.PropertyType, typeof(IReference)))
            {
                return new ReferenceCellDefinition();
            }

            if (cd.Attributes.OfType<MultipleSelectionAttribute>().Any())
            {
                return new MultiSelectCellDefinition();
            }

            if (cd.Attributes.OfType<NumberFormatAttribute>().Any())
            {
                return new NumberFormatCellDefinition();
            }

            if (TypeHelper.Is(cd.PropertyType, typeof(Enum)))
            {
                var orderedValues = EnumHelper.GetOrderedValues(cd.PropertyType);
                return new SelectorCellDefinition { ItemsSource = orderedValues };
            }

            // Only reached when no test above matched. The current value is read from the row
            // item, so the cell type here depends on the value, not the declared type; a null
            // value or missing descriptor falls through to the base.
            var link = cd.Descriptor?.GetValue(cd.Item) as IObjectLink;
            if (link != null)
            {
                return new LinkCellDefinition { Link = link };
            }

            return base.CreateCellDefinitionOverride(cd);
        }

        protected override void ApplyProperties(CellDefinition cd, CellDescriptor d)
        {
            // The base runs first so that any converter assigned below replaces the one it set.
            base.ApplyProperties(cd, d);

            var type = d.PropertyType;
            var attributes = d.Attributes.ToList();
            var refCd = cd as ReferenceCellDefinition;
            if (refCd != null)
            {
                refCd.Converter = referenceToViewModelConverter;
            }

            var selectorCd = cd as SelectorCellDefinition;
            if (selectorCd != null)
            {
                var source = attributes.OfType<ItemsSourcePropertyAttribute>().FirstOrDefault();

                if (source != null)
                {
                    selectorCd.ItemsSourceProperty = source.PropertyName;
                }

                var selectedValuePath = attributes.OfType<SelectedValuePathAttribute>().FirstOrDefault();

                if (selectedValuePath != null)
                {
                    selectorCd.SelectedValuePath = selectedValuePath.Path;
                }
            }

            // Quantities and properties marked TryFormatNumberAttribute get a converter using the
            // workspace's scientific-notation thresholds and digit count; without a current
            // Workspace the earlier converter stays.
            if (attributes.OfType<TryFormatNumberAttribute>().Any() || TypeHelper.Is(d.PropertyType, typeof(QuantityTypes.IQuantity)))
            {
                var currentWorkspace = workspaceService?.GetCurrentWorkspace() as Workspace;
                if (currentWorkspace != null)
                {
                    cd.Converter = new PossibleNumberConverter { DoubleFormatter = new DoubleFormatter(currentWorkspace.ShowScientificNotationGreaterThanOrEqualTo, currentWorkspace.ShowScientificNotationLessThan, currentWorkspace.NumberOfDigits) };
                }
            }

            // Each of the following checks assigns cd.Converter in turn, so when several match,
            // the last one wins; for example, a list property marked TryFormatNumberAttribute ends
            // up with the collection converter.
            if (TypeHelper.Is(type, typeof(Color)))
            {
                cd.Converter = colorToMediaColorConverter;
            }

            if (TypeHelper.Is(type, typeof(System.Collections.IList)))
            {
                cd.Converter = collectionToStringConverter;
            }

            if (TypeHelper.Is(type, typeof(Direction3D)))
            {
                cd.Converter = direction3DConverter;
            }

            if (TypeHelper.Is(type, typeof(Position3D)))
            {
                cd.Converter = position3DConverter;
            }

            if (TypeHelper.Is(type, typeof(Rectangle3D)))
            {
                cd.Converter = rectangle3DConverter;
            }

            // Vector3D and Vector here are the aliased types from the usings at the top, and
            // Vector is distinct from OBBEBEX.One.Geometry.Vector below.
            if (TypeHelper.Is(type, typeof(Vector3D)))
            {
                cd.Converter = oneVector3DConverter;
            }

            if (TypeHelper.Is(type, typeof(OBBEBEX.One.Geometry.Vector)))
            {
                cd.Converter = oneVectorConverter;
            }

            if (TypeHelper.Is(type, typeof(Vector)))
            {
                cd.Converter = vectorConverter;
            }

            // Doubles and nullable doubles also get a workspace-based formatter, built on each
            // call, so the cell uses the settings in force when it is configured.
            if (TypeHelper.Is(type, typeof(double)) || TypeHelper.Is(type, typeof(double?)))
            {
                var currentWorkspace = workspaceService?.GetCurrentWorkspace() as Workspace;
                if (currentWorkspace != null)
                {
                    cd.Converter = new PossibleNumberConverter { DoubleFormatter = new DoubleFormatter(currentWorkspace.ShowScientificNotationGreaterThanOrEqualTo, currentWorkspace.ShowScientificNotationLessThan, currentWorkspace.NumberOfDigits) };
                }
            }
        }
    }

    /// <summary>
    /// Definition for a cell with a editable number format.
    /// This cell edits a string, but uses a custom editor.
    /// </summary>
    public class NumberFormatCellDefinition : CellDefinition
    {
    }

    /// <summary>
    /// Carries the property's declared type so the control factory can build a QuantityConverter
    /// for it when the cell is edited.
    /// </summary>
    public class QuantityCellDefinition : TextCellDefinition
    {
        public Type SourceType { get; set; }
    }

    /// <summary>
    /// Selects the concept display and combo-box editor in LocalDataGridControlFactory and receives
    /// the reference-to-view-model converter in ApplyProperties.
    /// </summary>
    public class ReferenceCellDefinition : SelectorCellDefinition
    {
    }

    /// <summary>
    /// Makes the control factory build a MultiSelectComboBox bound two-way to the property.
    /// </summary>
    public class MultiSelectCellDefinition : SelectorCellDefinition
    {
    }
}
