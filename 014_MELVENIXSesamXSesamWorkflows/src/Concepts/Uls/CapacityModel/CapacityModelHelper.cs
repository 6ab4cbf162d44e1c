/*
 * Loads capacity models from JSON files and returns each as a tuple of model and error text,
 * turning read and parse exceptions into that text. The buckling loader runs a schema check before
 * deserializing and, if that check throws, uses the text of a side error file when one exists. The
 * screening and hotspot loaders deserialize directly. On success the error text is empty.
 */
using System;
using System.IO;
using System.Text.Json;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.CapacityModel;

public class CapacityModelHelper
{

    /// <summary>
    /// Returns a null model with a log when validation throws; otherwise returns the deserialized
    /// model and a log that is empty unless deserialization failed.
    /// </summary>
    public static (SifBucklingModel, string errorLog) LoadBucklingModel(string capacityModelFilePath)
    {
        var loadModelCommandErrorLog = string.Empty;
        SifBucklingModel bucklingModel = null;

        string fileName = Path.GetFileName(capacityModelFilePath);
        string directory = Path.GetDirectoryName(capacityModelFilePath);

        try
        {
            ValidatorJson.Validate<SifBucklingModel>(directory, fileName);
        }
        catch
        {
            // See if an error file was written next to the model that we can list out
            string bucklingErrorFile = capacityModelFilePath + ".txt";
            // For a model at "caps/buckling.json" the error file looked for is
            // "caps/buckling.json.txt", and its whole text becomes the log.
            if (File.Exists(bucklingErrorFile))
            {
                loadModelCommandErrorLog = File.ReadAllText(bucklingErrorFile);
            }
            else
            {
                loadModelCommandErrorLog = capacityModelFilePath + " does not contain a valid buckling capacity model.";
            }
            // Returning here means a model that fails validation is never deserialized.
            return (null, loadModelCommandErrorLog);
        }

        // Safe now, since the schema was valid
        try
        {
            bucklingModel = JsonSerializer.Deserialize<SifBucklingModel>(File.ReadAllText(capacityModelFilePath));
        }
        catch (Exception e)
        {
            // bucklingModel keeps its null value here, so the tuple carries null together with
            // this message.
            loadModelCommandErrorLog = $"Unable to load the buckling capacity model from {capacityModelFilePath}. Error: {e.Message}.";
        }

        // A file whose whole content is the JSON literal null gives a null model with an empty
        // log.
        return (bucklingModel, loadModelCommandErrorLog);
    }

    /// <summary>
    /// No schema check runs first; any read or parse exception gives a null model and this method's
    /// message.
    /// </summary>
    public static (SifScreeningModelJson, string errorLog) LoadScreeningCapacityModel(string modelPath)
    {
        SifScreeningModelJson model = null;
        var loadModelCommandErrorLog = string.Empty;
        try
        {
            model = JsonSerializer.Deserialize<SifScreeningModelJson>(File.ReadAllText(modelPath));
        }
        catch (Exception e)
        {
            loadModelCommandErrorLog = $"Unable to load the capacity model from {modelPath}. Error: {e.Message}.";
        }

        return (model, loadModelCommandErrorLog);
    }

    /// <summary>
    /// Same pattern as the screening loader, applied to the hotspot model type.
    /// </summary>
    public static (SifHotSpotModelJson, string errorLog) LoadHotspotCapacityModel(string modelPath)
    {
        SifHotSpotModelJson model = null;
        var loadModelCommandErrorLog = string.Empty;
        try
        {
            model = JsonSerializer.Deserialize<SifHotSpotModelJson>(File.ReadAllText(modelPath));
        }
        catch (Exception e)
        {
            loadModelCommandErrorLog = $"Unable to load the capacity model from {modelPath}. Error: {e.Message}.";
        }

        return (model, loadModelCommandErrorLog);
    }
}
