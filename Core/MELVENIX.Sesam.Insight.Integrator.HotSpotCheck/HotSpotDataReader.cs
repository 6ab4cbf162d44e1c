/*
 * Reads hot spots from a JSON file into a set. It throws ArgumentException when the file is
 * missing or the parsed model has no hotspot list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

public sealed class HotSpotDataReader
{
    public HashSet<SifHotSpotJson> ReadHotSpotsData(string hotSpotFilePath)
    {
        if (!File.Exists(hotSpotFilePath))
        {
            throw new System.ArgumentException($"File {hotSpotFilePath} does not exist.");
        }
        string json = File.ReadAllText(hotSpotFilePath);
        // Uses default serializer options. Malformed JSON throws JsonException from here, which is
        // not caught. A literal null document yields null and is handled below.
        var hotSpotModel = JsonSerializer.Deserialize<SifHotSpotModelJson>(json);
        var hotSpots = hotSpotModel?.Hotspots;
        if (hotSpots == null)
        {
            throw new System.ArgumentException($"Unable to load a hot spot model from file {hotSpotFilePath}. Please check that the file contains a proper hot spot model.");
        }
        // The set drops hot spots that compare equal under SifHotSpotJson's equality.
        return new HashSet<SifHotSpotJson>(hotSpots);
    }
}
