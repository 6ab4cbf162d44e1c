/*
 * Models a configurable chart over workspace data and builds an OxyPlot model from it for display
 * and for export to PDF, SVG and PNG files. The user picks data in a chain: Source, then SubSource
 * if the provider has one, then a named ItemsSource, then a SubItemsSource if that data source has
 * group items, and finally the X field and the Y fields. Each setter in the chain raises change
 * notifications for every property derived from it. The change handlers fill in a level when only
 * one choice exists, and push selections to LineSeries descendants that came from a template.
 * GenerateLineSeries turns the selected Y fields into LineSeries children. GetPlotModel then reads
 * the visible LineSeries children to build the axes, series and legend that Save writes to disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuantityTypes;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.One.Graphics;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// A plot concept that may only live under a PlotsFolder. It holds its curves as LineSeries
    /// children and exposes open, save and series-generation actions.
    /// </summary>
    [RequiredParent(typeof(PlotsFolder))]
    [ExportAsTemplate]
    [ReferencableConcept]
    public class Plot : CompositeConcept, IContainsResults, IOpenable, IInputOutputFileProvider, IPlottableDataSourceReferencer, IPlottable, IDataSourceInfo, IConceptFromTemplate
    {
        /// <summary>
        /// Holds the output folder relative to the workspace folder, because the OutputPath setter
        /// stores it through GetRelativePath. Null sends output to the plot's own physical path.
        /// </summary>
        private string outputPath;
        /// <summary>
        /// Gate checked first by every source-related change handler. When false, no automatic
        /// selection or template propagation happens.
        /// </summary>
        private bool autoUpdateFieldsOnSourceChanged;
        private bool outputPng;
        private Length outputWidth;
        private Length outputHeight;
        private TypographicResolution outputResolution;
        private string title;
        private string subTitle;
        /// <summary>
        /// These defaults show the legend at the top right, stacked vertically, until the user
        /// changes them.
        /// </summary>
        private bool showLegend = true;
        private PlotLegendPlacement legendPlacement;
        private PlotLegendPosition legendPosition = PlotLegendPosition.RightTop;
        private PlotLegendOrientation legendOrientation = PlotLegendOrientation.Vertical;
        private bool openWhenLoaded;
        private AxisType xAxisType;
        private string xAxisTitle;
        /// <summary>
        /// Null axis bounds and intervals become NaN in GetPlotModel, which leaves OxyPlot to
        /// choose them automatically.
        /// </summary>
        private double? xAxisMinimum;
        private double? xAxisMaximum;
        private double? xAxisInterval;
        private AxisType yAxisType;
        private string yAxisTitle;
        private double? yAxisMinimum;
        private double? yAxisMaximum;
        private double? yAxisInterval;
        private bool outputSvg;
        private bool outputPdf;
        private string unitX;
        /// <summary>
        /// Both references are resolved on each read through ResolveReference in their getters, so
        /// this field may hold an unresolved reference until then.
        /// </summary>
        private Reference<IPlottableDataSourceProvider> source;
        private Reference<IPlottableDataSourceProvider> subSource;
        /// <summary>
        /// Name of the DataSource chosen from ItemsSources. It is matched against DataSource.Name
        /// in GetItemsSource.
        /// </summary>
        private string itemsSource;
        /// <summary>
        /// Name of a group item inside the chosen DataSource. It is matched in GetActualDataSource.
        /// </summary>
        private string subItemsSource;
        private string dataFieldX;
        /// <summary>
        /// Created on first read by the DataFieldsY getter and bound to this plot under that
        /// property name.
        /// </summary>
        private ScriptableList<string> dataFieldsY;

        /// <summary>
        /// The parameterless constructor sets only the auto-update flag. The output size,
        /// resolution, PNG flag and Y-axis format keep their type defaults, not the values the
        /// named constructor assigns.
        /// </summary>
        public Plot() : base()
        {
            this.autoUpdateFieldsOnSourceChanged = true;
        }

        /// <summary>
        /// A new named plot writes a 15 cm by 10 cm PNG at 96 dpi. It shows Y labels with two
        /// decimals.
        /// </summary>
        public Plot(CompositeConcept parent, string name) : base(parent, name)
        {
            this.outputPng = true;
            this.outputWidth = 15 * Length.Centimetre;
            this.outputHeight = 10 * Length.Centimetre;
            this.outputResolution = 96 * TypographicResolution.DotsPerInch;
            // A null path makes OutputFolderPath fall back to GetPhysicalPath().
            this.outputPath = null;
            this.autoUpdateFieldsOnSourceChanged = true;
            // Sets the backing fields directly, so no change notification or history entry is
            // raised during construction.
            this.InitializeYAxisFormat();
        }

        /// <summary>
        /// Keys under which the static constructor registers this type's user actions.
        /// </summary>
        enum LocalizationKeys
        {
            OpenPlotView,
            SaveOutputFiles,
            GenerateLineSeries,
        }

        /// <summary>
        /// Runs once per type. Each action is paired with a predicate that enables it. Saving is
        /// always enabled, and generating series needs CanGenerateLineSeries.
        /// </summary>
        static Plot()
        {
            ConceptAction.Register<Plot>(LocalizationKeys.GenerateLineSeries, x => x.GenerateLineSeries(), x => x.CanGenerateLineSeries());
            ConceptAction.Register<Plot>(LocalizationKeys.OpenPlotView, x => x.Open(), x => x.CanOpen());
            ConceptAction.Register<Plot>(LocalizationKeys.SaveOutputFiles, x => x.Save(), x => true);
        }

        /// <summary>
        /// Full OutputFolderPath
        /// </summary>
        private string OutputFolderPath
        {
            // Three cases apply. A null OutputPath gives the physical path. With no workspace
            // path, OutputPath is used as is. Otherwise the two are combined, so "plots" under
            // workspace W becomes W/plots. Path.Combine returns OutputPath unchanged when it is
            // rooted.
            get { return this.OutputPath == null ? GetPhysicalPath() : (this.FileNameBasePath == null ? this.OutputPath : Path.Combine(this.FileNameBasePath, this.OutputPath)); }
        }

        #region Formatting of graph

        /// <summary>
        /// When empty, GetPlotModel uses the ItemsSource name as the chart title instead.
        /// </summary>
        [DataMember, Scriptable(true)]
        public string Title { get => this.title; set => SetValue(ref this.title, value); }

        [DataMember, Scriptable(true)]
        public string SubTitle { get => this.subTitle; set => SetValue(ref this.subTitle, value); }

        [DataMember, Scriptable(true)]
        public bool ShowLegend { get => this.showLegend; set => SetValue(ref this.showLegend, value); }

        /// <summary>
        /// The three legend settings are editable only while ShowLegend is true. ConfigureLegend
        /// applies them either way.
        /// </summary>
        [DataMember, Scriptable(true), EnableBy(nameof(Plot.ShowLegend))]
        public PlotLegendPlacement LegendPlacement { get => this.legendPlacement; set => SetValue(ref this.legendPlacement, value); }

        [DataMember, Scriptable(true), EnableBy(nameof(Plot.ShowLegend))]
        public PlotLegendPosition LegendPosition { get => this.legendPosition; set => SetValue(ref this.legendPosition, value); }

        [DataMember, Scriptable(true), EnableBy(nameof(Plot.ShowLegend))]
        public PlotLegendOrientation LegendOrientation { get => this.legendOrientation; set => SetValue(ref this.legendOrientation, value); }

        /// <summary>
        /// Read in OnAttachedOverride to open the plot view as soon as the concept is attached.
        /// </summary>
        [DataMember, Scriptable(true)]
        public bool OpenWhenLoaded { get => this.openWhenLoaded; set => this.SetValue(ref this.openWhenLoaded, value); }

        #endregion

        #region Axes

        /// <summary>
        /// GetPlotModel builds an X axis only for Linear and Logarithmic. Any other value adds no X
        /// axis.
        /// </summary>
        [DataMember, Scriptable(true)]
        public AxisType XAxisType { get => this.xAxisType; set => this.SetValue(ref this.xAxisType, value); }

        [DataMember, Scriptable(true)]
        public string XAxisTitle { get => this.xAxisTitle; set => this.SetValue(ref this.xAxisTitle, value); }

        /// <summary>
        /// Validation attributes keep the minimum below the maximum. Either bound may stay null for
        /// automatic scaling.
        /// </summary>
        [DataMember, Scriptable(true), Optional, LessThanValueOf(nameof(XAxisMaximum))]
        public double? XAxisMinimum { get => this.xAxisMinimum; set => this.SetValue(ref this.xAxisMinimum, value); }

        [DataMember, Scriptable(true), Optional, GreaterThanValueOf(nameof(XAxisMinimum))]
        public double? XAxisMaximum { get => this.xAxisMaximum; set => this.SetValue(ref this.xAxisMaximum, value); }

        /// <summary>
        /// Applied as MajorStep only on a linear X axis. A logarithmic axis ignores it.
        /// </summary>
        [DataMember, Scriptable(true), Optional, GreaterThan(0)]
        public double? XAxisInterval { get => this.xAxisInterval; set => this.SetValue(ref this.xAxisInterval, value); }

        [DataMember, Scriptable(true)]
        public AxisType YAxisType { get => this.yAxisType; set => this.SetValue(ref this.yAxisType, value); }

        [DataMember, Scriptable(true)]
        public string YAxisTitle { get => this.yAxisTitle; set => this.SetValue(ref this.yAxisTitle, value); }

        [DataMember, Scriptable(true), Optional, LessThanValueOf(nameof(YAxisMaximum))]
        public double? YAxisMinimum { get => this.yAxisMinimum; set => this.SetValue(ref this.yAxisMinimum, value); }

        [DataMember, Scriptable(true), Optional, GreaterThanValueOf(nameof(YAxisMinimum))]
        public double? YAxisMaximum { get => this.yAxisMaximum; set => this.SetValue(ref this.yAxisMaximum, value); }

        [DataMember, Scriptable(true), Optional, GreaterThan(0)]
        public double? YAxisInterval { get => this.yAxisInterval; set => this.SetValue(ref this.yAxisInterval, value); }

        /// <summary>
        /// Number of digits in Y-axis labels, editable only when the format is not PowersOfTen.
        /// Changes skip undo history.
        /// </summary>
        [DataMember, Scriptable(true), GreaterThanOrEqualTo(0), EnableBy(nameof(Plot.YAxisDecimalPlaceIsEnabled))]
        public int YAxisDecimalPlace
        {
            get => this.yAxisDecimalPlace;
            set => SetValue(ref yAxisDecimalPlace, value, PropertyChangedFlags.SkipHistoryChanges);
        }

        /// <summary>
        /// Changing the format re-raises the decimal-place properties so that bound editors refresh
        /// their enabled state.
        /// </summary>
        [DataMember, Scriptable(true)]
        public NumericalFormat YAxisNumericalFormat
        {
            get { return this.yAxisNumericalFormat; }
            set
            {
                // SetValue returns true only on a real change. Only then are the dependent
                // notifications raised.
                if (SetValue(ref this.yAxisNumericalFormat, value, PropertyChangedFlags.SkipHistoryChanges))
                {
                    this.RaisePropertyChanged(nameof(YAxisDecimalPlaceIsEnabled));
                    this.RaisePropertyChanged(nameof(YAxisDecimalPlace));
                }
            }
        }

        /// <summary>
        /// These two fields are given values only by InitializeYAxisFormat, in the named
        /// constructor. CreateCustomLabelFormatter reads the decimal-place field directly.
        /// </summary>
        private int yAxisDecimalPlace;
        private NumericalFormat yAxisNumericalFormat;

        #endregion

        #region Output

        /// <summary>
        /// The three output flags are read by both Save and GetOutputFiles, so the files listed
        /// always match the files written.
        /// </summary>
        [DataMember, Scriptable(true)]
        public bool OutputSvg { get => this.outputSvg; set => this.SetValue(ref this.outputSvg, value); }

        [DataMember, Scriptable(true)]
        public bool OutputPdf { get => this.outputPdf; set => this.SetValue(ref this.outputPdf, value); }

        [DataMember, Scriptable(true)]
        public bool OutputPng { get => this.outputPng; set => this.SetValue(ref this.outputPng, value); }

        [DataMember, Scriptable(true)]
        public Length OutputWidth { get => this.outputWidth; set => this.SetValue(ref this.outputWidth, value); }

        [DataMember, Scriptable(true)]
        public Length OutputHeight { get => this.outputHeight; set => this.SetValue(ref this.outputHeight, value); }

        /// <summary>
        /// Used only for PNG export. It turns the physical size into pixels in Save.
        /// </summary>
        [DataMember, Scriptable(true), EnableBy(nameof(Plot.OutputPng))]
        public TypographicResolution OutputResolution { get => this.outputResolution; set => this.SetValue(ref this.outputResolution, value); }

        #endregion

        #region Generation of ItemsSource

        /// <summary>
        /// First link of the data chain. Its choices come from ListOfSources.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.ListOfSources))]
        public Reference<IPlottableDataSourceProvider> Source
        {
            get
            {
                this.ResolveReference(ref this.source);
                return this.source;
            }

            set
            {
                // The undo scope wraps the assignment together with OnSourceChanged. Any SubSource
                // or ItemsSource picked automatically is recorded in the same scope.
                using (UndoTransactionScope undoTransactionScope = this.BeginUndoScope())
                {
                    // OnSourceChanged is passed to SetReferenceWithDependencies. The notifications
                    // below are raised only when that call reports a change.
                    if (this.SetReferenceWithDependencies(ref this.source, value, nameof(Source), PropertyChangedFlags.SkipHistoryChanges, this.OnSourceChanged))
                    {
                        // Every property computed from Source is re-announced, so editors re-read
                        // sub-source lists, data sources, fields and units.
                        this.RaisePropertyChanged(nameof(this.SubSource));
                        this.RaisePropertyChanged(nameof(this.ListOfSubSources));
                        this.RaisePropertyChanged(nameof(this.HasSubSource));
                        this.RaisePropertyChanged(nameof(this.ItemsSources));
                        this.RaisePropertyChanged(nameof(this.ItemsSource));
                        this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                        this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                        this.RaisePropertyChanged(nameof(this.DataFieldX));
                        this.RaisePropertyChanged(nameof(this.DataFieldsY));
                        this.RaisePropertyChanged(nameof(this.UnitsX));
                        this.RaisePropertyChanged(nameof(this.UnitX));
                        this.RaisePropertyChanged(nameof(this.SubItemsSourceKeys));
                        this.RaisePropertyChanged(nameof(this.SubItemsSource));
                        this.RaisePropertyChanged(nameof(this.HasSubItems));
                    }
                    // The scope is completed whether or not the value changed.
                    undoTransactionScope.Complete();
                }
            }
        }

        /// <summary>
        /// Shown only when the chosen Source's provider reports HasSubSource. The choices are the
        /// sub sources whose parent is the current Source.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.ListOfSubSources)), VisibleBy(nameof(Plot.HasSubSource)), DependsOn(nameof(Plot.Source))]
        public Reference<IPlottableDataSourceProvider> SubSource
        {
            get
            {
                this.ResolveReference(ref this.subSource);
                return this.subSource;
            }

            set
            {
                using (UndoTransactionScope undoTransactionScope = this.BeginUndoScope())
                {
                    // OnSubSourceChanged runs through the same mechanism as for Source. A changed
                    // sub source invalidates everything from ItemsSources downward.
                    if (this.SetReferenceWithDependencies(ref this.subSource, value, nameof(SubSource), PropertyChangedFlags.SkipHistoryChanges, this.OnSubSourceChanged))
                    {
                        this.RaisePropertyChanged(nameof(this.ItemsSources));
                        this.RaisePropertyChanged(nameof(this.ItemsSource));
                        this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                        this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                        this.RaisePropertyChanged(nameof(this.DataFieldX));
                        this.RaisePropertyChanged(nameof(this.DataFieldsY));
                        this.RaisePropertyChanged(nameof(this.UnitsX));
                        this.RaisePropertyChanged(nameof(this.UnitX));
                        this.RaisePropertyChanged(nameof(this.SubItemsSourceKeys));
                        this.RaisePropertyChanged(nameof(this.SubItemsSource));
                        this.RaisePropertyChanged(nameof(this.HasSubItems));
                        this.RaisePropertyChanged(nameof(this.HasSubSource));
                    }
                    undoTransactionScope.Complete();
                }
            }
        }

        /// <summary>
        /// Stores a DataSource name. The editor lists ItemsSources and writes back the Name of the
        /// chosen entry.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.ItemsSources)), SelectedValuePath(nameof(DataSource.Name)), DependsOn(nameof(Plot.Source))]
        public string ItemsSource
        {
            get => this.itemsSource;
            set
            {
                // A change re-announces the group keys, the field lists and the X units that
                // depend on the chosen data source.
                if (SetValueWithDependencies(ref this.itemsSource, value, nameof(ItemsSource), PropertyChangedFlags.None, OnItemsSourceChanged))
                {
                    this.RaisePropertyChanged(nameof(this.SubItemsSourceKeys));
                    this.RaisePropertyChanged(nameof(this.SubItemsSource));
                    this.RaisePropertyChanged(nameof(this.HasSubItems));
                    this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                    this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                    this.RaisePropertyChanged(nameof(this.DataFieldX));
                    this.RaisePropertyChanged(nameof(this.DataFieldsY));
                    this.RaisePropertyChanged(nameof(this.UnitsX));
                    this.RaisePropertyChanged(nameof(this.UnitX));
                }
            }
        }

        /// <summary>
        /// Stores the name of a group item of the chosen DataSource. It is visible only when
        /// HasSubItems is true.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.SubItemsSourceKeys)), VisibleBy(nameof(Plot.HasSubItems)), DependsOn(nameof(Plot.ItemsSource))]
        public string SubItemsSource
        {
            get => this.subItemsSource;
            set
            {
                if (SetValueWithDependencies(ref this.subItemsSource, value, nameof(SubItemsSource), PropertyChangedFlags.None, OnSubItemsSourceChanged))
                {
                    this.RaisePropertyChanged(nameof(this.AvailableDataFieldsX));
                    this.RaisePropertyChanged(nameof(this.AvailableDataFieldsY));
                    this.RaisePropertyChanged(nameof(this.DataFieldX));
                    this.RaisePropertyChanged(nameof(this.DataFieldsY));
                    this.RaisePropertyChanged(nameof(this.UnitsX));
                    this.RaisePropertyChanged(nameof(this.UnitX));
                }
            }
        }

        /// <summary>
        /// Names the field read for X values. It is picked from AvailableDataFieldsX.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.AvailableDataFieldsX)), DependsOn(nameof(Plot.ItemsSource))]
        public string DataFieldX
        {
            get => this.dataFieldX;
            set
            {
                // OnDataFieldXChanged may replace UnitX. UnitsX and UnitX are then re-announced.
                if (SetValueWithDependencies(ref this.dataFieldX, value, nameof(DataFieldX), PropertyChangedFlags.None, OnDataFieldXChanged))
                {
                    this.RaisePropertyChanged(nameof(this.UnitsX));
                    this.RaisePropertyChanged(nameof(this.UnitX));
                }
            }
        }

        /// <summary>
        /// Multiple-selection list of Y field names. GenerateLineSeries creates one LineSeries per
        /// entry.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.AvailableDataFieldsY)), DependsOn(nameof(Plot.ItemsSource)), MultipleSelection]
        public ScriptableList<string> DataFieldsY
        {
            // Created on first access, so callers never see null unless a null is assigned through
            // the setter.
            get { return this.dataFieldsY ??= new ScriptableList<string>(this, nameof(this.DataFieldsY)); }
            set { this.SetValue(ref this.dataFieldsY, value); }
        }

        /// <summary>
        /// Chosen from UnitsX. It is reset by OnDataFieldXChanged when the X field's type changes.
        /// </summary>
        [DataMember, Scriptable(true), ItemsSourceProperty(nameof(Plot.UnitsX)), DependsOn(nameof(Plot.DataFieldX))]
        public string UnitX { get => this.unitX; set => this.SetValue(ref this.unitX, value); }

        /// <summary>
        /// Edited as a directory path but stored relative to the workspace folder.
        /// </summary>
        [DataMember, Scriptable(true), DirectoryPath, Optional]
        public string OutputPath
        {
            get => this.outputPath;
            // The value is converted before SetValue, so the backing field holds the relative
            // form.
            set => this.SetValue(ref this.outputPath, this.GetRelativePath(value, this.FileNameBasePath));
        }
        #endregion

        /// <summary>
        /// Null when the plot is not in a workspace. OutputFolderPath and OutputPath then use the
        /// path unchanged.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        private string FileNameBasePath => this.GetWorkspace()?.GetPhysicalPath();

        #region Computational Properties

        /// <summary>
        /// Contains the data source fields that are available for X axis.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public IList<string> AvailableDataFieldsX => this.GetActualDataSource().GetPlotDataFieldsX();

        /// <summary>
        /// Contains the data source fields that are available for Y axis.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public IList<string> AvailableDataFieldsY => this.GetActualDataSource().GetPlotDataFieldsY();

        /// <summary>
        /// Contains the available data sources.
        /// This depends on the users selection of the <see cref="Source"/>.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public IList<DataSource> ItemsSources
        {
            // Reads from SubSource when the provider has sub sources, otherwise from Source.
            get
            {
                Reference<IPlottableDataSourceProvider> source = this.HasSubSource ? this.SubSource : this.Source;
                if (!source.HasValue)
                {
                    // An empty result when nothing is chosen, so callers can count and index it
                    // without a null check.
                    return Array.Empty<DataSource>();
                }
                // When ItemsSourceType is blank, every data source is listed. Otherwise only those
                // whose ItemTypeName equals it are listed.
                return source.Value.GetPlottableDataSources().Where(d => string.IsNullOrWhiteSpace(this.ItemsSourceType) || d.ItemTypeName == this.ItemsSourceType).ToReadOnlyCollection();
            }
        }

        [XmlIgnore, Browsable(false)]
        public IList<string> SubItemsSourceKeys
        {
            // Lists the names of the chosen DataSource's group items, filtered by
            // SubItemsSourceType in the same way as ItemsSources. It returns an empty list when
            // there is no data source or no groups.
            get
            {
                DataSource dataSource = this.GetItemsSource();
                return dataSource?.GroupItems == null ? new List<string>() : dataSource.GroupItems.Where(s => string.IsNullOrWhiteSpace(this.SubItemsSourceType) || s.ItemTypeName == this.SubItemsSourceType).Select(g => g.Name).ToList();
            }
        }

        /// <summary>
        /// Returns whether a sub item is visible or not.
        /// </summary> 
        [XmlIgnore, Browsable(false)]
        public bool HasSubItems
        {
            // True only when the provider has some data source with groups and the ItemsSource
            // currently chosen is one of them. A provider with groups elsewhere therefore still
            // hides SubItemsSource.
            get
            {
                Reference<IPlottableDataSourceProvider> reference = this.HasSubSource ? this.SubSource : this.Source;
                return reference.HasValue && reference.Value.GetPlottableDataSources().Any(s => s.GroupItems != null) && this.ItemsSources.Any(c => c.Name == this.ItemsSource && c.GroupItems != null);
            }
        }

        [XmlIgnore, Browsable(false)]
        public bool HasSubSource
        {
            // Decided by the Source provider alone. Without a Source value it is false.
            get
            {
                IPlottableDataSourceProvider dataSourceProvider = this.Source.Value;
                return dataSourceProvider != null && dataSourceProvider.HasSubSource;
            }
        }

        [XmlIgnore, Browsable(false)]
        public IEnumerable<string> UnitsX
        {
            // Null when the X field cannot be typed or its type is not a quantity (see GetUnits).
            get { return this.GetUnits(this.DataFieldX); }
        }

		#endregion

		/// <inheritdoc/>
		public override void OnReferenceStateChanged(WorkspaceObject sourceConcept)
		{
			// When a referenced provider changes state, it is reassigned by Id through the public
			// setters. The same notifications and handlers run as for a user edit.
			base.OnReferenceStateChanged(sourceConcept);
			if (sourceConcept is IPlottableDataSourceProvider dataSourceProvider)
			{
				// Providers that are sub sources go to SubSource, and all others go to Source.
				if (dataSourceProvider is IPlottableSubSource)
				{
					this.SubSource = Reference<IPlottableDataSourceProvider>.Parse(sourceConcept.Id);
				}
				else
				{
					this.Source = Reference<IPlottableDataSourceProvider>.Parse(sourceConcept.Id);
				}
			}
		}

		public bool CanOpen()
        {
            return true;
        }
        /// <summary>
        /// Publishes a request to open this plot's document view. The message is handled by
        /// subscribers elsewhere.
        /// </summary>
        public void Open()
        {
            this.EventAggregator.Publish(new OpenDocumentViewMessage(this));
        }

        /// <summary>
        /// The power-of-ten format has no decimal-place setting, so the setting is disabled there.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public bool YAxisDecimalPlaceIsEnabled => this.YAxisNumericalFormat != NumericalFormat.PowersOfTen;

        /// <summary>
        /// It represents all available sources inside the workspace.
        /// <see cref="Source"/> property.
        /// </summary>
        public IEnumerable<IPlottableDataSourceProvider> ListOfSources
        {
            // Lists every provider in the workspace. It is limited to SourcePropertyType by full
            // type name when that is set, and types marked with ExcludeFromPlotDataSourceAttribute
            // are dropped.
            get { return this.GetWorkspace().FindAll<IPlottableDataSourceProvider>().Where(s => (string.IsNullOrWhiteSpace(this.SourcePropertyType) || s.GetType().FullName == this.SourcePropertyType) && s.GetType().GetAttribute<ExcludeFromPlotDataSourceAttribute>() == null).ConcatNull().ToList(); }
        }

        /// <summary>
        /// It represents all available sub sources inside the workspace.
        /// <see cref="SubSource"/> property.
        /// </summary>
        public IEnumerable<IPlottableDataSourceProvider> ListOfSubSources
        {
            // Keeps only sub sources whose parent source is the same object as the current Source
            // value.
            get { return this.GetWorkspace().FindAll<IPlottableSubSource>().Where(s => s.GetPlottableParentSource() == this.Source.Value).Select(s => s as IPlottableDataSourceProvider).ConcatNull().ToList(); }
        }

        /// <summary>
        /// Kept as a data member but hidden and not scriptable. It turns all automatic selection
        /// and template propagation on or off.
        /// </summary>
        [Browsable(false), DataMember, Scriptable(false), XmlIgnore]
        public bool AutoUpdateFieldsOnSourceChanged { get => this.autoUpdateFieldsOnSourceChanged; set => this.SetValue(ref this.autoUpdateFieldsOnSourceChanged, value); }

        [Browsable(false), XmlIgnore]
        public bool AreAllItemsSet
        {
            // Checks the chain in order. Source must be set, then SubSource if required, then
            // ItemsSource, then SubItemsSource if the chosen data source has groups.
            get
            {
                return
                    this.Source.Value is not null &&
                    (!this.HasSubSource || this.SubSource.Value is not null) &&
                    !string.IsNullOrWhiteSpace(this.ItemsSource) &&
                    (!this.HasSubItems || !string.IsNullOrWhiteSpace(this.SubItemsSource));
            }
        }

        /// <summary>
        /// When true, the change handlers copy Source, SubSource, ItemsSource and SubItemsSource
        /// into template LineSeries descendants that have no value yet.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public bool FromConceptTemplate { get; set; }

        /// <summary>
        /// Full type name that limits ListOfSources. When blank, no filter applies.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public string SourcePropertyType { get; set; }

        /// <summary>
        /// Item type name that limits ItemsSources. When blank, no filter applies.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public string ItemsSourceType { get; set; }

        /// <summary>
        /// Item type name that limits SubItemsSourceKeys. When blank, no filter applies.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public string SubItemsSourceType { get; set; }

        /// <summary>
        /// Export current plot to pdf
        /// </summary>
        /// <param name="fileName">The destination file name.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        public void ExportPdf(string fileName, double width, double height)
        {
            // A fresh model is built on every export, so it reflects the current settings and
            // children. File.Create replaces any existing file of that name. Save passes the width
            // and height in centimetres.
            var oxyPlotModel = this.GetPlotModel();
            if (oxyPlotModel == null)
            {
                return;
            }

            using var stream = File.Create(fileName);
            this.PlotExportService.ExportPdf(stream, oxyPlotModel, width, height);
        }

        /// <summary>
        /// Export current plot to png.
        /// </summary>
        /// <param name="fileName">Export outcome file</param>
        /// <param name="width">Image width in pixels</param>
        /// <param name="height">Image height in pixels</param>
        /// <param name="resolution">The resolution in dpi.</param>
        public void ExportPng(string fileName, int width, int height, int resolution = 96)
        {
            // The width and height are pixel counts. Save derives them from the physical size and
            // OutputResolution.
            var oxyPlotModel = this.GetPlotModel();
            if (oxyPlotModel == null)
            {
                return;
            }
            using var stream = File.Create(fileName);
            this.PlotExportService.ExportPng(stream, oxyPlotModel, width, height, resolution);
        }

        /// <summary>
        /// Export current plot to svg
        /// </summary>
        /// <param name="fileName">The destination file name.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        public void ExportSvg(string fileName, double width, double height)
        {
            // Built the same way as ExportPdf. Only the export format differs.
            var oxyPlotModel = this.GetPlotModel();
            if (oxyPlotModel == null)
            {
                return;
            }

            using var stream = File.Create(fileName);
            this.PlotExportService.ExportSvg(stream, oxyPlotModel, width, height);
        }

        /// <summary>
        /// Builds the OxyPlot model. It adds X axes from the settings, one or two Y axes depending
        /// on how many distinct Y units the LineSeries children use, then a series for each visible
        /// LineSeries child, then the legend.
        /// </summary>
        public OxyPlot.PlotModel GetPlotModel()
        {
            var title = this.Title;
            // Falls back to the data source name when no title is set. The subtitle has no
            // fallback.
            if (string.IsNullOrEmpty(this.Title) && !string.IsNullOrEmpty(this.ItemsSource))
            {
                title = this.ItemsSource;
            }

            // Create the OxyPlot model
            var m = new PlotModel
            {
                Title = title,
                Subtitle = this.SubTitle,
                IsLegendVisible = this.ShowLegend,
                Background = OxyColors.White
            };

            // Axes
            ReadOnlyCollection<string> xAxisUnits = this.GetAxisUnit(s => s.UnitX); // Xunit
            // Both lists hold the distinct, non-blank units of all LineSeries children, including
            // hidden ones. The axis count therefore does not change when a line is hidden.
            ReadOnlyCollection<string> yAxisUnits = this.GetAxisUnit(s => s.UnitY); // Yunits

            switch (this.XAxisType)
            {
                case AxisType.Linear:
                    m.Axes.Add(new LinearAxis
                    {
                        Title = this.XAxisTitle,
                        Unit = xAxisUnits.Count == 1 ? xAxisUnits[0] : null,
                        MajorGridlineStyle = OxyPlot.LineStyle.Solid,
                        MajorGridlineColor = OxyColors.LightGray,
                        Position = AxisPosition.Bottom,
                        Minimum = this.XAxisMinimum ?? double.NaN,
                        Maximum = this.XAxisMaximum ?? double.NaN,
                        MajorStep = this.XAxisInterval > 0 ? this.XAxisInterval.Value : double.NaN,
                    });
                    break;
                case AxisType.Logarithmic:
                    m.Axes.Add(new LogarithmicAxis
                    {
                        Title = this.XAxisTitle,
                        Unit = xAxisUnits.Count == 1 ? xAxisUnits[0] : null,
                        Position = AxisPosition.Bottom,
                        Minimum = this.XAxisMinimum ?? double.NaN,
                        Maximum = this.XAxisMaximum ?? double.NaN,
                    });
                    break;
            }

            // Null for the power-of-ten format, which leaves the Y axes on OxyPlot's default label
            // formatting.
            Func<double, string> customFormatter = this.CreateCustomLabelFormatter();

            // Y axes
            switch (this.YAxisType)
            {
                // With one or two Y units, the first unit becomes the left axis Key and Unit, and
                // a second unit gets a right axis keyed the same way. With units N and kN, the
                // left axis is N and the right is kN. With three or more units, one left axis with
                // no key or unit is built.
                case AxisType.Linear:
                    {
                        // Add a primary axis on left, passing in the first set unit for each axis
                        m.Axes.Add(new LinearAxis
                        {
                            Key = yAxisUnits.Count is 1 or 2 ? yAxisUnits[0] : null,
                            Title = this.YAxisTitle,
                            Unit = yAxisUnits.Count is 1 or 2 ? yAxisUnits[0] : null,
                            Position = AxisPosition.Left,
                            MajorGridlineStyle = OxyPlot.LineStyle.Solid,
                            MajorGridlineColor = OxyColors.LightGray,
                            Minimum = this.YAxisMinimum ?? double.NaN,
                            Maximum = this.YAxisMaximum ?? double.NaN,
                            MajorStep = this.YAxisInterval > 0 ? this.YAxisInterval.Value : double.NaN,
                            LabelFormatter = customFormatter,
                        });

                        // if we have two axes add the second
                        if (yAxisUnits.Count == 2)
                        {
                            // The right axis shares title, bounds, interval and formatter with the
                            // left one but draws no gridlines.
                            m.Axes.Add(new LinearAxis
                            {
                                Key = yAxisUnits[1],
                                Title = this.YAxisTitle,
                                Unit = yAxisUnits[1],
                                Position = AxisPosition.Right,
                                Minimum = this.YAxisMinimum ?? double.NaN,
                                Maximum = this.YAxisMaximum ?? double.NaN,
                                MajorStep = this.YAxisInterval > 0 ? this.YAxisInterval.Value : double.NaN,

                                LabelFormatter = customFormatter,
                            });
                        }

                        break;
                    }
                case AxisType.Logarithmic:
                    {
                        // The logarithmic Y axes follow the same one-or-two-unit keying as the
                        // linear case. They take no interval.
                        m.Axes.Add(new LogarithmicAxis
                        {
                            Key = yAxisUnits.Count is 1 or 2 ? yAxisUnits[0] : null,
                            Title = this.YAxisTitle,
                            Unit = yAxisUnits.Count is 1 or 2 ? yAxisUnits[0] : null,
                            Position = AxisPosition.Left,
                            Minimum = this.YAxisMinimum ?? double.NaN,
                            Maximum = this.YAxisMaximum ?? double.NaN,
                            LabelFormatter = customFormatter,
                        });

                        // if we have two axes add the second
                        if (yAxisUnits.Count == 2)
                        {
                            m.Axes.Add(new LogarithmicAxis
                            {
                                Key = yAxisUnits[1],
                                Title = this.YAxisTitle,
                                Unit = yAxisUnits[1],
                                Position = AxisPosition.Right,
                                Minimum = this.YAxisMinimum ?? double.NaN,
                                Maximum = this.YAxisMaximum ?? double.NaN,
                                LabelFormatter = customFormatter,
                            });
                        }

                        break;
                    }
            }

            // Series
            foreach (var child in this.Children)
            {
                // Only direct, visible LineSeries children become series. Deeper descendants are
                // not drawn here.
                if (child is LineSeries line && line.IsVisible)
                {
                    // Passes the line's UnitY, the same string used as a Y axis Key. With more
                    // than two Y units no axis has a Key, so null is passed.
                    var series = line.CreateSeries(yAxisUnits.Count > 2 ? null : line.UnitY);

                    if (series != null)
                    {
                        // If we have multiple x series add units to series titles
                        if (xAxisUnits.Count > 1 && !string.IsNullOrEmpty(line.UnitX))
                        {
                            // Adds the X unit to the title with a space only when a title exists.
                            // "Force" with unit m becomes "Force x:[m]", and an empty title
                            // becomes "x:[m]".
                            series.Title = $"{series.Title}{(string.IsNullOrEmpty(series.Title) ? null : " ")}x:[{line.UnitX}]";
                        }

                        // If we have multiple y axes add units to series titles
                        if (yAxisUnits.Count > 1 && !string.IsNullOrEmpty(line.UnitY))
                        {
                            // Runs after the X suffix, so a line with both gets "Force x:[m]
                            // y:[N]".
                            series.Title = $"{series.Title}{(string.IsNullOrEmpty(series.Title) ? null : " ")}y:[{line.UnitY}]";
                        }

                        m.Series.Add(series);
                    }
                }
            }

            // A legend is always added. Whether it shows depends on IsLegendVisible set above.
            this.ConfigureLegend(m);

            return m;
        }

        /// <summary>
        /// Maps this plot's legend settings onto OxyPlot. Any placement other than Outside becomes
        /// Inside, and RightTop plus any value not listed falls to RightTop.
        /// </summary>
        void ConfigureLegend(PlotModel pm)
        {
            pm.Legends.Add(
                new Legend
                {
                    LegendPlacement = this.LegendPlacement == PlotLegendPlacement.Outside
                        ? OxyPlot.Legends.LegendPlacement.Outside
                        : OxyPlot.Legends.LegendPlacement.Inside,
                    LegendPosition = this.LegendPosition switch
                    {
                        PlotLegendPosition.TopLeft => OxyPlot.Legends.LegendPosition.TopLeft,
                        PlotLegendPosition.TopCenter => OxyPlot.Legends.LegendPosition.TopCenter,
                        PlotLegendPosition.TopRight => OxyPlot.Legends.LegendPosition.TopRight,
                        PlotLegendPosition.BottomLeft => OxyPlot.Legends.LegendPosition.BottomLeft,
                        PlotLegendPosition.BottomCenter => OxyPlot.Legends.LegendPosition.BottomCenter,
                        PlotLegendPosition.BottomRight => OxyPlot.Legends.LegendPosition.BottomRight,
                        PlotLegendPosition.LeftTop => OxyPlot.Legends.LegendPosition.LeftTop,
                        PlotLegendPosition.LeftMiddle => OxyPlot.Legends.LegendPosition.LeftMiddle,
                        PlotLegendPosition.LeftBottom => OxyPlot.Legends.LegendPosition.LeftBottom,
                        PlotLegendPosition.RightMiddle => OxyPlot.Legends.LegendPosition.RightMiddle,
                        PlotLegendPosition.RightBottom => OxyPlot.Legends.LegendPosition.RightBottom,
                        _ => OxyPlot.Legends.LegendPosition.RightTop,
                    },
                    LegendOrientation = this.LegendOrientation == PlotLegendOrientation.Horizontal
                        ? OxyPlot.Legends.LegendOrientation.Horizontal
                        : OxyPlot.Legends.LegendOrientation.Vertical
                });
        }

        /// <summary>
        /// Opening on attach lets a loaded workspace reopen plots flagged OpenWhenLoaded.
        /// </summary>
        protected override void OnAttachedOverride()
        {
            base.OnAttachedOverride();
            if (this.OpenWhenLoaded)
            {
                this.Open();
            }
        }

        /// <summary>
        /// A plot reads no input files. Its data comes from workspace concepts.
        /// </summary>
        public IEnumerable<string> GetInputFiles()
        {
            yield break;
        }

        /// <summary>
        /// Yields the same paths Save writes, for each enabled format, in the order PNG, PDF, SVG.
        /// </summary>
        public IEnumerable<string> GetOutputFiles()
        {
            if (this.OutputPng)
            {
                yield return this.GetOutputFilePath(".png");
            }

            if (this.OutputPdf)
            {
                yield return this.GetOutputFilePath(".pdf");
            }

            if (this.OutputSvg)
            {
                yield return this.GetOutputFilePath(".svg");
            }
        }

        /// <summary>
        /// After the base update, AreResultsUpToDate is re-announced and a render request is
        /// published so any open view redraws.
        /// </summary>
        protected override void Update(System.Threading.CancellationToken cancellationToken)
        {
            base.Update(cancellationToken);
            this.RaisePropertyChanged(nameof(this.AreResultsUpToDate));
            this.InvalidateView();
        }

        /// <summary>
        /// Yields Source, SubSource and every LineSeries descendant. The source values may be null
        /// when nothing is chosen.
        /// </summary>
        protected override IEnumerable<object> GetDependencies()
        {
            yield return this.Source.Value;
            yield return this.SubSource.Value;
            foreach (LineSeries lineSeries in this.GetDescendants<LineSeries>())
            {
                yield return lineSeries;
            }
        }

        /// <summary>
        /// Writes each enabled format into OutputFolderPath, creating the folder first, inside one
        /// undo scope recorded as a method call.
        /// </summary>
        public void Save()
        {
            using (UndoTransactionScope undoTransactionScope = this.BeginInvokeMethodUndoScope(parameters: Array.Empty<object>()))
            {
                if (!Directory.Exists(this.OutputFolderPath))
                {
                    Directory.CreateDirectory(this.OutputFolderPath);
                }

                if (this.OutputPdf)
                {
                    // Vector formats get the physical size in centimetres, so the defaults pass 15
                    // by 10.
                    this.ExportPdf(this.GetOutputFilePath(".pdf"), this.OutputWidth.ConvertTo(Length.Centimetre), this.OutputHeight.ConvertTo(Length.Centimetre));
                }

                if (this.OutputSvg)
                {
                    this.ExportSvg(this.GetOutputFilePath(".svg"), this.OutputWidth.ConvertTo(Length.Centimetre), this.OutputHeight.ConvertTo(Length.Centimetre));
                }

                if (this.OutputPng)
                {
                    // The cast truncates, so the default 15 cm at 96 dpi (about 566.9 pixels)
                    // becomes 566, and 10 cm becomes 377.
                    var imageWidth = (int)(this.OutputWidth * this.OutputResolution);
                    var imageHeight = (int)(this.OutputHeight * this.OutputResolution);
                    this.ExportPng(this.GetOutputFilePath(".png"), imageWidth, imageHeight, (int)this.OutputResolution.ConvertTo(TypographicResolution.DotsPerInch));
                }
                undoTransactionScope.Complete();
            }
        }

        /// <summary>
        /// Creates one LineSeries child per entry in DataFieldsY, named after that field. Each
        /// copies the plot's current chain of selections, all in one undo scope.
        /// </summary>
        public void GenerateLineSeries()
        {
            using (UndoTransactionScope undoTransactionScope = this.BeginInvokeMethodUndoScope(parameters: Array.Empty<object>()))
            {
                foreach (string item in this.DataFieldsY)
                {
                    LineSeries lineSeries = (LineSeries)this.GetWorkspaceService().CreateConcept(typeof(LineSeries), this, item);
                    // Wraps the resolved provider in a new reference, while SubSource shares the
                    // plot's reference object.
                    lineSeries.Source = new Reference<IPlottableDataSourceProvider>(this.Source.Value);
                    lineSeries.SubSource = this.SubSource;
                    // Assigned in chain order, Source before SubSource before ItemsSource and on
                    // to the fields, which is the order in which each choice depends on the one
                    // before it.
                    lineSeries.ItemsSource = this.ItemsSource;
                    lineSeries.SubItemsSource = this.SubItemsSource;
                    lineSeries.DataFieldX = this.DataFieldX;
                    lineSeries.UnitX = this.UnitX;

                    lineSeries.DataFieldY = item;
                    // The Y unit is the workspace display unit for that field's type. It is null
                    // when the type or workspace is unknown.
                    lineSeries.UnitY = this.GetDisplayUnit(item);
                }

                undoTransactionScope.Complete();
            }
        }

        /// <summary>
        /// Rejects any child type assignable to FolderType, then applies the base rules.
        /// </summary>
        public override bool CanAdd(Type childType, bool throwException = false, bool includeMultiplicityCheck = true)
        {
            return !FolderType.IsAssignableFrom(childType) && base.CanAdd(childType, throwException, includeMultiplicityCheck);
        }

        /// <summary>
        /// True when there are no LineSeries descendants. Otherwise every one of them must report
        /// up-to-date results.
        /// </summary>
        public bool AreResultsUpToDate => this.GetDescendants<LineSeries>().Aggregate(true, (current, lineSeries) => current && lineSeries.AreResultsUpToDate);

        private string GetOutputFilePath(string extension)
        {
            // The plot's name plus the extension, so folder F and a plot named Plot1 give
            // F/Plot1.png. Renaming the plot changes the file names.
            return Path.Combine(this.OutputFolderPath, this.Name) + extension;
        }


        private void InvalidateView()
        {
            // The null check lets this run before services are available.
            this.EventAggregator?.Publish(new PlotRenderRequestMessage(this));
        }

        #region YAxis Number Format

        /// <summary>
        /// Called only from the named constructor. It gives the defaults of two decimals in plain
        /// decimal format.
        /// </summary>
        private void InitializeYAxisFormat()
        {
            this.yAxisDecimalPlace = 2;
            this.yAxisNumericalFormat = NumericalFormat.Decimal;
        }

        /// <summary>
        /// Returns null for power-of-ten labels. Otherwise it returns a formatter built from the
        /// stored decimal places.
        /// </summary>
        private Func<double, string> CreateCustomLabelFormatter()
        {
            NumericalFormat yAxisFormatSelection = this.YAxisNumericalFormat;
            if (yAxisFormatSelection == NumericalFormat.PowersOfTen)
            {
                return null;
            }
            string formatString = CreateCustomFormatString(this.yAxisDecimalPlace, yAxisFormatSelection);
            return formatString == null ? null : (x => string.Format(formatString, x));
        }

        private static string CreateCustomFormatString(int decimalPlace, NumericalFormat format)
        {
            // Scientific uses "E" and every other format uses "F". Two places in decimal give
            // "{0:F2}", showing 1234.5 as 1234.50, and three in scientific give "{0:E3}", showing
            // 1500 as 1.500E+003.
            string formatCode = format == NumericalFormat.Scientific ? "E" : "F";
            // Negative decimal places are clamped to zero. string.Format applies the current
            // culture's separators.
            return "{0:" + formatCode + Math.Max(decimalPlace, 0) + "}";
        }
        #endregion

        #region Generate Line Series

        private ReadOnlyCollection<string> GetAxisUnit(Func<LineSeries, string> selector)
        {

            // Takes the selected unit from each LineSeries child, drops blanks and keeps the first
            // occurrence of each. UnitY values N, empty, N, kN give N and kN, which means two Y
            // axes.
            return this.Children
                .OfType<LineSeries>()
                .ToArray()
                .Select(selector)
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Distinct()
                .ToReadOnlyCollection();
        }

        private bool CanGenerateLineSeries()
        {
            // At least one chosen Y field must still be offered by the data source, and the X
            // field must be set and offered too.
            return this.DataFieldsY != null && this.AvailableDataFieldsY.Intersect(this.DataFieldsY).Any()
                && !string.IsNullOrWhiteSpace(this.DataFieldX)
                && this.AvailableDataFieldsX.Contains(this.DataFieldX);
        }

        #endregion

        /// <summary>
        /// After a new Source is stored, a single available choice at the next level is filled in
        /// automatically, and template LineSeries without a Source are given the new one.
        /// </summary>
        private void OnSourceChanged(Reference<IPlottableDataSourceProvider> oldValue, Reference<IPlottableDataSourceProvider> value)
        {
            if (!this.AutoUpdateFieldsOnSourceChanged)
            {
                return;
            }

            if (this.HasSubSource)
            {
                // A sole sub source is picked only when it is an IRelationalObject, since it is
                // assigned by parsing its Id. Zero or several sub sources leave SubSource as is.
                List<IPlottableDataSourceProvider> subSources = this.ListOfSubSources.ToList();

                if (subSources.Count == 1 && subSources.First() is GALDALOR.Commons.ModelCore.IRelationalObject relationalObject)
                {
                    this.SubSource = Reference<IPlottableDataSourceProvider>.Parse(relationalObject.Id);
                }
            }
            else
            {
                // Read after the new Source is stored, so this list already reflects it. Exactly
                // one data source is selected by its name.
                IList<DataSource> source = this.ItemsSources;

                if (source.Count == 1)
                {
                    this.ItemsSource = source[0].Name;
                }
            }

            if (this.FromConceptTemplate)
            {
                // Only template lines that still lack a Source are filled. Lines with their own
                // Source keep it.
                foreach (var dependency in this.GetDescendants<LineSeries>().Where(l => l.FromConceptTemplate && !l.Source.HasValue))
                {
                    dependency.Source = value;
                }
            }
        }

        private void OnSubSourceChanged(Reference<IPlottableDataSourceProvider> oldValue, Reference<IPlottableDataSourceProvider> value)
        {
            if (!this.AutoUpdateFieldsOnSourceChanged)
            {
                return;
            }

            // ItemsSources now reads from the new sub source. A single entry is selected
            // automatically.
            IList<DataSource> source = this.ItemsSources;

            if (source.Count == 1)
            {
                this.ItemsSource = source[0].Name;
            }

            if (this.FromConceptTemplate)
            {
                // Gives the new sub source to template lines that have none.
                foreach (var dependency in this.GetDescendants<LineSeries>().Where(l => l.FromConceptTemplate && !l.SubSource.HasValue))
                {
                    dependency.SubSource = value;
                }
            }
        }

        private void OnItemsSourceChanged(string oldValue, string value)
        {
            // Also waits for services to be initialized, so assignments made while loading do not
            // reach the children.
            if (!this.AreServicesInitialized() || !this.AutoUpdateFieldsOnSourceChanged)
            {
                return;
            }

            if (this.FromConceptTemplate)
            {
                // Template lines with a blank ItemsSource receive the plot's new value.
                foreach (var dependency in this.GetDescendants<LineSeries>().Where(l => l.FromConceptTemplate && string.IsNullOrWhiteSpace(l.ItemsSource)))
                {
                    dependency.ItemsSource = value;
                }
            }
        }

        private void OnSubItemsSourceChanged(string oldValue, string value)
        {
            if (!this.AreServicesInitialized() || !this.AutoUpdateFieldsOnSourceChanged)
            {
                return;
            }

            if (this.FromConceptTemplate)
            {
                // Template lines with a blank SubItemsSource receive the plot's new value.
                foreach (var dependency in this.GetDescendants<LineSeries>().Where(l => l.FromConceptTemplate && string.IsNullOrWhiteSpace(l.SubItemsSource)))
                {
                    dependency.SubItemsSource = value;
                }
            }
        }

        /// <summary>
        /// Keeps UnitX when the old and new X fields have the same type. A field of a different
        /// type gets the workspace display unit for it, or null if the type cannot be found.
        /// </summary>
        private void OnDataFieldXChanged(string oldValue, string value)
        {
            // Check services
            if (!this.AreServicesInitialized())
            {
                return;
            }

            // Changes the unit
            Type oldFieldType = this.GetFieldType(oldValue);
            Type fieldType = this.GetFieldType(value);

            if (oldFieldType != fieldType)
            {
                this.UnitX = this.GetDisplayUnit(value);
            }
        }

        /// <summary>
        /// Looks up the field's type on the actual data source, then asks the workspace for its
        /// display unit. It returns null when either is missing.
        /// </summary>
        private string GetDisplayUnit(string property)
        {
            Type propertyType = this.GetFieldType(property);
            if (propertyType == null || this.GetWorkspace() == null)
            {
                return null;
            }
            string displayUnit = this.GetWorkspace().GetDisplayUnit(propertyType);

            return displayUnit;
        }

        #region Private methods

        /// <summary>
        /// Returns the chosen DataSource, or, when it has group items, the group item named by
        /// SubItemsSource. It returns null when a level is unset or no name matches.
        /// </summary>
        private DataSource GetActualDataSource()
        {
            DataSource dataSource = this.GetItemsSource();
            if (dataSource == null)
            {
                return null;
            }

            if (!this.HasSubItems)
            {
                return dataSource;
            }

            if (string.IsNullOrEmpty(this.SubItemsSource))
            {
                return null;
            }

            var expectedGroup = dataSource.GroupItems;
            if (expectedGroup == null)
            {
                return null;
            }
            return expectedGroup.FirstOrDefault(g => g.Name == this.SubItemsSource);
        }

        /// <summary>
        /// Finds the data source whose Name equals ItemsSource in the provider chosen by
        /// HasSubSource. It returns null when there is no reference, no list or no match.
        /// </summary>
        private DataSource GetItemsSource()
        {
            Reference<IPlottableDataSourceProvider> source = this.HasSubSource ? this.SubSource : this.Source;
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
        /// Returns a collection of dimensions, or null if property is not
        /// applicable for dimension lookup.
        /// </summary>
        /// <param name="property">The name of a property which may have a unit.</param>
        /// <returns>collection of dimensions, or null if property is not
        /// applicable for dimension lookup.</returns>
        private IEnumerable<string> GetUnits(string property)
        {
            Type propertyType = this.GetFieldType(property);
            if (propertyType == null)
            {
                return null;
            }
            WorkspaceBase workspace = this.GetWorkspace();
            if (typeof(IQuantity).IsAssignableFrom(propertyType) && workspace != null)
            {
                return workspace.GetUnits(propertyType);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves a field name to its property type on the item type of the actual data source.
        /// Nullable types are unwrapped, so double? is reported as double.
        /// </summary>
        private Type GetFieldType(string property)
        {
            // Check settings
            if (property == null)
            {
                return null;
            }

            var actualDataSource = this.GetActualDataSource();
            Type type = actualDataSource?.GetItemsType();
            if (type == null)
            {
                return null;
            }

            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(type);
            // When the item type implements ICustomTypeDescriptor and items exist, the first
            // item's own descriptors are used, because such items can expose properties the static
            // type lacks.
            if (actualDataSource != null && actualDataSource.Items != null && typeof(ICustomTypeDescriptor).IsAssignableFrom(type) && actualDataSource.Items.Cast<ICustomTypeDescriptor>().Any())
            {
                descriptors = actualDataSource.Items.Cast<ICustomTypeDescriptor>().First().GetProperties();
            }

            // Looks up the property by name in the collection. A missing name gives null rather
            // than an exception.
            PropertyDescriptor descriptor = descriptors[property];
            if (descriptor == null)
            {
                return null;
            }

            Type propertyType = descriptor.PropertyType;
            return Nullable.GetUnderlyingType(propertyType) ?? propertyType;
        }
        #endregion


	}
}
