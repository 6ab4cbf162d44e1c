/*
 * Finds the single accumulated-results JSON file for one fatigue run type in a work directory and
 * deserializes it into a list. The file is chosen by a name fragment tied to the run type. A
 * missing directory returns an empty list, while no matching file or malformed JSON returns null,
 * so callers must handle both.
 */
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using MELVENIX.SesamX.SesamWorkflows.Utilities;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

public class AccumulatedResultsReader
{
    private readonly string _workDirectory;
    private readonly FatigueRunType _typeOfResults;

    public AccumulatedResultsReader(string workDirectory, FatigueRunType typeOfResults)
    {
        _workDirectory = workDirectory;
        _typeOfResults = typeOfResults;
    }

    public async Task<List<JsonAccumulatedResult>?> ReadResults(IJsonSerializer jsonSerializer)
    {
        if (!Path.Exists(_workDirectory))
        {
            return [];
        }

        string resultsSuffix = GetResultsDifferentiatorPattern(_typeOfResults);

        // For example, Screening searches for "*ElementScreening*.json", and an unmapped run type
        // searches for "*.json", which matches any JSON file.
        var allJsonFilesInWorkFolder = Directory.GetFiles(_workDirectory, $"*{resultsSuffix}*.json");

        if (allJsonFilesInWorkFolder.Length == 0)
        {
            return null;
        }

        // If several files match, the first one in the returned array is used and the rest are
        // ignored.
        string? jsonFileWithResults = allJsonFilesInWorkFolder.FirstOrDefault();

        string jsonFilePath = PathBuilder.CreateAbsolutePathBuilder(_workDirectory).Combine(jsonFileWithResults).ToPath();

        try
        {
            await using var fileStream = File.OpenRead(jsonFilePath);
            var items = jsonSerializer.Deserialize<List<JsonAccumulatedResult>>(fileStream);
            return items;
        }
        catch (System.Text.Json.JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// These fragments match the JSON result names and differ from the .SIN patterns used in
    /// FillTemplateCommand.
    /// </summary>
    public static string GetResultsDifferentiatorPattern(FatigueRunType typeOfResults)
    {
        return typeOfResults switch
        {
            FatigueRunType.Screening => "ElementScreening",
            FatigueRunType.HotspotPlate => "HotspotPlate",
            FatigueRunType.HotspotPlateMultidirectional => "HotspotMultidirectional",
            _ => ""
        };
    }
}
