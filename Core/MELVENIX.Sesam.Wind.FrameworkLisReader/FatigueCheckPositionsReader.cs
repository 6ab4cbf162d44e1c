/*
 * Builds a fatigue results dataset from a Framework .lis listing by locating the table of member,
 * joint, section type and position columns and recording every row as a joint position with zero
 * placeholder damage. Rows are read in groups that end at the first line without a '-', and
 * GetBeamDataFromLine splits each row into fields. When a FRAMEWORK.MLG file sits beside the
 * listing, its beam and joint mappings rename the parsed names before they are stored. Errors in
 * either method are logged and rethrown.
 */
using System.Linq;
using MELVENIX.Sesam.Wind.DamageResults;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindFatigueResults;

namespace MELVENIX.Sesam.Wind.FrameworkLisReader;

/// <summary>
/// Parse lis file
/// </summary>
public static class FatigueCheckPositionsReader
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Parse beam and joint table from the Framework .lis file and return a schema dataset containing the information
    /// </summary>
    /// <param name="lisFile"></param>
    /// <returns></returns>
    public static SesamWindFatigueResults.SesamWindFatigueResults GetBeamsWithCorrectPositions(string lisFile)
    {
        Log.Debug($"Parsing {lisFile}");

        var res = new SesamWindFatigueResults.SesamWindFatigueResults();

        try
        {
            // A missing listing yields an empty dataset instead of an exception.
            if (!System.IO.File.Exists(lisFile))
            {
                return res;
            }

            var frameworkFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(lisFile)!, @"FRAMEWORK.MLG");
            var beamMapping = new System.Collections.Generic.Dictionary<string, string>();
            var jointMapping = new System.Collections.Generic.Dictionary<string, string>();

            // Without the MLG file both mappings stay empty, so parsed names pass through
            // unchanged.
            if (System.IO.File.Exists(frameworkFile))
            {
                beamMapping = Parse.GetBeamMapping(frameworkFile);
                jointMapping = Parse.GetJointMapping(frameworkFile);
            }

            using var lisReader = new System.IO.StreamReader(lisFile);

            // Skip till we find the table with the required data
            while (!lisReader.EndOfStream)
            {
                var lineData = lisReader.ReadLine();

                // The header must match this exact text, spacing included; if it never appears the
                // reader reaches the end and the loop below adds nothing.
                if (!string.IsNullOrEmpty(lineData) && lineData.Contains(" Member   Joint/Po SecTy PositionName"))
                {
                    // Skip "-----" line
                    lisReader.ReadLine();
                    break;
                }
            }

            while (!lisReader.EndOfStream)
            {
                var members = new System.Collections.Generic.List<System.Tuple<string, string, string, string, double>>();

                // The line that ends a group is consumed and discarded; ReadLine cannot return
                // null here because EndOfStream is checked first.
                while (!lisReader.EndOfStream)
                {
                    var line = lisReader.ReadLine();
                    if (!line!.Contains('-'))
                    {
                        break;
                    }

                    var beamData = GetBeamDataFromLine(line);

                    members.Add(beamData);
                }

                // The group's first row names the beam for every row in the group; a group whose
                // first line lacks a '-' is empty, so First() throws and the catch logs and
                // rethrows.
                var name = members.First().Item1; // Ref
                if (beamMapping.TryGetValue(name, out var reBeamName))
                {
                    name = reBeamName;
                }

                // Post-increment numbers the rows of one beam 1, 2, 3 and so on, restarting for
                // each group.
                var first = 1;
                foreach (var member in members)
                {
                    // A single zero-valued damage record stands in until real damage values are
                    // filled in.
                    var damageData = new[]
                                         {
                                             new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspotDamageData()
                                             {
                                                 Damage = 0.0,
                                                 UniqueID = string.Empty,
                                                 Name = string.Empty,
                                                 WaveDirection = 0.0,
                                                 WaveHeight = "0",
                                                 WavePeriod = "0",
                                                 WindDirection = 0.0,
                                                 WindSpeed = 0.0
                                             }
                                         };

                    var jointName = member.Item2; // Jt1
                    if (jointMapping.TryGetValue(jointName, out var reJointName))
                    {
                        jointName = reJointName;
                    }

                    // Item4 is the position name and Item5 the numeric position parsed from the
                    // row.
                    AddResultsToSchema.AddJoint(res, name, 0, jointName, first++, member.Item4,
                                                new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot()
                                                {
                                                    HotSpot = 0,
                                                    DamageData = damageData,
                                                    DamageSum = 0.0
                                                }, member.Item5); // PositionName, Position
                }
            }
        }
        catch (System.Exception exception)
        {
            // Logging before the bare rethrow keeps the original stack trace for the caller.
            Log.Error("Exception in GetBeamsWithCorrectPositions: ", exception);
            throw;
        }

        return res;
    }

    /// <summary>
    /// Get beam data from line
    /// </summary>
    /// <param name="firstLine"></param>
    /// <returns></returns>
    public static System.Tuple<string, string, string, string, double> GetBeamDataFromLine(string firstLine)
    {
        try
        {
            // Fixed columns hold the member (0–9), the first joint (10–18) and the section type
            // (19–24); a line shorter than 25 characters makes Substring throw.
            var memberName = firstLine.Substring(0, 10).Trim(); // Ref
            var joint1 = firstLine.Substring(10, 9).Trim(); // Jt1
            var secType = firstLine.Substring(19, 6).Trim(); // SecType

            // Find index of last '-'
            var lastDashIndex = firstLine.LastIndexOf('-');
            // Name of position from index 25 to last '-'
            var posName = firstLine.Substring(25, lastDashIndex - 25).Trim();
            // The value follows the last dash, so dashes inside the position name stay in the
            // name; for a tail "Mid - 0.50" posName is "Mid" and pos is 0.5, parsed with a dot in
            // any locale.
            var pos = System.Convert.ToDouble(firstLine.Substring(lastDashIndex + 1).Trim(), System.Globalization.CultureInfo.InvariantCulture);

            return new System.Tuple<string, string, string, string, double>(memberName, joint1, secType, posName, pos);
        }
        catch (System.Exception exception)
        {
            Log.Error("Exception in GetBeamDataFromLine: ", exception);
            throw;
        }
    }
}
