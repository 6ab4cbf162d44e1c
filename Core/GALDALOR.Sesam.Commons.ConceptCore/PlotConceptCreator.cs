/*
 * Builds a plot concept with one line series for each source, data field and subgroup, and places
 * it in the workspace's first plots folder. CreatePlotConcept gets the workspace, its service and
 * the named data source from the first source. It then creates the plot through CreatePlot and
 * sets the sub-items source, the Y axis title and the X axis before CreateLineSeries adds the
 * series. The label builder supplies every title, label, name and axis unit. PlotSeriesOptions
 * decides which axis titles are set and how markers and line styles vary.
 */
using OBBEBEX.One.Graphics;

using GALDALOR.Commons.ModelCore;

using OxyPlot;

using Color = OBBEBEX.One.Graphics.Color;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public static class PlotConceptCreator
{
    public static Plot? CreatePlotConcept(IReadOnlyList<IPlotConverter> sources,
                                           string itemsSourceName,
                                           string? itemsSubtitleLabel,
                                           List<string> dataSeriesNames,
                                           IPlotLabelsBuilder labelsBuilder,
                                           PlotSeriesOptions? options = null)
    {
        // Nothing is created on these early exits; the plot concept only comes into being at the
        // CreatePlot call below.
        if (sources == null || sources.Count == 0 || dataSeriesNames == null || dataSeriesNames.Count == 0)
            return null;

        IPlotConverter firstSource = sources[0];

        var workspaceBase = firstSource.GetWorkspace();
        // A null workspace also leaves plotsFolder null, so the check below covers both cases and
        // makes workspaceBase non-null from here on.
        PlotsFolder? plotsFolder = workspaceBase?.FindFirst<PlotsFolder>();
        if (plotsFolder is null)
            return null;

        var service = workspaceBase.GetWorkspaceService();

        if (service == null) return null;

        // The plot itself references only the first source; the other sources are attached later
        // through their own line series.
        Plot plotConcept = CreatePlot(sources, itemsSourceName, itemsSubtitleLabel, labelsBuilder, service, plotsFolder, firstSource);

        IEnumerable<DataSource>? dataSources = firstSource.GetPlottableDataSources();

        List<DataSource>? dsList = dataSources?.ToList();

        // Metadata comes from the first source's data source with the requested name; if none
        // matches, sourceDs is null and the plot gets no sub-items source and series without
        // subgroups.
        DataSource? sourceDs = dsList?.FirstOrDefault(ds => ds.Name == itemsSourceName);

        // A null options argument falls back to the defaults: no markers, solid lines, Y axis
        // title assigned, X axis title not assigned.
        var effectiveOptions = options ?? new PlotSeriesOptions();

        SetItemsSubSource(sourceDs, plotConcept);
        SetYAxis(dataSeriesNames, labelsBuilder, sourceDs, workspaceBase, plotConcept,  effectiveOptions);

        // Axis needs to be prior to the CreateLineSeries
        AxisInfo xAxis = SetXAxis(plotConcept, labelsBuilder, effectiveOptions);
        
        // This is where x Axis info and y Axis info is being stored in the LineSeriesConcepts  
        CreateLineSeries(sources, itemsSourceName, dataSeriesNames, labelsBuilder, sourceDs, plotConcept, xAxis, workspaceBase, effectiveOptions);

        // The plot is returned even when CreateLineSeries added no series.
        return plotConcept;
    }

    private static void SetItemsSubSource(DataSource? itemsDs, Plot plotConcept)
    {
        IList<DataSource>? groupItems = itemsDs?.GroupItems;

        // Only the first group item's name becomes the plot-level sub-items source; each line
        // series gets its own subgroup name later.
        if (groupItems is { Count: > 0 })
            plotConcept.SubItemsSource = groupItems[0].Name;
    }

    private static AxisInfo SetXAxis(Plot plotConcept, IPlotLabelsBuilder labelsBuilder, PlotSeriesOptions options)
    {
        // The same AxisInfo is handed to every line series, so the plot and its series share one X
        // data field and unit.
        AxisInfo xAxisInfo = labelsBuilder.ResolveXAxisInfo();

        plotConcept.DataFieldX = xAxisInfo.DataFieldName;
        plotConcept.UnitX = xAxisInfo.Unit;

        if (options.AxisLabelsOptions.AssignXAxisLabel)
            plotConcept.XAxisTitle = xAxisInfo.Title;
        
        return xAxisInfo;
    }

    private static void SetYAxis(List<string> dataSeriesNames,  IPlotLabelsBuilder labelsBuilder, DataSource? itemsDs, WorkspaceBase workspace, Plot plotConcept, PlotSeriesOptions options)
    {
        // When Y titles are off, the plot keeps whatever Y title it was created with.
        if (!options.AxisLabelsOptions.AssignYAxisLabel) return;
        // Centralized Y axis label computation from representative context
        IList<DataSource>? ysGroupItems = itemsDs?.GroupItems;

        // Representative is to pick metadata from
        DataSource? rep = ysGroupItems is { Count: > 0 } ? ysGroupItems[0] : itemsDs;

        // A null data source gives a null type here, which is still passed to the label builder.
        Type? repsType = rep?.GetItemsType();

        (string yAxisTitle, string _) = labelsBuilder.ResolveYAxisInfo(repsType, dataSeriesNames, workspace);
        // Only the title part is used here; the unit is resolved again per field for each series,
        // and an empty title leaves the plot's Y title unset.
        if (!string.IsNullOrEmpty(yAxisTitle))
        {
            plotConcept.YAxisTitle = yAxisTitle;
        }
    }

    /// <summary>
    /// Creates series in source, field and subgroup order, drawing colors from one running palette
    /// index so no two series share a color until the palette wraps.
    /// </summary>
    private static void CreateLineSeries(IReadOnlyList<IPlotConverter> sources,
                                         string itemsSourceName,
                                         List<string> dataSeriesNames,
                                         IPlotLabelsBuilder labelsBuilder,
                                         DataSource? itemsDs,
                                         Plot parentPlotConcept,
                                         AxisInfo xAxis,
                                         WorkspaceBase workspace,
                                         PlotSeriesOptions options)
    {
        // Determine subgroup field name and check once (avoid per-iteration work)
        IWorkspaceService? service = workspace?.GetWorkspaceService();
        if (service == null) return;
        IList<DataSource>? groupItems = itemsDs?.GroupItems;
        // Subgroup presence is decided once, from the first source; if it has none, every source
        // gets a single series per field even when its own data source has groups.
        bool hasSubGroups = groupItems is { Count: > 0 };

        // True only when the sources carry at least two distinct names; then each source is passed
        // to the label and name builders. Two sources both named A give false.
        bool sourcesAreUnique = sources.Select(s => s.Name).Distinct().Count() > 1;
        // The items type used for every field's Y unit lookup comes from the first source and is
        // applied to all sources.
        DataSource? repDs = hasSubGroups ? groupItems[0] : itemsDs;
        Type? axisType = repDs?.GetItemsType();

        // Use the same palette as PlotModel.DefaultColors
        var colorSmpod = new PlotModel().DefaultColors;
        // With 2 sources, 3 fields and 2 subgroups each, the 12 series take palette indices 0 to
        // 11, wrapped modulo the palette size.
        int paletteIndex = 0;

        // Outer loop over sources so the palette index can simply increment
        // alongside the line-series that will be created.
        for (int sourceIndex = 0; sourceIndex < sources.Count; sourceIndex++)
        {
            // When varied, the line style rotates by source index, so every series of one source
            // shares a line style.
            IPlotConverter source = sources[sourceIndex];

            DataSource? sourceDs = source.GetPlottableDataSources()?.FirstOrDefault(ds => ds.Name == itemsSourceName);
            // A source without a matching data source or group items yields a single null
            // subgroup, so it still gets one series per field.
            IReadOnlyList<string> sgns = ResolveSubGroupNames(sourceDs, hasSubGroups);

            // per-source resolved styles
            var sLineRes = options.LineOptions.VaryByGroup 
                ? PlotStyleCycler.GetLineStyle(options.LineOptions.LineStyle, sourceIndex) 
                : options.LineOptions.LineStyle;

            for (int baseIndex = 0; baseIndex < dataSeriesNames.Count; baseIndex++)
            {
                string fieldName = dataSeriesNames[baseIndex];

                // Markers rotate by field index; GetMarker treats a base marker outside its
                // palette, such as None, as Circle, so field 0 gets Circle and field 1 Square.
                var markerRes = options.MarkerOptions.VaryByGroup 
                    ? PlotStyleCycler.GetMarker(options.MarkerOptions.MarkerType, baseIndex) : options.MarkerOptions.MarkerType;

                foreach (string sgn in sgns)
                {
                    // Only the unit part is kept, looked up for this single field.
                    string yUnit = labelsBuilder.ResolveYAxisInfo(axisType,[fieldName],
                        workspace).Item2;

                    string seriesLabel = labelsBuilder.BuildSeriesLabel(fieldName, sgn, sourcesAreUnique ? source : null);
                    string seriesName  = labelsBuilder.BuildSeriesName(fieldName, sgn, sourcesAreUnique ? source : null);

                    // If the service returns no LineSeries, the series is skipped and the palette
                    // index does not advance, so the next series takes this color.
                    if (service.CreateConcept(typeof(LineSeries), parentPlotConcept, seriesName) is LineSeries lineSeriesConcept)
                    {
                        OxyColor oxyColor = PlotStyleCycler.GetColor(colorSmpod, paletteIndex);
                        paletteIndex++;
                        ConfigureLineSeries(lineSeriesConcept, oxyColor, seriesLabel, source, itemsSourceName,
                            sgn, xAxis, fieldName, yUnit, markerRes, sLineRes, options);
                    }
                }
            }
        }
    }

    private static IReadOnlyList<string> ResolveSubGroupNames(DataSource? sourceDs, bool hasSubGroups)
    {
        // The null entry in the fallback list becomes a series with a null sub-items source.
        return hasSubGroups && sourceDs?.GroupItems is { Count: > 0 } gi
            ? gi.Select(g => g.Name).ToList()
            : [null];
    }
    
    private static void ConfigureLineSeries(LineSeries lineSeries, OxyColor oxyColor, 
                                            string seriesLabel, IPlotConverter source,
                                            string itemsSourceName, string subGroup,
                                            AxisInfo xAxis, string yField, string yAxisUnit,
                                            MarkerType resolvedMarker, LineStyle resolvedLineStyle, PlotSeriesOptions options)
    {
        lineSeries.Color = Color.FromArgb(oxyColor.A, oxyColor.R, oxyColor.G, oxyColor.B);
        lineSeries.Title = seriesLabel;
        lineSeries.Source = new Reference<IPlottableDataSourceProvider>(source);
        lineSeries.ItemsSource = itemsSourceName;
        lineSeries.SubItemsSource = subGroup;
        lineSeries.DataFieldX = xAxis.DataFieldName;
        lineSeries.UnitX = xAxis.Unit;
        lineSeries.DataFieldY = yField;
        lineSeries.UnitY = yAxisUnit;

        // A None marker leaves the marker type, size and fill mode at the series' own values, so
        // the default options add no markers.
        if (resolvedMarker != MarkerType.None)
        {
            lineSeries.MarkerType = resolvedMarker;
            lineSeries.MarkerSize = options.MarkerOptions.Size;
            lineSeries.MarkerFillMode = options.MarkerOptions.FillMode;
        }

        // Likewise, a None line style leaves the series' line style untouched.
        if (resolvedLineStyle != LineStyle.None)
        {
            lineSeries.LineStyle = resolvedLineStyle;
        }
    }
    
    private static Plot CreatePlot(IReadOnlyList<IPlotConverter> sources,
                            string itemsSourceName,
                            string? itemsSubtitleLabel,
                            IPlotLabelsBuilder labelsBuilder,
                            IWorkspaceService workspaceService,
                            PlotsFolder plotsFolder,
                            IPlotConverter firstSource)
    {
        (string title, string subtitle) = labelsBuilder.BuildTitleAndSubtitle(sources, itemsSourceName, itemsSubtitleLabel);

        // This is a direct cast, so a concept of another type returned by the service throws here.
        var plotConcept = (Plot)workspaceService.CreateConcept(typeof(Plot), plotsFolder, title);
        plotConcept.AutoUpdateFieldsOnSourceChanged = false;
        plotConcept.Source = new Reference<IPlottableDataSourceProvider>(firstSource);
        plotConcept.ItemsSource = itemsSourceName;
        plotConcept.Title = title;
        plotConcept.SubTitle = subtitle;

        plotConcept.YAxisNumericalFormat = NumericalFormat.Automatic;

        return plotConcept;
    }
}
