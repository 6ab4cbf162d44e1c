/*
 * Turns fatigue damage from a results file and its companion files into two shapes: entries in the
 * SesamWindFatigueResults schema (ReadResults) and flat FatDam records
 * (ReadResultsInFatDamFormat). The FatDam path first tries the fatigue result mapper and keeps its
 * records only when every record has a joint; otherwise it parses the RVFATDAM/TDFATDAM cards
 * returned by SinFileReader. Card parsing walks each numeric card with one counter passed by ref:
 * a joint-position count, parameter pairs that may set the safety-factor flag, then one block per
 * position with hotspot triples. Names are resolved through FRAMEWORK.MLG mappings and a position
 * table built from FatigueCheckPositions.LIS. Many steps catch exceptions and return empty, null
 * or partial results rather than throwing.
 */
using MELVENIX.Sesam.Wind.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Sif.FatigueResultMapper;
using SesamWindFatigueResults;
using MELVENIX.Sesam.Wind.Helpers.File;
using System.ComponentModel;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    /// <summary>
    /// Static helpers with no mutable state; the only fields are the constants below, so every
    /// method works only on its parameters and the files it opens.
    /// </summary>
    public static class DamageResultsManager
    {
        public const string WarningMessageWhenSecurityFactorIsInUse = "The fatigue safety factor is turned on, results may look strange because of this. Please read the framework user manual to find more information.";
        /// <summary>
        /// Mapping file read from the results folder, or from the LIS file's folder, to rename
        /// joints and beams; when it is absent the mappings are empty and names pass through
        /// unchanged.
        /// </summary>
        private const string MlgFileName = "FRAMEWORK.MLG";
        /// <summary>
        /// Type code looked for in a card's parameter pairs; a pair of this type whose value is 1
        /// sets the safety-factor flag.
        /// </summary>
        private const int SafetyFactorParameterType = 5;

        /// <summary>
        /// Adds one schema joint entry per TDFATDAM joint to damageResultXml, with each hotspot
        /// damage multiplied by occurrenceFactor and tagged with the environment data. Throws when
        /// the file is missing or no RVFATDAM cards are read; RVFATDAM cards without a TDFATDAM
        /// card of the same key are skipped.
        /// </summary>
        public static void ReadResults(string folder, string fileName, double occurrenceFactor,
            EnvironmentData environmentData, SesamWindFatigueResults.SesamWindFatigueResults resultsWithCorrectPositions, out bool safetyFactorIsInUse,
            ref SesamWindFatigueResults.SesamWindFatigueResults damageResultXml)
        {
            string giFilePath = FileUtils.GetValidatedPathUnderRoot(folder, fileName);
            if (!File.Exists(giFilePath))
            {
                throw new FileNotFoundException("File is not found: " + giFilePath);
            }
            // The returned flag selects the 4.1-or-newer layout, which moves the first joint entry
            // in the TDFATDAM list and adds '~'-separated text after each joint name.
            bool isFromFramework41OrNewer = SinFileReader.GetRvFatDamAndTdFatDam(fileName, folder,
                out Dictionary<int, double[]> rvfatdamCards, out Dictionary<int, List<string>> tdfatdamCards);
            if (rvfatdamCards == null)
            {
                throw new Exception("rvfatdamCards is null for file " + giFilePath);
            }

            var jointMapping = JointNameMapping(folder);
            var beamMapping = BeamNameMapping(folder);
            // Reset before the loop; the parsing below can only set it to true, and once it is
            // true later cards skip the parameter scan.
            safetyFactorIsInUse = false;
            foreach (var kvP in rvfatdamCards)
            {
                int key = kvP.Key;
                // A null TDFATDAM dictionary skips every card.
                if (tdfatdamCards == null || !tdfatdamCards.TryGetValue(key, out var tdfatdamValues))
                {
                    continue; // ignore this case
                }
                // Index of the first joint entry in the TDFATDAM list; entry 0 holds the part name
                // used by GetElementName. Example in the older layout: ["P1", "J1", "J2"] gives
                // joints at 1 and 2, matched to positions 0 and 1.
                int startIndex = 1;
                if (isFromFramework41OrNewer)
                {
                    //first position is not used
                    startIndex = 2;
                }
                for (int i = startIndex; i < tdfatdamValues.Count; i++)
                {
                    var jointName = tdfatdamValues[i].Trim();
                    if (isFromFramework41OrNewer)
                    {
                        // Only the text before the first '~' is kept, e.g. "J7~S1~2" gives "J7".
                        jointName = jointName.Split('~').FirstOrDefault();
                    }

                    if (jointName == null)
                    {
                        continue;
                    }

                    // Renames through the MLG joint mapping; names not in the mapping stay as
                    // read.
                    if (jointMapping.TryGetValue(jointName, out var newJointName))
                    {
                        jointName = newJointName;
                    }

                    // The whole card is parsed again for each joint entry and yields the same
                    // position array each time; null (bad card, non-positive first value or no
                    // positions) skips the entry. If the TDFATDAM list has more joints than the
                    // card has positions, the index below throws and the exception leaves
                    // ReadResults, since it is outside the try.
                    var allHotspotsUpdatedInSchema = GenerateFatigueDamageResult(kvP.Value, occurrenceFactor, environmentData, ref safetyFactorIsInUse);
                    if (allHotspotsUpdatedInSchema == null)
                    {
                        continue;
                    }

                    // TDFATDAM joint entries start at startIndex, while the position array is
                    // zero-based.
                    var jointResult = allHotspotsUpdatedInSchema[i - startIndex];
                    var posNr = jointResult.PositionNr;
                    var sideDescriptionFromResult = jointResult.SideDescription;
                    // Looks the position up in the LIS-based table using the MLG-mapped element
                    // name; only the side description and relative position are used here, and a
                    // miss falls back to the card's side text with 0 or 1 as relative position.
                    var (sideDescription, relPosAlongElement, correctJointName2, posNrWithHotspots) =
                        SideDescriptionAndRelativePosition(posNr, sideDescriptionFromResult, resultsWithCorrectPositions, tdfatdamValues, beamMapping);

                    // add joint results
                    try
                    {
                        // The try wraps the whole loop, so an exception from AddJoint drops this
                        // hotspot and the remaining hotspots of this position, while later
                        // positions and cards continue.
                        foreach (var hotspot in jointResult.Hotspot)
                            AddResultsToSchema.AddJoint(damageResultXml, GetElementName(tdfatdamValues.ToArray(), beamMapping), key, jointName,
                                posNr, sideDescription, hotspot, relPosAlongElement);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Reads the joint renaming table from FRAMEWORK.MLG in folder; an empty path or missing
        /// file gives an empty dictionary, so lookups simply miss.
        /// </summary>
        private static Dictionary<string, string> JointNameMapping(string folder)
        {
            var jointMapping = new Dictionary<string, string>();
            var mlgFilePath = FileUtils.GetValidatedPathUnderRoot(folder, MlgFileName);
            if (!string.IsNullOrEmpty(mlgFilePath) && File.Exists(mlgFilePath))
            {
                jointMapping = Parse.GetJointMapping(mlgFilePath);
            }

            return jointMapping;
        }

        /// <summary>
        /// Returns the FatDam records of one file for one run and load-case id. Every exception is
        /// caught and the list current at that moment is returned, so null inputs or a missing file
        /// give an empty list rather than an error.
        /// </summary>
        public static IEnumerable<FatDam> ReadResultsInFatDamFormat(string folder, string fileName, string guid, int run, out bool safetyFactorIsInUse)
        {
            var fatDamResults = new List<FatDam>();
            safetyFactorIsInUse = false;
            try
            {
                // These throws are caught at the end of the method, so they only lead to an empty
                // list.
                if (folder == null)
                {
                    throw new FileNotFoundException("folder == null");
                }
                if (fileName == null)
                {
                    throw new FileNotFoundException("fileName == null");
                }

                string giFilePath = FileUtils.GetValidatedPathUnderRoot(folder, fileName);
                if (!File.Exists(giFilePath))
                {
                    throw new FileNotFoundException("File is not found: " + giFilePath);
                }

                // The mapper-based reader is tried first; its records are kept only when there is
                // at least one and none has Joint "N/A" (a position whose first parsed name was
                // "-1"). Otherwise the card-based reading below starts from a fresh list.
                fatDamResults = ReadResultsForFramework42FormatFile(folder, fileName, guid, run);
                if(fatDamResults.Count>0)
                {
                    if (fatDamResults.All(x=>x.Joint!="N/A"))
                        return fatDamResults;
                }
                fatDamResults = new List<FatDam>();

                var hasFromFrameWork41OrNewer = SinFileReader.GetRvFatDamAndTdFatDam(fileName, folder,
                    out Dictionary<int, double[]> rvFatdamCards, out Dictionary<int, List<string>> tdfatdamCards);
                if (rvFatdamCards == null)
                {
                    throw new Exception("rvFatdamCards is null for file " + giFilePath);
                }

                var beamMapping = new Dictionary<string, string>();
                SesamWindFatigueResults.SesamWindFatigueResults resultsWithCorrectPositions;
                // 4.1-or-newer: beam names and joint lists come from the TDFATDAM cards themselves
                // and beamMapping stays empty; older files use the MLG beam mapping instead.
                if (hasFromFrameWork41OrNewer)
                {
                    // Duplicate part names across cards make this throw, which the outer catch
                    // turns into an empty result.
                    var beamNameMapping = BeamNameMapping(tdfatdamCards);

                    resultsWithCorrectPositions = GetBeamsWithCorrectPositions(FileUtils.GetValidatedPathUnderRoot(folder, "FatigueCheckPositions.LIS"), beamMapping, beamNameMapping);
                }
                else
                {
                    beamMapping = BeamNameMapping(folder);
                    resultsWithCorrectPositions = GetBeamsWithCorrectPositions(FileUtils.GetValidatedPathUnderRoot(folder, "FatigueCheckPositions.LIS"), beamMapping);
                }

                foreach (var kvP in rvFatdamCards)
                {
                    var key = kvP.Key;
                    if (tdfatdamCards!=null && tdfatdamCards.TryGetValue(key, out var tdFatdamValues))
                    {
                        // A card that fails to parse yields null, replaced by an empty sequence so
                        // one bad card does not stop the others.
                        fatDamResults.AddRange(GetResultsForAllJointsAndHotSpotsInFatDamFormat(kvP.Value, tdFatdamValues, guid, run, resultsWithCorrectPositions, beamMapping, hasFromFrameWork41OrNewer, ref safetyFactorIsInUse) ?? Enumerable.Empty<FatDam>());
                    }
                    else {
                        continue; // ignore this case
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return fatDamResults;
        }

        /// <summary>
        /// Loads the file through the mapper, reads its damage list and converts it; any exception,
        /// including a null conversion result reaching AddRange, gives an empty list instead.
        /// </summary>
        private static List<FatDam> ReadResultsForFramework42FormatFile(string folder, string fileName, string guid, int run)
        {
            var fatDamResults = new List<FatDam>();
            try
            {
                var mapper = FatigueResultMapperFactory.Create();
                mapper.CreateModel(fileName, folder);
                var fatigueDamageList = mapper.GetListOfFatigueDamage();
                mapper.Close();
                if (fatigueDamageList != null)
                {
                    fatDamResults.AddRange(GetResultsForAllJointsAndHotSpotsInFatDamFormat(fatigueDamageList, guid, run, folder));
                }
            }
            catch (Exception)
            {
                return new List<FatDam>();
            }
            return fatDamResults;
        }

        /// <summary>
        /// Builds one FatDam per hotspot that has at least one result, using only the first result.
        /// Positions are numbered 1, 2, ... within each member in dictionary order, and a position
        /// still takes a number when all its hotspots are skipped. Returns null for a null list or
        /// on any exception, which discards records already built.
        /// </summary>
        private static IEnumerable<FatDam> GetResultsForAllJointsAndHotSpotsInFatDamFormat(SortedDictionary<int, IFatigueDamage> fatigueDamageList, string uniqueId, int run, string? folder=null)
        {
            var resultList = new List<FatDam>();
            try
            {
                if (fatigueDamageList == null)
                {
                    return null;
                }

                // A null folder is passed on as is when called without one.
                var jointMapping = JointNameMapping(folder);
                foreach (var member in fatigueDamageList)
                {
                    var elementName = member.Value.ElementMemberName;
                    // The mother beam name becomes Beam, and the member name replaces it when it
                    // is "NONE"; the member name always goes to FWBeam.
                    var mbName = member.Value.MotherBeamName;
                    //if mother beam is NONE we must use member 
                    string beamName = MakeSureBeamNameIsNotNone(mbName,elementName);

                    var jointDict = member.Value.ListOfFatigueDamagePositions;
                    // Restarts at 1 for every member.
                    int positionNr = 1;
                    foreach (var jointPair in jointDict)
                    {
                        //checkpoint with SCF1 or SCF3 format : Partname~sectionname ~int32.Number~element member~relative along beam element
                        //checkpoint with SCF5 format : SCFCode~int32.Number~element member~relative ~side~jointname

                        double relativePositionOnMotherBeam = jointPair.Value.BeamPosition;
                        (string sideDescription, string jointName) = ParseSideAndJointNames(jointPair, relativePositionOnMotherBeam);
                        // The mapping is keyed by the first parsed value, the one stored in Joint
                        // below.
                        if (jointMapping.TryGetValue(sideDescription, out var newSideDescription))
                        {
                            sideDescription = newSideDescription;
                        }

                        var hotSpotDict = jointPair.Value.ListDamageHotSpots;
                        foreach (var (hotspotNr, hotspot) in hotSpotDict)
                        {
                            // Hotspots with an empty result list produce no record.
                            var damageResultForHotspot = hotspot.Result.FirstOrDefault();
                            if (damageResultForHotspot == null)
                            {
                                continue;
                            }

                            var fatigueDamage = damageResultForHotspot.Damage;
                            // Keeps the stored relative position distinct from earlier records
                            // with the same beam, hotspot and side.
                            relativePositionOnMotherBeam = EnsureUniqueRelativePositionOnMotherBeamAsStringForAzureTables(resultList, beamName, hotspotNr, jointName,
                                relativePositionOnMotherBeam);
                            resultList.Add(new FatDam()
                            {
                                Damages = new List<Damage> { new Damage(run, uniqueId, 0, fatigueDamage) },
                                Hotsp = hotspotNr,
                                Side = jointName,
                                RelPos = relativePositionOnMotherBeam,
                                Beam = beamName,
                                FWBeam = elementName,
                                Joint = sideDescription == "-1" ? "N/A" : sideDescription,
                                Pos = positionNr
                            });
                        }

                        positionNr++;
                    }
                }

                return resultList;
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Raises the value by 1e-7 until no earlier record with the same beam, hotspot and side
        /// prints the same at 8 decimals in invariant culture. Example: with 0.5 already present,
        /// 0.5 becomes 0.5000001 ("0.50000010"); if that is taken as well it becomes 0.5000002.
        /// Each check scans the whole list.
        /// </summary>
        private static double EnsureUniqueRelativePositionOnMotherBeamAsStringForAzureTables(IReadOnlyCollection<FatDam> resultList, string beamName, int hotspotNr,
            string side, double relativePositionOnMotherBeam)
        {
            while (resultList.Any(x => x.Beam == beamName &&
                                        (Equals(x.Hotsp, hotspotNr) &&
                                         x.Side == side &&
                                         x.RelPos.ToString("0.00000000", CultureInfo.InvariantCulture) == relativePositionOnMotherBeam.ToString("0.00000000", CultureInfo.InvariantCulture))))
            {
                relativePositionOnMotherBeam += 0.0000001;
            }

            return relativePositionOnMotherBeam;
        }

        /// <summary>
        /// Only the exact, case-sensitive "NONE" is replaced; any other value, null included, is
        /// returned unchanged.
        /// </summary>
        public static string MakeSureBeamNameIsNotNone(string beamName, string alternativeName)
        {
            if (beamName == "NONE")
            {
                beamName = alternativeName;
            }
            return beamName;
        }

        /// <summary>
        /// Returns two names from a damage position; the caller stores the first as Joint and the
        /// second as Side. On an exception the values assigned so far are kept, otherwise both stay
        /// empty strings.
        /// </summary>
        private static (string sideDescription, string jointName) ParseSideAndJointNames(KeyValuePair<int, IFatigueDamagePosition> damagePosition, double relativePositionOnMotherBeam)
        {
            string sideDescription = string.Empty;
            string jointName = string.Empty;

            try
            {
                // Iname chooses how Name is split, following the two checkpoint layouts described
                // in the caller.
                switch (damagePosition.Value.Iname)
                {
                    case <= 3:
                        {
                            // Text before the first '~' of Name, with invalid XML characters
                            // removed.
                            sideDescription = damagePosition.Value.Name.Split('~').FirstOrDefault().RemoveInvalidXmlChars();
                            jointName = GetSideFromValueScfComponentSideDefinition(damagePosition.Value.ScfComponentSideDefinition).RemoveInvalidXmlChars();
                            break;
                        }
                    case 5:
                        {
                            // Five decimals at most, trailing zeros dropped: 0.123456 gives
                            // "0.12346" and 0.5 gives "0.5".
                            sideDescription = relativePositionOnMotherBeam.ToString("0.#####", CultureInfo.InvariantCulture);
                            jointName = damagePosition.Value.Name.Split('~').FirstOrDefault().RemoveInvalidXmlChars();
                            break;
                        }
                    default:
                        {
                            sideDescription = relativePositionOnMotherBeam.ToString("0.#####", CultureInfo.InvariantCulture);
                            // Last '~' segment trimmed, e.g. "A~B~ J3 " gives "J3".
                            jointName = damagePosition.Value.Name.Split('~').Last().Trim().RemoveInvalidXmlChars();
                            break;
                        }
                }
            }
            catch (Exception)
            {

            }

            return (sideDescription, jointName);
        }
        /// <summary>
        /// Returns the text after "Component = " up to " -- ", or up to the end when there is no
        /// separator, e.g. "Component = Brace-1 -- x" gives "Brace-1". Null input, a missing marker
        /// or a failed slice returns the input unchanged.
        /// </summary>
        public static string GetSideFromValueScfComponentSideDefinition(string input)
        {

            /* examples of values after `Component = `
            *   Brace: 1 (ends with number) before SCF5
            *   Brace number: 1 (ends with one)  
            *   Horizontal <-- ?? 
            *   Chord (shared with numbers, i.e. Chord-50-51)
            *   Chord-51 <-- ??
            *   Node-151
            *   ChordEnd
            *   Chord R
            *   Chord S -- ??
            SCF5 Format valid values: Brace-# or Chord, -- NO SPACE allowed between "Brace-#" 
            */
            try
            {
                if (input != null && input.Contains("Component = "))
                {
                    var startPos = input.IndexOf("Component = ", 0, StringComparison.Ordinal) + "Component = ".Length;
                    var endPos = input.Length;
                    // The separator is searched from startPos, so a " -- " found only before the
                    // marker gives -1; Substring then throws and the catch returns the input.
                    if (input.Contains(" -- "))
                    {
                        endPos = input.IndexOf(" -- ", startPos, StringComparison.Ordinal);
                    }
                    // When the marker ends the string, startPos equals its length and the input is
                    // returned whole.
                    if (startPos >= 0 && startPos < input.Length)
                    {
                        return input.Substring(startPos, endPos - startPos);
                    }
                }
            }
            catch (Exception)
            {
            }

            return input;
        }
        /// <summary>
        /// Reads the beam renaming table from FRAMEWORK.MLG in folder; empty when the file is
        /// absent.
        /// </summary>
        private static Dictionary<string, string> BeamNameMapping(string folder)
        {
            var beamMapping = new Dictionary<string, string>();

            var mlgFilePath = FileUtils.GetValidatedPathUnderRoot(folder, MlgFileName);
            if (File.Exists(mlgFilePath))
            {
                beamMapping = Parse.GetBeamMapping(mlgFilePath);
            }

            return beamMapping;
        }

        /// <summary>
        /// Resolves a card position to side, relative position, joint name and position number from
        /// the LIS table, delegating to the 4.1-or-newer variant when the flag is set. On a miss it
        /// returns the card's side text, relative position 1 for position numbers 3 and up and 0
        /// below, joint "N/A" and number 0; e.g. a missing position 4 gives (side, 1, "N/A", 0).
        /// </summary>
        private static (string sideDescription, double relPosAlongElement, string correctJointName, int correctPositionNumber) SideDescriptionAndRelativePosition(
            int positionNumber, string sideDescription, SesamWindFatigueResults.SesamWindFatigueResults resultsWithCorrectPositions,
            IReadOnlyList<string> tdfatdamValues, IReadOnlyDictionary<string, string> beamNameMapping,bool isFromFramework41OrNewer=false)
        {
            if (isFromFramework41OrNewer)
                return SideDescriptionAndRelativePositionForFramework41OrNewer(positionNumber, sideDescription, resultsWithCorrectPositions, tdfatdamValues);
            var (sideDescription2, relPosAlongElement2, jointName2, posNr2) = GetSideDescriptionAndRelativePositionAndJointNameAndPosNumber(
                GetElementName(tdfatdamValues, beamNameMapping), positionNumber, resultsWithCorrectPositions);
            if (sideDescription2 == null)
            {
                // if the sideDescription wasn't found we won't be able to match with the read result anyway
                return (sideDescription, positionNumber >= 3 ? 1 : 0, "N/A", 0);
            }

            return (sideDescription2, relPosAlongElement2, jointName2, posNr2);
        }

        /// <summary>
        /// Same lookup and fallback, but the element name comes from TDFATDAM entries 0 and 1
        /// instead of the MLG beam mapping.
        /// </summary>
        private static (string sideDescription, double relPosAlongElement, string correctJointName, int correctPositionNumber) SideDescriptionAndRelativePositionForFramework41OrNewer(
            int positionNumber, string sideDescription, SesamWindFatigueResults.SesamWindFatigueResults resultsWithCorrectPositions,
            IReadOnlyList<string> tdfatdamValues)
        {
            var (sideDescription2, relPosAlongElement2, jointName2, posNr2) = GetSideDescriptionAndRelativePositionAndJointNameAndPosNumber(
                GetElementName(tdfatdamValues), positionNumber, resultsWithCorrectPositions);
            if (sideDescription2 == null)
            {
                // if the sideDescription wasn't found we won't be able to match with the read result anyway
                return (sideDescription, positionNumber >= 3 ? 1 : 0, "N/A", 0);
            }

            return (sideDescription2, relPosAlongElement2, jointName2, posNr2);
        }
        /// <summary>
        /// Older layouts: entry 0 is the part name. An unmapped name is returned as is; a name
        /// mapped to itself (ignoring case) is returned as mapped; otherwise "mapped(part)", e.g.
        /// P1 mapped to Leg gives "Leg(P1)".
        /// </summary>
        private static string GetElementName(IReadOnlyList<string> tdFatDamValues, IReadOnlyDictionary<string, string> beamNameMapping)
        {
            var partname = tdFatDamValues[0];
            if (!beamNameMapping.ContainsKey(partname))
            {
                return partname;
            }
            return string.Equals(partname, beamNameMapping[partname], StringComparison.InvariantCultureIgnoreCase) ? beamNameMapping[partname] : beamNameMapping[partname] + "(" + partname + ")";
        }

        /// <summary>
        /// 4.1-or-newer: entry 0 is returned when entry 1 is "NONE" in any case, entry 1 when both
        /// are equal ignoring case, otherwise "entry1(entry0)". Needs at least two entries.
        /// </summary>
        private static string GetElementName(IReadOnlyList<string> tdFatDamValues)
        {
            if (string.Equals("NONE", tdFatDamValues[1], StringComparison.InvariantCultureIgnoreCase))
            {
                return tdFatDamValues[0];
            }
            return string.Equals(tdFatDamValues[0], tdFatDamValues[1], StringComparison.InvariantCultureIgnoreCase) ? tdFatDamValues[1] : tdFatDamValues[1] + "(" + tdFatDamValues[0] + ")";
        }

        /// <summary>
        /// Returns the first position, scanning beams, joints and positions in order, whose beam
        /// name from GetBeamName equals elementName ignoring case and whose number equals
        /// positionNr. A null table, no match or an exception during the scan all give (null, -1,
        /// null, -1).
        /// </summary>
        public static (string sideDescription, double relPosAlongElement, string jointName, int posNr) GetSideDescriptionAndRelativePositionAndJointNameAndPosNumber(string elementName, int positionNr, SesamWindFatigueResults.SesamWindFatigueResults? resultsWithCorrectPositions)
            {
            try
            {
                if (resultsWithCorrectPositions?.Beam != null)
                {
                    foreach (var beam in resultsWithCorrectPositions.Beam)
                    {
                        if (string.Equals(GetBeamName(beam), elementName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var joint in beam.Joint)
                            {
                                foreach (var position in joint.Position)
                                {
                                    if (position.PositionNr == positionNr)
                                    {
                                        return (position.SideDescription, position.RelativePositionAlongElement, joint.JointName, position.PositionNr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return (null, -1, null, -1);
            }

            return (null, -1, null, -1);
        }

        /// <summary>
        /// Splits the element name at '(' with empty pieces dropped and takes the last piece, or
        /// the first piece when the last is missing or "NONE" in any case; if splitting throws, the
        /// unsplit name is kept.
        /// </summary>
        private static string GetBeamName(SesamWindFatigueResults.SesamWindFatigueResultsBeam beam)
        {
            var beamName = beam.ElementName;
            try
            {
                var mbNameAsArray = beam.ElementName.Split(new[] { '(' }, StringSplitOptions.RemoveEmptyEntries);

                beamName = mbNameAsArray.LastOrDefault();
                if (beamName == null || beamName.Equals("NONE", StringComparison.InvariantCultureIgnoreCase))
                    beamName = mbNameAsArray.FirstOrDefault();
            }
            catch (Exception)
            {

            }

            return beamName;
        }

        /// <summary>
        /// Parses one RVFATDAM card into schema position entries. The counter reads index 7 as the
        /// position count N, index 8 as the parameter-pair count P, then P (type, value) pairs,
        /// then N position blocks. Returns null for a null card, a non-positive first value, N of
        /// zero or less, or any exception.
        /// </summary>
        public static SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition[] GenerateFatigueDamageResult(double[] rvFatdamCardValue,
            double occurrenceFactor, EnvironmentData environmentData, ref bool safetyFactorIsInUse)
        {
            if (rvFatdamCardValue == null)
            {
                return null;
            }

            if (rvFatdamCardValue.Length > 0 && rvFatdamCardValue[0] <= 0)
            {
                return null;
            }

            var counter = 6;
            try
            {
                // Pre-increment, so index 7 is the first value read.
                var numberOfJointPositions = Convert.ToInt32(rvFatdamCardValue[++counter]);
                if (numberOfJointPositions <= 0)
                {
                    return null;
                }

                // read pass number of fatigue parameters and check if non-zero safety factor is in use
                counter = JumpOverParametersAndSetSafetyFactor(rvFatdamCardValue, counter, ref safetyFactorIsInUse);

                var jointResults = new List<SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition>();
                for (int j = 0; j < numberOfJointPositions; j++)
                {
                    // The blocks share the counter and must be read in card order; each call
                    // leaves it on the last value it consumed.
                    jointResults.Add(UpdateResultsForAllHotSpotsOfJoint(rvFatdamCardValue, occurrenceFactor,
                        environmentData, ref counter));
                }

                return jointResults.ToArray();
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Reads one position block after counter: position number, side code, one skipped value,
        /// hotspot count H, then H triples of hotspot number, damage and a skipped value. Example
        /// with counter at 12: 13 position, 14 side code, 15 skipped, 16 H = 1, 17 hotspot, 18
        /// damage, 19 skipped; counter ends at 19.
        /// </summary>
        public static SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition UpdateResultsForAllHotSpotsOfJoint(double[] rvfatdamCardValue,
            double occurrenceFactor,
            EnvironmentData environmentData, ref int counter)
        {
            try
            {
                var positionNumberInFatdamCard = Convert.ToInt32(rvfatdamCardValue[++counter]);
                var sideDescription = GetSideDescription(Convert.ToInt32(rvfatdamCardValue[++counter]));
                counter++;    // pos.value.BeamPosition is not currently used. Results per relative position are similar, differences are due to stiffness matrix

                // hot spots part
                var numberOfHotspots = Convert.ToInt32(rvfatdamCardValue[++counter]);
                if (numberOfHotspots <= 0)
                {
                    // The counter is already past the hotspot count, so the next block starts
                    // correctly; this entry carries no number or hotspots.
                    return new SesamWindFatigueResultsBeamJointPosition();
                }

                var listHotspots = new List<SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot>();
                for (int k = 0; k < numberOfHotspots; k++)
                {
                    var hotSpot = Convert.ToInt32(rvfatdamCardValue[++counter]);
                    // Card damage is multiplied by the occurrence factor before it is stored.
                    var damageValue = Convert.ToDouble(Convert.ToDouble(rvfatdamCardValue[++counter]) * occurrenceFactor);
                    counter++;  // pos.value.BeamPosition is not currently used. Results per relative position are similar, differences are due to stiffness matrix
                    listHotspots.Add(AddResultsToSchema.NewHotspot(hotSpot, damageValue, environmentData.WaveDirection, environmentData.WindDirection,
                        environmentData.WaveHeight, environmentData.WindSpeed, environmentData.WavePeriod, environmentData.WaveSeed, environmentData.Name, damageValue, environmentData.UniqueId)[0]);
                }

                return AddResultsToSchema.NewPosition(positionNumberInFatdamCard, sideDescription,
                    listHotspots.ToArray(), 0)[0];
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves counter over the pair count and its P pairs and returns the index of the last
        /// value consumed, setting the flag when a pair has type SafetyFactorParameterType and
        /// value 1. Example: counter 7 and P = 3 give 8 + 6 = 14 whether the flag is found at the
        /// first pair, later or not at all. With P of zero or less it returns 8. On an exception
        /// the counter reached so far is returned.
        /// </summary>
        public static int JumpOverParametersAndSetSafetyFactor(double[] rvfatdamCardValue, int counter, ref bool safetyFactorIsInUse)
        {
            try
            {
                var fatigueParameterCount = Convert.ToInt32(rvfatdamCardValue[++counter]);
                if (fatigueParameterCount <= 0)
                {
                    return counter;
                }

                // Already set: the pairs are skipped without reading them.
                if (safetyFactorIsInUse)
                {
                    return counter + fatigueParameterCount * 2;
                }

                for (int n = 0; n < fatigueParameterCount; n++)
                {
                    var fatigueParameter = Convert.ToInt32(rvfatdamCardValue[++counter]);
                    var fatigueParameterValue = Convert.ToInt32(rvfatdamCardValue[++counter]);
                    if (fatigueParameter == SafetyFactorParameterType && fatigueParameterValue == 1)
                    {
                        safetyFactorIsInUse = true;
                        // Skips the pairs not yet read: after pair n, 2(n + 1) values are consumed
                        // and 2(P − n − 1) remain, e.g. P = 3 and n = 0 give 8 + 2 + 4 = 14.
                        counter += (fatigueParameterCount - n - 1) * 2;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }

            return counter;
        }

        /// <summary>
        /// Maps the side code of a card position; codes outside 0 to 3 give an empty string.
        /// </summary>
        public static string GetSideDescription(int positionNr)
        {
            switch (positionNr)
            {
                case 0:
                    return "None";
                case 1:
                    return "CHORD-SIDE";
                case 2:
                    return "BRACE-SIDE";
                case 3:
                    return "BOTH-SIDES";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Tries an exclusive read open; any failure, including a missing file or a bad path,
        /// counts as locked, so true does not mean the file exists. A stream that opened is closed
        /// at once in finally.
        /// </summary>
        public static bool IsFileLocked(string fileName)
        {
            FileStream stream = null;

            try
            {
                stream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (Exception)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist(has already been processed)
                return true;
            }
            finally
            {
                stream?.Close();
            }

            return false;
        }

        /// <summary>
        /// Builds a placeholder results table from FatigueCheckPositions.LIS: one beam per group of
        /// lines, one joint entry per line numbered 1, 2, ..., each with a single zero-damage
        /// hotspot. The lookups in this class read side descriptions, relative positions and joint
        /// names from it. A missing file gives an empty table, and any exception returns the table
        /// built so far.
        /// </summary>
        internal static SesamWindFatigueResults.SesamWindFatigueResults? GetBeamsWithCorrectPositions(string lisFile, Dictionary<string, string> beamMapping,
            Dictionary<string, (string beamName, List<string> joints)>? beamNameMapping41 = null)
        {
            var resultsWithCorrectPositions = new SesamWindFatigueResults.SesamWindFatigueResults();
            try
            {
                if (!File.Exists(lisFile))
                {
                    return resultsWithCorrectPositions;
                }

                // The joint mapping comes from the MLG file next to the LIS file.
                var mlgFilePath = FileUtils.GetValidatedPathUnderRoot(Path.GetDirectoryName(lisFile), MlgFileName);
                var jointMapping = new Dictionary<string, string>();
                if (File.Exists(mlgFilePath))
                {
                    jointMapping = Parse.GetJointMapping(mlgFilePath);
                }

                using (StreamReader sr = new StreamReader(lisFile))
                {
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        // Skips everything up to the column header line.
                        if (string.IsNullOrEmpty(line) || !line.Contains(" Member   Joint/Po SecTy PositionName"))
                        {
                            continue;
                        }

                        // The line after the header is consumed without checking it.
                        var blankLine = sr.ReadLine();
                        break;
                    }

                    // Each pass reads one group of data lines and adds it as one beam.
                    while (!sr.EndOfStream)
                    {
                        var beamsAndPositions = new List<Tuple<string, string, string, string, double>>();
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            // A line without '-' closes the group and is itself discarded.
                            if (!line.Contains('-'))
                            {
                                break;
                            }

                            var beamAndPosition = GetBeamDataFromLine(line);
                            beamsAndPositions.Add(beamAndPosition);
                        }

                        // First() throws when a group is empty, e.g. two lines without '-' in a
                        // row; the catch then returns what was built so far.
                        var firstPos = beamsAndPositions.First();
                        var mbName = firstPos.Item1;
                        var beamName = mbName;
                        // A beam found in the mapping becomes "mapped(original)", e.g. P1 mapped
                        // to Leg gives "Leg(P1)"; unmapped names stay as read.
                        if (beamNameMapping41 == null)
                        {
                            if (beamMapping.TryGetValue(beamName, out var newBeamName))
                            {
                                beamName = newBeamName + "(" + mbName + ")";
                            }
                        }
                        else
                        {
                            if (beamNameMapping41.TryGetValue(beamName, out var beamNameInf))
                            {
                                beamName = beamNameInf.beamName + "(" + mbName + ")";
                            }
                        }

                        // One-based position number, also used as i − 1 to index the joint list of
                        // the 4.1-or-newer mapping.
                        int i = 1;
                        foreach (var (_, beamName2, sectionName, posName, relPosAlongElement) in beamsAndPositions)
                        {
                            var hotspots = new SesamWindFatigueResultsBeamJointPositionHotspotDamageData[]
                            {
                            new SesamWindFatigueResultsBeamJointPositionHotspotDamageData()
                            {
                                Damage = 0,
                                UniqueID = string.Empty,
                                Name = string.Empty,
                                WaveDirection = 0,
                                WaveHeight = "0",
                                WavePeriod = "0",
                                WindDirection = 0,
                                WindSpeed = 0
                            }
                            };

                            // The second item of the parsed line is the starting joint name.
                            var syntheticPositionNr = beamName2;
                            if (beamNameMapping41 == null)
                            {
                                if (jointMapping.TryGetValue(syntheticPositionNr, out var synthPosNr))
                                {
                                    syntheticPositionNr = synthPosNr;
                                }
                            }
                            else
                            {
                                if (beamNameMapping41.TryGetValue(mbName, out var beamNameInf))
                                {
                                    // A beam with fewer listed joints than LIS lines throws here
                                    // and ends parsing through the catch.
                                    syntheticPositionNr = beamNameInf.joints[i - 1]; // joints are not sorted as you maybe will presume it just re-using the idea of FatigueCheckPositions.LIS
                                }
                            }

                            // When the name equals the line's fourth item, the relative position
                            // printed in invariant culture with trailing zeros trimmed replaces
                            // it, e.g. 0.25 gives "0.25"; 0 prints as "0" and trims to an empty
                            // string.
                            if (posName == syntheticPositionNr)
                            {
                                syntheticPositionNr = relPosAlongElement
                                    .ToString(CultureInfo.InvariantCulture).TrimEnd('0');
                            }

                            // Each entry gets key 0, position number i and the fourth item as side
                            // description.
                            AddResultsToSchema.AddJoint(resultsWithCorrectPositions, beamName, 0, syntheticPositionNr,
                                i++, posName, new SesamWindFatigueResultsBeamJointPositionHotspot()
                                {
                                    HotSpot = 0,
                                    DamageData = hotspots,
                                    DamageSum = 0
                                }, relPosAlongElement);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return resultsWithCorrectPositions;
        }

        /// <summary>
        /// Cuts a line, padded or truncated to 51 characters, into five fields; the fourth runs
        /// from column 25 up to the last '-', and the text after that '-' is parsed as the relative
        /// position. Example: with the last '-' at column 40, field four is columns 25–39 and the
        /// number comes from columns 41–50. A last '-' before column 25, or none in the first 51
        /// characters, or a non-numeric tail throws.
        /// </summary>
        internal static Tuple<string, string, string, string, double> GetBeamDataFromLine(string line)
        {
            try
            {
                // beamName = 10, sectionName = 9, positionName = 6, PositionPosition=25-49, Relativename = 50
                line = line.PadRight(51);
                line = line.Substring(0, 51);

                var beamName = line.Substring(0, 10).Trim();
                var sectionName = line.Substring(10, 9).Trim();
                var positionName = line.Substring(19, 6).Trim();
                var posStart = line.LastIndexOf('-');
                var positionPosition = line.Substring(25, posStart - 25).Trim();
                var relativePosition = Convert.ToDouble(line.Substring(posStart + 1).Trim(), CultureInfo.InvariantCulture);
                return new Tuple<string, string, string, string, double>(beamName, sectionName, positionName, positionPosition, relativePosition);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region local

        /// <summary>
        /// Same card layout and null rules as GenerateFatigueDamageResult, but each hotspot becomes
        /// a FatDam record and damage is stored without the occurrence factor. Any exception
        /// returns null, discarding records built from earlier positions of this card.
        /// </summary>
        private static IEnumerable<FatDam> GetResultsForAllJointsAndHotSpotsInFatDamFormat(double[] rvfatdamCardValue,
            IReadOnlyList<string> tdFatdamValues, string uniqueId, int run, SesamWindFatigueResults.SesamWindFatigueResults resultsWithCorrectPositions, IReadOnlyDictionary<string, string> beamNameMapping,bool isFromFramework41OrNewer,
            ref bool safetyFactorIsInUse)
        {
            var fatigueDamageList = new List<FatDam>();
            if (rvfatdamCardValue == null)
            {
                return null;
            }

            if (rvfatdamCardValue.Length > 0 && rvfatdamCardValue[0] <= 0)
            {
                return null;
            }

            var counter = 6;
            try
            {
                var numberOfJointPositions = Convert.ToInt32(rvfatdamCardValue[++counter]);
                if (numberOfJointPositions <= 0)
                {
                    return null;
                }

                counter = JumpOverParametersAndSetSafetyFactor(rvfatdamCardValue, counter, ref safetyFactorIsInUse);

                for (int j = 0; j < numberOfJointPositions; j++)
                {
                    fatigueDamageList.AddRange(GetResultsOfAllHotSpotsOfJointInFatDamFormat(rvfatdamCardValue, tdFatdamValues, uniqueId, run, resultsWithCorrectPositions, beamNameMapping,isFromFramework41OrNewer, ref counter));
                }

                return fatigueDamageList;
            }
            catch (Exception)
            {

            }

            return null;
        }

        private static List<FatDam> GetResultsOfAllHotSpotsOfJointInFatDamFormat(IReadOnlyList<double> rvfatdamCardValue,
            IReadOnlyList<string> tdFatdamValues, string uniqueId, int run, SesamWindFatigueResults.SesamWindFatigueResults resultsWithCorrectPositions, IReadOnlyDictionary<string, string> beamNameMapping, bool isFromFramework41OrNewer,
            ref int counter)
        {
            try
            {
                var positionNumberInFatdamCard = Convert.ToInt32(rvfatdamCardValue[++counter]);
                var sideDescriptionFromResult = GetSideDescription(Convert.ToInt32(rvfatdamCardValue[++counter]));

                // find jointName
                var (sideDescription, relPosAlongElement, jointName, posNr) = SideDescriptionAndRelativePosition(
                    positionNumberInFatdamCard, sideDescriptionFromResult, resultsWithCorrectPositions, tdFatdamValues, beamNameMapping,isFromFramework41OrNewer);
                counter++;    // pos.value.BeamPosition is not currently used. Results per relative position are similar, differences are due to stiffness matrix

                // hot spots part
                var numberOfHotspots = Convert.ToInt32(rvfatdamCardValue[++counter]);
                if (numberOfHotspots <= 0)
                {
                    return new List<FatDam>();
                }

                var fatigueDamageDatas = new List<FatDam>();
                for (int k = 0; k < numberOfHotspots; k++)
                {
                    var hotSpot = Convert.ToInt32(rvfatdamCardValue[++counter]);
                    // Stored as read, with no occurrence factor.
                    var damageValue = Convert.ToDouble(rvfatdamCardValue[++counter]);
                    counter++;  // pos.value.BeamPosition is not currently used. Results per relative position are similar, differences are due to stiffness matrix

                    fatigueDamageDatas.Add(new FatDam()
                    {
                        Damages = new List<Damage>{new Damage
                        {
                            Run = run, LoadCase = uniqueId,
                            Scaled = 0,
                            PerSec = damageValue
                        }},
                        Hotsp = hotSpot,
                        Side = sideDescription.RemoveInvalidXmlChars(),
                        RelPos = relPosAlongElement,
                        Beam = (isFromFramework41OrNewer?GetElementNameAndFwElementName(tdFatdamValues).elementName:GetBeamName(tdFatdamValues, beamNameMapping, false)).RemoveInvalidXmlChars(),
                        FWBeam = GetElementNameAndFwElementName(tdFatdamValues).fwElementName.RemoveInvalidXmlChars(),
                        Joint = jointName.RemoveInvalidXmlChars(),
                        Pos = posNr
                    });
                }

                return fatigueDamageDatas;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts from "NONE" so that with the flag false, as it is called here, the result is the
        /// mapped element name of entry 0; with the flag true the 4.1-or-newer name is used unless
        /// it is exactly "NONE".
        /// </summary>
        private static string GetBeamName(IReadOnlyList<string> tdFatdamValues, IReadOnlyDictionary<string, string> beamNameMapping,bool isFromFramework41OrNewer)
        {
            var beamName = "NONE";
            if(isFromFramework41OrNewer)
                beamName=GetElementName(tdFatdamValues);
            beamName = MakeSureBeamNameIsNotNone(beamName, GetElementName(tdFatdamValues, beamNameMapping));
            return beamName.RemoveInvalidXmlChars();
        }

        /// <summary>
        /// Keys each TDFATDAM card by its trimmed entry 0 and stores entry 1 with the joint names
        /// from entries containing '~'. Two cards with the same entry 0 make Add throw, and a card
        /// with fewer than two entries throws on indexing; a null dictionary throws in foreach.
        /// </summary>
        private static Dictionary<string, (string beamName, List<string> joints)> BeamNameMapping(Dictionary<int, List<string>> tdfatdamCards)
        {
            var beamNameMapping = new Dictionary<string, (string beamName, List<string> joints)>();
            foreach (var tdfatdamCard in tdfatdamCards)
            {
                var elements = tdfatdamCard.Value.Select(x => x.Trim()).ToList();
                beamNameMapping.Add(elements[0], (elements[1], GetListOfJoints(elements)));
            }

            return beamNameMapping;
        }

        /// <summary>
        /// Keeps, in order, the part before the first '~' of each entry containing one, e.g.
        /// "J1~S~3" gives "J1"; empty pieces are dropped, so "~J2" gives "J2". Entries without '~'
        /// are skipped.
        /// </summary>
        private static List<string> GetListOfJoints(IEnumerable<string> tdfatdamElements)
        {
            var joints = new List<string>();
            foreach (var tdfatdamElement in tdfatdamElements)
            {
                if (tdfatdamElement.Contains('~'))
                {
                    joints.Add(tdfatdamElement.Split(new[] { "~" }, StringSplitOptions.RemoveEmptyEntries)
                        .FirstOrDefault());
                }
            }

            return joints;
        }

        /// <summary>
        /// Entry 1 is the element name unless it is exactly "NONE" (case-sensitive, unlike
        /// GetElementName), then entry 0; entry 0 is always returned as the framework element name.
        /// </summary>
        private static (string elementName, string fwElementName) GetElementNameAndFwElementName(IReadOnlyList<string> tdFatDamValues)
        {
            return (MakeSureBeamNameIsNotNone(tdFatDamValues[1],tdFatDamValues[0]),tdFatDamValues[0]);
        }
        #endregion local

    }
}
