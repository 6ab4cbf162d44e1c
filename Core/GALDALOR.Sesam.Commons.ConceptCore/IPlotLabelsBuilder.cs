/*
 * Contract for deriving plot text from source concepts: a title and subtitle pair, a plot concept
 * name, series labels and series names. The Y axis name and unit come from an item type, its field
 * names and a workspace, while ResolveXAxisInfo takes no input.
 */
using System;
using System.Collections.Generic;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IPlotLabelsBuilder
{
    (string title, string subTitle) BuildTitleAndSubtitle(
        IReadOnlyList<IConcept> sources,
        string itemsSourceName,
        string itemsSubSourceName);

    string BuildPlotConceptName(IReadOnlyList<IConcept> sources);

    /// <summary>
    /// The concept defaults to null, so callers may omit it.
    /// </summary>
    string BuildSeriesLabel(string component, string seriesName, IConcept concept = null);

    string BuildSeriesName(string component, string seriesName, IConcept concept = null);

    (string name, string unit) ResolveYAxisInfo(
        Type itemType,
        IEnumerable<string> fieldNames,
        IWorkspace workspace);

    AxisInfo ResolveXAxisInfo();
}
