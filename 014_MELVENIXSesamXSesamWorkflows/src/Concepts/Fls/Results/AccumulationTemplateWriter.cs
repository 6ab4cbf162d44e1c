/*
 * Writes load case rows as a semicolon-separated CSV template. Any existing file at the path is
 * replaced. There is one column per row property, in the order the columns are added.
 */
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;
using GALDALOR.Commons.IO;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

public class AccumulationTemplateWriter
{
    public void WriteLoadCases(string templateFilePath, IList<CsvAccumulationLoadCasesRow> loadCases)
    {
        // FileMode.Create truncates an existing template, so each call fully rewrites it.
        using var stream = File.Open(templateFilePath, FileMode.Create, FileAccess.Write);
        using var csv = new CsvWriter<CsvAccumulationLoadCasesRow>(stream) { Separator = ';' };
        csv.AddColumn("IsSelected", lci => lci.IsSelected);
        csv.AddColumn("Name", lci => lci.Name);
        csv.AddColumn("StartTime", lci => lci.StartTime);
        csv.AddColumn("EndTime", lci => lci.EndTime);
        csv.AddColumn("SimulationLength", lci => lci.SimulationLength);
        // Invariant culture keeps the occurrence value's decimal separator the same on every
        // machine locale.
        csv.AddColumn("NumberOfOccurrences", lci => lci.NumberOfOccurrences.ToString(System.Globalization.CultureInfo.InvariantCulture));
        csv.AddColumn("ResultsFilePath", lci => lci.ResultsFilePath);
        csv.Export(loadCases);
        csv.Close();
    }
}
