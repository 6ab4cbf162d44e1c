/*
 * Defines a plot line series that lets the user choose a data provider (and, when that provider
 * has them, a sub-source), a named data source within it, an optional group item, and the X and Y
 * fields with their units. It then builds an OxyPlot line series from those choices. The
 * selections form a chain: each setter raises change notifications for the properties derived from
 * it. The change callbacks fill in the next level when exactly one choice exists, and they reset a
 * unit when its field's type changes. GetItemsSource and GetActualDataSource resolve the chosen
 * DataSource from the current state, and field lists, field types, units and CreateSeries all read
 * through them. CreateSeries maps items through property descriptors with unit conversion, or by
 * column index into list rows when the field names are not properties.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.One.Graphics;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using OxyPlot;
using OxyPlot.Series;
using QuantityTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Concept that must sit under a Plot. It holds the style and data selection for one line and
/// reports whether the results behind it are current.
/// </summary>
[RequiredParent([typeof(Plot)])]
public class LineSeries : Concept, IContainsResults
{
    /// <summary>
    /// Starts visible for both constructors; the parent constructor sets it again.
    /// </summary>
    private bool isVisible = true;

    /// <summary>
    /// When false, OnSourceChanged and OnSubSourceChanged return early, so no single choice is
    /// filled in automatically.
    /// </summary>
    private bool autoUpdateFieldsOnSourceChanged;
    private Color color;
    private double thickness;
    private double markerSize;
    private string? title;
    private string? unitX;
    private string? unitY;
    private LineStyle lineStyle;
    private MarkerType markerType;
    private MarkerFillMode markerFillMode;
    /// <summary>
    /// Both references are resolved on each read through the Source and SubSource getters.
    /// </summary>
    private Reference<IPlottableDataSourceProvider> source;
    private Reference<IPlottableDataSourceProvider> subSource;
    /// <summary>
    /// Holds a DataSource.Name chosen from ItemsSources, and is matched by name in GetItemsSource.
    /// </summary>
    private string? itemsSource;
    private string? subItemsSource;
    /// <summary>
    /// Names a property of the items, or a column name listed by AvailableDataFieldsX or
    /// AvailableDataFieldsY.
    /// </summary>
    private string? dataFieldX;
    private string? dataFieldY;

    /// <summary>
    /// Leaves thickness and marker size at zero; only auto update is switched on.
    /// </summary>
    public LineSeries()
    {
        this.autoUpdateFieldsOnSourceChanged = true;
    }

    /// <summary>
    /// Defaults used for a series created under a parent: line thickness 2, automatic color, marker
    /// size 3.
    /// </summary>
    public LineSeries(CompositeConcept parent, string name)
        : base(parent, name)
    {
        this.autoUpdateFieldsOnSourceChanged = true;
        this.thickness = 2;
        this.color = Colors.Automatic;
        this.isVisible = true;
        this.markerSize = 3;
    }

    [DataMember]
    [Scriptable(true)]
    public string? Title
    {
        get => this.title;
        set => this.SetValue(ref this.title, value);
    }

    [Browsable(false)]
    [DataMember]
    [Scriptable(true)]
    public bool IsVisible
    {
        get => this.isVisible;
        set => this.SetValue(ref this.isVisible, value);
    }

    [DataMember]
    [DependsOn(nameof(DataFieldX))]
    [ItemsSourceProperty(nameof(UnitsX))]
    [Scriptable(true)]
    public string? UnitX
    {
        get => this.unitX;
        set
        {
            // Only an actual change re-notifies AreResultsUpToDate, whose getter treats a blank
            // UnitX as incomplete.
            if (this.SetValue(ref this.unitX, value))
            {
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [DataMember]
    [DependsOn(nameof(DataFieldY))]
    [ItemsSourceProperty(nameof(UnitsY))]
    [Scriptable(true)]
    public string? UnitY
    {
        get => this.unitY;
        set
        {
            // Same as UnitX: a real change re-notifies AreResultsUpToDate.
            if (this.SetValue(ref this.unitY, value))
            {
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [DataMember]
    [Scriptable(true)]
    public LineStyle LineStyle
    {
        get => this.lineStyle;
        set => this.SetValue(ref this.lineStyle, value);
    }

    [DataMember]
    [Scriptable(true)]
    public Color Color
    {
        get => this.color;
        set => this.SetValue(ref this.color, value);
    }

    [DataMember]
    [Scriptable(true)]
    [ValidNumber]
    public double Thickness
    {
        get => this.thickness;
        set => this.SetValue(ref this.thickness, value);
    }

    [DataMember]
    [Scriptable(true)]
    public MarkerType MarkerType
    {
        get => this.markerType;
        set => this.SetValue(ref this.markerType, value);
    }

    /// <summary>
    /// Declared range is 0 to 20 inclusive; CreateSeries copies the value unchanged into the
    /// OxyPlot series.
    /// </summary>
    [DataMember]
    [GreaterThanOrEqualTo(0)]
    [LessOrEqualTo(20)]
    [Scriptable(true)]
    [ValidNumber]
    public double MarkerSize
    {
        get => this.markerSize;
        set => this.SetValue(ref this.markerSize, value);
    }

    /// <summary>
    /// ValidateMarkerFillMode rejects Hollow while Color is automatic.
    /// </summary>
    [DataMember]
    [Scriptable(true)]
    [ValidationMethod(nameof(ValidateMarkerFillMode))]
    public MarkerFillMode MarkerFillMode
    {
        get => this.markerFillMode;
        set => this.SetValue(ref this.markerFillMode, value);
    }

    /// <summary>
    /// Every provider in the workspace whose full type name equals SourcePropertyType (any type
    /// when that is blank), minus types marked ExcludeFromPlotDataSourceAttribute. The list is
    /// rebuilt on each read.
    /// </summary>
    public IEnumerable<IPlottableDataSourceProvider> ListOfSources =>
        this.GetWorkspace().FindAll<IPlottableDataSourceProvider>()
                           .Where(s =>
                                  (string.IsNullOrWhiteSpace(this.SourcePropertyType)
                                   || s.GetType().FullName == this.SourcePropertyType)
                                  && s.GetType().GetAttribute<ExcludeFromPlotDataSourceAttribute>() == null)
                           .ConcatNull()
                           .ToList();

    /// <summary>
    /// Only sub-sources whose parent source is the current Source.Value; the cast keeps the same
    /// objects.
    /// </summary>
    public IEnumerable<IPlottableDataSourceProvider> ListOfSubSources =>
        this.GetWorkspace().FindAll<IPlottableSubSource>()
            .Where(s => s.GetPlottableParentSource() == this.Source.Value)
            .Select(s => s as IPlottableDataSourceProvider);

    [XmlIgnore]
    [Browsable(false)]
    [DataMember]
    [Scriptable(false)]
    public bool AutoUpdateFieldsOnSourceChanged
    {
        get => this.autoUpdateFieldsOnSourceChanged;

        // Kept out of XML serialization but still a data member.
        set => this.SetValue(ref this.autoUpdateFieldsOnSourceChanged, value, PropertyChangedFlags.NoAutoUpdate);
    }

    [Scriptable(true)]
    [DataMember]
    [ItemsSourceProperty(nameof(ListOfSources))]
    [RequiredReference]
    public Reference<IPlottableDataSourceProvider> Source
    {
        get
        {
            this.ResolveReference(ref this.source);
            return this.source;
        }
        set
        {
            // When the reference actually changes, OnSourceChanged runs and every selection
            // further down the chain is re-notified. ItemsSource, the data fields and the units
            // keep their stored names; they are only re-notified, not cleared.
            if (this.SetReferenceWithDependencies(ref this.source, value, nameof(this.Source), PropertyChangedFlags.None, this.OnSourceChanged))
            {
                this.RaisePropertyChanged(nameof(this.HasSubSource));
                this.RaisePropertyChanged(nameof(this.SubSource));
                this.RaisePropertyChanged(nameof(this.ListOfSubSources));
                this.RaisePropertyChanged(nameof(this.ItemsSources));
                this.RaisePropertyChanged(nameof(this.ItemsSource));
                this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                this.RaisePropertyChanged(nameof(this.DataFieldX));
                this.RaisePropertyChanged(nameof(this.DataFieldY));
                this.RaisePropertyChanged(nameof(this.UnitX));
                this.RaisePropertyChanged(nameof(this.UnitY));
                this.RaisePropertyChanged(nameof(this.UnitsX));
                this.RaisePropertyChanged(nameof(this.UnitsY));
                this.RaisePropertyChanged(nameof(this.SubItemsSourceKeys));
                this.RaisePropertyChanged(nameof(this.SubItemsSource));
                this.RaisePropertyChanged(nameof(this.HasSubItems));
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [Scriptable(true)]
    [DataMember]
    [ItemsSourceProperty(nameof(ListOfSubSources))]
    [VisibleBy(nameof(HasSubSource))]
    public Reference<IPlottableDataSourceProvider> SubSource
    {
        get
        {
            this.ResolveReference(ref this.subSource);
            return this.subSource;
        }
        set
        {
            // The reference change, and any ItemsSource that OnSubSourceChanged picks, happen
            // inside one undo scope. Complete is called whether or not the value changed.
            using (var scope = this.BeginUndoScope())
            {
                if (this.SetReferenceWithDependencies(
                                                      ref this.subSource,
                                                      value,
                                                      nameof(this.SubSource),
                                                      PropertyChangedFlags.None,
                                                      this.OnSubSourceChanged))
                {
                    this.RaisePropertyChanged(nameof(this.ItemsSources));
                    this.RaisePropertyChanged(nameof(this.ItemsSource));
                    this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                    this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                    this.RaisePropertyChanged(nameof(this.DataFieldX));
                    this.RaisePropertyChanged(nameof(this.DataFieldY));
                    this.RaisePropertyChanged(nameof(this.UnitX));
                    this.RaisePropertyChanged(nameof(this.UnitY));
                    this.RaisePropertyChanged(nameof(this.UnitsX));
                    this.RaisePropertyChanged(nameof(this.UnitsY));
                    this.RaisePropertyChanged(nameof(this.SubItemsSourceKeys));
                    this.RaisePropertyChanged(nameof(this.SubItemsSource));
                    this.RaisePropertyChanged(nameof(this.HasSubItems));
                    this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
                    this.RaisePropertyChanged(nameof(this.HasSubSource));
                }

                scope.Complete();
            }
        }
    }

    /// <summary>
    /// Stores the Name of a DataSource taken from ItemsSources, which comes from SubSource or
    /// Source.
    /// </summary>
    [Scriptable(true)]
    [DataMember]
    [ItemsSourceProperty(nameof(ItemsSources))]
    [DependsOn(nameof(Source))]
    [SelectedValuePath(nameof(DataSource.Name))]
    public string? ItemsSource
    {
        get => this.itemsSource;
        set
        {
            // A new name changes which DataSource and group items apply, so the sub-items, field
            // lists, fields and units are re-notified.
            if (this.SetValue(ref this.itemsSource, value))
            {
                this.RaisePropertyChanged(nameof(this.SubItemsSourceKeys));
                this.RaisePropertyChanged(nameof(this.SubItemsSource));
                this.RaisePropertyChanged(nameof(this.HasSubItems));
                this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                this.RaisePropertyChanged(nameof(this.DataFieldX));
                this.RaisePropertyChanged(nameof(this.DataFieldY));
                this.RaisePropertyChanged(nameof(this.UnitX));
                this.RaisePropertyChanged(nameof(this.UnitY));
                this.RaisePropertyChanged(nameof(this.UnitsX));
                this.RaisePropertyChanged(nameof(this.UnitsY));
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [Scriptable(true)]
    [DataMember]
    [ItemsSourceProperty(nameof(SubItemsSourceKeys))]
    [VisibleBy(nameof(HasSubItems))]
    [DependsOn(nameof(ItemsSource))]
    public string? SubItemsSource
    {
        get => this.subItemsSource;
        set
        {
            // Selects a group item of the chosen DataSource by name; GetActualDataSource then
            // reads fields from that group item instead.
            if (this.SetValue(ref this.subItemsSource, value))
            {
                this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                this.RaisePropertyChanged(nameof(this.DataFieldX));
                this.RaisePropertyChanged(nameof(this.DataFieldY));
                this.RaisePropertyChanged(nameof(this.UnitX));
                this.RaisePropertyChanged(nameof(this.UnitY));
                this.RaisePropertyChanged(nameof(this.UnitsX));
                this.RaisePropertyChanged(nameof(this.UnitsY));
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [XmlIgnore]
    [Browsable(false)]
    public IList<DataSource> ItemsSources
    {
        get
        {
            // Uses SubSource when Source reports sub-sources, otherwise Source. Returns an empty
            // array when that reference has no value.
            var source = this.HasSubSource ? this.SubSource : this.Source;
            if (!source.HasValue)
            {
                return Array.Empty<DataSource>();
            }

            return source.Value.GetPlottableDataSources().ToReadOnlyCollection();
        }
    }

    [XmlIgnore]
    [Browsable(false)]
    public IList<string> SubItemsSourceKeys
    {
        get
        {
            // Names of the group items of the selected DataSource, or an empty list when there is
            // no selection or it has no groups.
            var itemsSource = this.GetItemsSource();
            if (itemsSource?.GroupItems == null)
            {
                return new List<string>();
            }

            return itemsSource.GroupItems.Select(g => g.Name).ToList();
        }
    }

    [XmlIgnore]
    [Browsable(false)]
    public bool HasSubItems
    {
        get
        {
            // First checks that any data source of the active provider has group items, then
            // whether the one named by ItemsSource does. Example: with sources A (no groups) and B
            // (groups), "A" gives false and "B" gives true.
            var source = this.HasSubSource ? this.SubSource : this.Source;
            if (source.HasValue && source.Value.GetPlottableDataSources().Any(s => s.GroupItems != null))
            {
                return this.ItemsSources.Any(c => c.Name == this.ItemsSource && c.GroupItems != null);
            }

            return false;
        }
    }

    [XmlIgnore]
    [Browsable(false)]
    public bool HasSubSource => this.Source.Value is { HasSubSource: true };

    [Browsable(false)]
    public IEnumerable<string>? UnitsX
    {
        get
        {
            // Unit names for DataFieldX's type; null when the field type is unknown or is not an
            // IQuantity.
            return this.GetUnits(this.DataFieldX);
        }
    }

    [Browsable(false)]
    public IEnumerable<string>? UnitsY
    {
        get
        {
            return this.GetUnits(this.DataFieldY);
        }
    }

    [XmlIgnore]
    [Browsable(false)]
    public IList<string> AvailableDataFieldsX => this.GetActualDataSource().GetPlotDataFieldsX();

    [XmlIgnore]
    [Browsable(false)]
    public IList<string> AvailableDataFieldsY => this.GetActualDataSource().GetPlotDataFieldsY();

    [ItemsSourceProperty(nameof(AvailableDataFieldsX))]
    [Scriptable(true)]
    [DependsOn(nameof(ItemsSource))]
    [DataMember]
    public string? DataFieldX
    {
        get => this.dataFieldX;
        set
        {
            // OnDataFieldXChanged runs with the old and new names and may reassign UnitX before
            // the notifications below.
            if (this.SetValueWithDependencies(ref this.dataFieldX, value, nameof(this.DataFieldX), PropertyChangedFlags.None, this.OnDataFieldXChanged))
            {
                this.RaisePropertyChanged(nameof(this.UnitsX));
                this.RaisePropertyChanged(nameof(this.UnitX));
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [ItemsSourceProperty(nameof(AvailableDataFieldsY))]
    [Scriptable(true)]
    [DependsOn(nameof(ItemsSource))]
    [DataMember]
    public string? DataFieldY
    {
        get => this.dataFieldY;
        set
        {
            // OnDataFieldYChanged may reassign UnitY in the same way.
            if (this.SetValueWithDependencies(ref this.dataFieldY, value, nameof(this.DataFieldY), PropertyChangedFlags.None, this.OnDataFieldYChanged))
            {
                this.RaisePropertyChanged(nameof(this.UnitsY));
                this.RaisePropertyChanged(nameof(this.UnitY));
                this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            }
        }
    }

    [XmlIgnore]
    [Browsable(false)]
    public bool AreAllItemsSet =>
        this.Source.Value != null
        && (!this.HasSubSource || this.SubSource.Value != null)
        && !string.IsNullOrWhiteSpace(this.ItemsSource)
        && (!this.HasSubItems || !string.IsNullOrWhiteSpace(this.SubItemsSource));

    /// <summary>
    /// Full type name used by ListOfSources to restrict providers; blank means no restriction.
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public string?
        SourcePropertyType { get; set; }

    [XmlIgnore]
    [Browsable(false)]
    public string?
        ItemsSourceType { get; set; }

    [XmlIgnore]
    [Browsable(false)]
    public string?
        SubItemsSourceType { get; set; }

    [XmlIgnore]
    [Browsable(false)]
    public bool FromConceptTemplate { get; set; }

    /// <summary>
    /// Returns an error only when the proposed mode is Hollow and the current Color equals
    /// Colors.Automatic; any other combination succeeds.
    /// </summary>
    private ValidationResult ValidateMarkerFillMode(string propertyName, object value)
    {
        if (value is MarkerFillMode fillMode && fillMode == MarkerFillMode.Hollow && this.Color != null!)
        {
            // A transparent color is set as automatic in this mode which wont function
            if (this.Color.Equals(Colors.Automatic))
            {
                return this.CreateLocalizedValidationResult(LocalizationKeys.HollowRequiresExplicitColor, Severity.Error);
            }
        }

        return ValidationResult.Success;
    }

    /// <summary>
    /// Returns null when no items resolve or either field name is unset. Otherwise it builds an
    /// OxyPlot line series bound to the given Y axis key, with a mapping chosen by how the fields
    /// can be found.
    /// </summary>
    public Series? CreateSeries(string yaxisKey)
    {
        var items = this.GetActualDataSource()?.Items;
        if (items == null)
        {
            return null;
        }

        if (this.DataFieldX == null)
        {
            return null;
        }

        if (this.DataFieldY == null)
        {
            return null;
        }

        var series = new OxyPlot.Series.LineSeries { YAxisKey = yaxisKey };
        if (this.Color != null!)
        {
            // Automatic maps to OxyColors.Automatic; any other color copies its A, R, G and B
            // channels.
            series.Color = this.Color.Equals(Colors.Automatic)
                               ? OxyColors.Automatic
                               : OxyColor.FromArgb(
                                                   this.Color.A,
                                                   this.Color.R,
                                                   this.Color.G,
                                                   this.Color.B);
        }

        series.LineStyle = OxyPlotStyleMapper.ToOxyLineStyle(this.LineStyle);

        series.StrokeThickness = this.Thickness;
        series.ItemsSource = items;
        series.MarkerType = OxyPlotStyleMapper.ToOxyMarkerType(this.MarkerType);
        series.MarkerSize = this.markerSize;
        // Hollow markers get a transparent fill and a 1-unit outline in the line color. Filled
        // markers use the line color as the fill.
        if (this.MarkerFillMode == MarkerFillMode.Hollow)
        {
            series.MarkerFill = OxyColors.Transparent;
            series.MarkerStrokeThickness = 1.0;
            series.MarkerStroke = series.Color;
        }
        else
        {
            series.MarkerFill = series.Color;
        }

        // A blank title falls back to the concept's Name.
        series.Title = string.IsNullOrWhiteSpace(this.Title) ? this.Name : this.Title;

        var properties = items.GetPropertyDescriptors().ToArray();

        // Name lookup is exact, so a field name must match a property name character for
        // character.
        var pi_x = properties.FirstOrDefault(p => p.Name == this.DataFieldX);
        var pi_y = properties.FirstOrDefault(p => p.Name == this.DataFieldY);

        // Fallback when the names are not properties: each item is treated as an IList row, and a
        // field's column is its position in the available field lists. Example: fields X
        // ["Time","Speed"] with DataFieldX "Speed" give ix 1, so row[1] is read.
        if (pi_x == null || pi_y == null)
        {
            var xs = this.AvailableDataFieldsX;
            var ys = this.AvailableDataFieldsY;
            // No series if either field list is empty or the chosen names are not in it.
            if (xs == null || xs.Count == 0 || ys == null || ys.Count == 0)
            {
                return null;
            }

            var ix = xs.IndexOf(this.DataFieldX);
            var iy = ys.IndexOf(this.DataFieldY);
            if (ix < 0 || iy < 0)
            {
                return null;
            }

            // Probes only the first row. If converting with the current culture throws, all rows
            // use the invariant culture. An exception from the invariant attempt leaves
            // CreateSeries.
            bool useInvariantCulture = false;
            if (series.ItemsSource is System.Collections.IList { Count: > 0 } list && list[0] is System.Collections.IList row)
            {
                try
                {
                    _ = Convert.ChangeType(row[ix], typeof(double)) as double? ?? double.NaN;
                    _ = Convert.ChangeType(row[iy], typeof(double)) as double? ?? double.NaN;
                }
                catch
                {
                    _ = Convert.ChangeType(row[ix], typeof(double), System.Globalization.CultureInfo.InvariantCulture) as double? ?? double.NaN;
                    _ = Convert.ChangeType(row[iy], typeof(double), System.Globalization.CultureInfo.InvariantCulture) as double? ?? double.NaN;
                    useInvariantCulture = true;
                }
            }

            series.Mapping = (item) =>
            {
                // Items that are not IList rows map to a NaN point, which OxyPlot treats as
                // invalid.
                if (item is IList row)
                {
                    if (useInvariantCulture)
                    {
                        var x = Convert.ChangeType(row[ix], typeof(double), System.Globalization.CultureInfo.InvariantCulture) as double? ?? double.NaN;
                        var y = Convert.ChangeType(row[iy], typeof(double), System.Globalization.CultureInfo.InvariantCulture) as double? ?? double.NaN;
                        return new DataPoint(x, y);
                    }
                    else
                    {
                        var x = Convert.ChangeType(row[ix], typeof(double)) as double? ?? double.NaN;
                        var y = Convert.ChangeType(row[iy], typeof(double)) as double? ?? double.NaN;
                        return new DataPoint(x, y);
                    }
                }

                return new DataPoint(double.NaN, double.NaN);
            };
        }
        else
        {
            // The workspace supplies the unit provider below; without it no series is returned.
            var workspace = this.GetWorkspace();
            if (workspace == null)
            {
                return null;
            }

            // Nullable<T> fields are unwrapped so the unit lookup sees T.
            var typeX = Nullable.GetUnderlyingType(pi_x.PropertyType) ?? pi_x.PropertyType;
            var typeY = Nullable.GetUnderlyingType(pi_y.PropertyType) ?? pi_y.PropertyType;

            // The TryGetUnit results are ignored. ConvertValue falls back to the quantity's raw
            // Value when the unit comes back null.
            workspace.GetUnitProvider().TryGetUnit(typeX, this.UnitX!, out var ux);
            workspace.GetUnitProvider().TryGetUnit(typeY, this.UnitY!, out var uy);

            series.Mapping = (item) =>
            {
                // Values are read through the descriptors on each call, so the mapping reflects
                // the items as they are when the plot reads them.
                var vx = pi_x.GetValue(item);
                var vy = pi_y.GetValue(item);
                var x = ConvertValue(vx, ux);
                var y = ConvertValue(vy, uy);
                return new DataPoint(x, y);
            };
        }

        return series;
    }

    /// <summary>
    /// When a referenced provider changes state, its id is re-parsed and assigned to SubSource if
    /// it is a sub-source, otherwise to Source. That runs the matching setter's callbacks and
    /// notifications.
    /// </summary>
    public override void OnReferenceStateChanged(WorkspaceObject sourceConcept)
    {
        base.OnReferenceStateChanged(sourceConcept);

        if (sourceConcept is IPlottableDataSourceProvider source)
        {
            if (source is IPlottableSubSource)
            {
                this.SubSource = Reference<IPlottableDataSourceProvider>.Parse(sourceConcept.Id);
            }
            else
            {
                this.Source = Reference<IPlottableDataSourceProvider>.Parse(sourceConcept.Id);
            }
        }
    }

    /// <summary>
    /// A double passes through and an int widens. A quantity converts to the unit, or gives its
    /// Value when there is no unit. Anything else, including null, float, long, decimal or string,
    /// becomes NaN.
    /// </summary>
    private static double ConvertValue(object? value, IQuantity? unit) =>
        value switch
        {
            double v => v,
            int v => v,
            IQuantity q => unit != null ? q.ConvertTo(unit) : q.Value,
            _ => double.NaN
        };

    /// <summary>
    /// Resolves the named field's type on the items of the actual data source and unwraps
    /// Nullable&lt;T&gt;. Returns null when the name is null, the items type is unknown or the
    /// property is missing.
    /// </summary>
    private Type? GetFieldType(string? property)
    {
        if (property == null)
        {
            return null;
        }

        var itemSource = this.GetActualDataSource();
        var itemsType = itemSource.GetItemsType();
        if (itemsType == null)
        {
            return null;
        }

        var properties = TypeDescriptor.GetProperties(itemsType);

        // If this is a custom datasource, we need to get the properties from some datasource instance as it is whatever is in the db that specifies the properties.
        if (itemSource?.Items != null
            && typeof(ICustomTypeDescriptor).IsAssignableFrom(itemsType)
            && itemSource.Items.Cast<ICustomTypeDescriptor>().Any())
        {
            // Only the first item's descriptor is read; the properties of later items do not
            // affect the result.
            var item = itemSource.Items.Cast<ICustomTypeDescriptor>().First();
            properties = item.GetProperties();
        }

        // The name indexer returns null when no property has that name.
        var property_type = properties[property];
        if (property_type == null)
        {
            return null;
        }

        var val_type = property_type.PropertyType;
        return Nullable.GetUnderlyingType(val_type) ?? val_type;
    }

    /// <summary>
    /// Finds the DataSource whose Name equals ItemsSource in the active provider. With duplicate
    /// names the first one wins; a missing reference, a null list or no match gives null.
    /// </summary>
    private DataSource? GetItemsSource()
    {
        var source = this.HasSubSource ? this.SubSource : this.Source;
        if (!source.HasValue)
        {
            return null;
        }

        var dataSources = source.Value.GetPlottableDataSources();
        if (dataSources == null)
        {
            return null;
        }

        return dataSources.FirstOrDefault(ds => ds.Name == this.ItemsSource);
    }

    /// <summary>
    /// Offers units only for IQuantity field types; any other type, or an unresolved field, gives
    /// null.
    /// </summary>
    private IEnumerable<string>? GetUnits(string? property)
    {
        var valType = this.GetFieldType(property);
        if (valType == null)
        {
            return null;
        }

        var workspace = this.GetWorkspace();

        if (typeof(IQuantity).IsAssignableFrom(valType) && workspace != null!)
        {
            return workspace.GetUnits(valType);
        }

        return null;
    }

    /// <summary>
    /// Does nothing until services are initialized. UnitX is replaced only when the field's type
    /// changes, so moving between two fields of the same quantity type keeps the chosen unit.
    /// </summary>
    private void OnDataFieldXChanged(string? oldValue, string? value)
    {
        if (!this.AreServicesInitialized())
        {
            return;
        }

        var oldType = this.GetFieldType(oldValue);
        var newType = this.GetFieldType(value);
        if (oldType != newType)
        {
            this.UnitX = this.GetDisplayUnit(value);
        }
    }

    /// <summary>
    /// Mirrors OnDataFieldXChanged for the Y field and UnitY.
    /// </summary>
    private void OnDataFieldYChanged(string? oldValue, string? value)
    {
        if (!this.AreServicesInitialized())
        {
            return;
        }

        var oldType = this.GetFieldType(oldValue);
        var newType = this.GetFieldType(value);
        if (oldType != newType)
        {
            this.UnitY = this.GetDisplayUnit(value);
        }
    }

    /// <summary>
    /// Skipped before services are initialized or when auto update is off. With exactly one
    /// candidate it fills the next level; setting SubSource then triggers OnSubSourceChanged. With
    /// zero or several candidates nothing changes.
    /// </summary>
    private void OnSourceChanged(Reference<IPlottableDataSourceProvider> oldValue, Reference<IPlottableDataSourceProvider> value)
    {
        if (!this.AreServicesInitialized() || !this.AutoUpdateFieldsOnSourceChanged)
        {
            return;
        }

        // set datasource if only one is available
        if (this.HasSubSource)
        {
            var sources = this.ListOfSubSources.ToList();
            if (sources.Count == 1)
            {
                this.SubSource = Reference<IPlottableDataSourceProvider>.Parse(sources.First().Id);
            }
        }
        else
        {
            var dataSources = this.ItemsSources;
            if (dataSources.Count == 1)
            {
                this.ItemsSource = dataSources[0].Name;
            }
        }
    }

    /// <summary>
    /// Same gating as OnSourceChanged. Selects the only data source offered by the new sub-source,
    /// if there is exactly one.
    /// </summary>
    private void OnSubSourceChanged(Reference<IPlottableDataSourceProvider> oldValue, Reference<IPlottableDataSourceProvider> value)
    {
        if (!this.AreServicesInitialized() || !this.AutoUpdateFieldsOnSourceChanged)
        {
            return;
        }

        // set datasource if only one is available
        var dataSources = this.ItemsSources;
        if (dataSources.Count == 1)
        {
            this.ItemsSource = dataSources[0].Name;
        }
    }

    /// <summary>
    /// Resolves down the chain: the selected DataSource when it has no group items, otherwise its
    /// group item named SubItemsSource. Returns null when any step is unset or unmatched.
    /// </summary>
    private DataSource? GetActualDataSource()
    {
        var itemsSource = this.GetItemsSource();
        if (itemsSource == null)
        {
            return null;
        }

        if (!this.HasSubItems)
        {
            return itemsSource;
        }

        if (string.IsNullOrEmpty(this.SubItemsSource))
        {
            return null;
        }

        var groupItems = itemsSource.GroupItems;
        if (groupItems == null)
        {
            return null;
        }

        return groupItems.FirstOrDefault(g => g.Name == this.SubItemsSource);
    }

    /// <summary>
    /// Asks the workspace for the display unit of the field's type; null when the type or workspace
    /// is missing.
    /// </summary>
    private string? GetDisplayUnit(string? property)
    {
        var fieldType = this.GetFieldType(property);
        if (fieldType == null || this.GetWorkspace() == null)
        {
            return null;
        }

        return this.GetWorkspace().GetDisplayUnit(fieldType);
    }

    /// <summary>
    /// An incomplete selection reports true. Otherwise the result comes from Source when it
    /// implements IContainsResults, and is true when it does not.
    /// </summary>
    public bool AreResultsUpToDate
    {
        get
        {
            if (!this.Source.HasValue || string.IsNullOrWhiteSpace(this.ItemsSource) ||
                string.IsNullOrWhiteSpace(this.DataFieldX) || string.IsNullOrWhiteSpace(this.UnitX) ||
                string.IsNullOrWhiteSpace(this.DataFieldY) || string.IsNullOrWhiteSpace(this.UnitY))
            {
                return true;
            }

            return this.Source.Value is not IContainsResults results || results.AreResultsUpToDate;
        }
    }

    /// <summary>
    /// Only Source.Value is reported as a dependency; SubSource is not listed.
    /// </summary>
    protected override IEnumerable<object?> GetDependencies()
    {
        yield return this.Source.Value;
    }

    /// <summary>
    /// After the base update, AreResultsUpToDate is re-notified because the state of the source's
    /// results may have changed.
    /// </summary>
    protected override void Update(CancellationToken ct)
    {
        base.Update(ct);
        this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
    }

    /// <summary>
    /// Keys passed to CreateLocalizedValidationResult; the only one is the error for hollow markers
    /// with automatic color.
    /// </summary>
    private enum LocalizationKeys
    {
        HollowRequiresExplicitColor
    }
}
