/*
 * Turns numeric parameter codes from fatigue damage records into readable text lines, and
 * classifies SIF data type names and table type codes for indexing. The text helpers each switch
 * on one or two integer codes, prefix their output with padding from GetBlanks, and append an
 * unknown-value marker instead of throwing when a code is not recognised. The name-based helpers
 * upper-case the name and pad it on the right before comparing it with the class's NAME constants,
 * so the letter case of the name does not matter. The index helpers read reference numbers from a
 * card's numeric data at fixed positions, and MinusDataTypeDefinition builds short header arrays
 * for a fixed group of result types. None of the methods here writes shared state, so they can be
 * called in any order, and GetInfoAboutIndexInfo throws on an unlisted name instead of returning a
 * default value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using static System.Convert;

namespace MELVENIX.Sesam.SifApi.Core {

    /// <summary>
    /// Core definitions and helper functions for the SIF data types
    /// </summary>
    public partial class CoreDefinitions {

        /// <summary>
        /// Help function to get the identifiers right for the RDFATDMG records, att the positions
        /// </summary>
        public static string GetRdfatdmgPositionFatigueProperties(int iparam, int param) {

            // Get the identifiers right
            string identifier = string.Empty;

            // Do the switch for Iparam - which is the value on the first parameter line
            switch (iparam) {

                // Every branch, the default included, starts with three blanks so the lines indent
                // alike in the display. The second argument is read only when iparam is 8, so (4,
                // 99) still yields the X co-ordinate text.
                case 1:
                    identifier += CoreDefinitions.GetBlanks(3) + "Member Position - Relative Distance from joint/node 1 for member.";
                    break;
                case 2:
                    identifier += CoreDefinitions.GetBlanks(3) + "Mother Beam Id - (GeniE) Beam Id from which Member is created.";
                    break;
                case 3:
                    identifier += CoreDefinitions.GetBlanks(3) + "Beam Position - Relative Distance projected to mother beam.";
                    break;
                case 4:
                    identifier += CoreDefinitions.GetBlanks(3) + "Member Pos X - X co-ordinate of actual position.";
                    break;
                case 5:
                    identifier += CoreDefinitions.GetBlanks(3) + "Member Pos Y - Y co-ordinate of actual position.";
                    break;
                case 6:
                    identifier += CoreDefinitions.GetBlanks(3) + "Member Pos Z - Z co-ordinate of actual position.";
                    break;
                case 7:
                    identifier += CoreDefinitions.GetBlanks(3) + "Fatigue Safety Factor.";
                    break;
                case 8:

                    // Only this case reads param: the rule name is appended after the fixed
                    // prefix, so (8, 0) gives three blanks, the prefix and then "Manual.". Any
                    // param outside 0 to 11, including negatives, appends the unknown-rule marker
                    // instead.
                    identifier += CoreDefinitions.GetBlanks(3) + "SCFRule no - Rule for SCF Calculation - Rule: ";
                    switch (param) {

                        case 0:
                            identifier += "Manual.";
                            break;
                        case 1:
                            identifier += "Efthymiou.";
                            break;
                        case 2:
                            identifier += "Lloyds.";
                            break;
                        case 3:
                            identifier += "Kuang.";
                            break;
                        case 4:
                            identifier += "Wordsworth.";
                            break;
                        case 5:
                            identifier += "Marshall.";
                            break;
                        case 6:
                            identifier += "BUTT-OBBEBEX2014.";
                            break;
                        case 7:
                            identifier += "BUTT-NORSOK1998.";
                            break;
                        case 8:
                            identifier += "CONE-OBBEBEX2014.";
                            break;
                        case 9:
                            identifier += "CONE-NORSOK1998.";
                            break;
                        case 10:
                            identifier += "Global.";
                            break;
                        case 11:
                            identifier += "Lotsberg.";
                            break;
                        default:
                            identifier += "*** Unknown Rule for SCF calculataion ***.";
                            break;
                    }
                    break;
                case 9:
                    identifier += CoreDefinitions.GetBlanks(3) + "Thickness - Thickness at position (relevant for SN Curve thickness correction).";
                    break;
                case 10:
                    identifier += CoreDefinitions.GetBlanks(3) + "SCF Axial - Uniform (Applies for all hotspots).";
                    break;
                case 11:
                    identifier += CoreDefinitions.GetBlanks(3) + "SCF In-plane - Uniform (Applies for all hotspots).";
                    break;
                case 12:
                    identifier += CoreDefinitions.GetBlanks(3) + "SCF Out-of-plane - Uniform (Applies for all hotspots).";
                    break;
                // Any iparam outside 1 to 12, including zero and negatives, lands here and param
                // is ignored. Unlike the known cases, this text ends in a trailing space.
                default:
                    identifier += CoreDefinitions.GetBlanks(3) + "*** Unknown property *** ";
                    break;
            }

            // Return the output identifier to display within the Display Text Window
            return identifier;
        }


        /// <summary>
        /// Help function to get the identifiers right for the RDFATDMG records, att the hotspots
        /// </summary>
        public static string GetRdfatdmgHotSpotFatigueProperties(int iparam) {

            // Initialize to blanck
            string identifier = string.Empty;

            // Do the switch for Iparam - which is the value on the first parameter line
            switch (iparam) {

                // Takes a single code, so hotspot lines carry no rule sub-text. Codes 1 to 3 are
                // the per-hotspot forms of the uniform SCF codes 10 to 12 in
                // GetRdfatdmgPositionFatigueProperties, and anything outside 1 to 4 gets the
                // unknown marker.
                case 1:
                    identifier += CoreDefinitions.GetBlanks(3) + "SCF Axial - Unique for the given hotspot.";
                    break;
                case 2:
                    identifier += CoreDefinitions.GetBlanks(3) + "SCF In-plane - Unique for the given hotspot.";
                    break;
                case 3:
                    identifier += CoreDefinitions.GetBlanks(3) + "SCF Out-of-plane - Unique for the given hotspot.";
                    break;
                case 4:
                    identifier += CoreDefinitions.GetBlanks(3) + "Fatigue part damage - (Aggregated from previous fatigue analyses).";
                    break;
                default:
                    identifier += CoreDefinitions.GetBlanks(3) + "*** Unknown property *** ";
                    break;
            }

            // Return the output identifier to display within the Display Text Window
            return identifier;
        }


        /// <summary>
        /// Helpfunction to get the interpretation of ifatyp and ires
        /// </summary>
        public static string GetRvfatdamIfatypAndIresData(int ifatyp, int ires) {

            // Initialise
            string identifier = string.Empty;

            // Depending on what the identifier hold within - do the switch - to display options
            switch (ifatyp) {

                // ifatyp picks the wording for both numbers, so ires is only echoed, with a label
                // that depends on the fatigue type, and is never range-checked. For example, (3,
                // 12) gives "   Ifatyp = 3   Time history fatigue   Ires = 12   Time series
                // number". Both numbers use the invariant culture, so the text does not change
                // with the machine's regional settings.
                case 1:
                    identifier += CoreDefinitions.GetBlanks(3) + "Ifatyp = " + ifatyp.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "Stochastic fatigue";
                    identifier += CoreDefinitions.GetBlanks(3) + "Ires = " + ires.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "Sea state number";
                    break;
                case 2:
                    identifier += CoreDefinitions.GetBlanks(3) + "Ifatyp = " + ifatyp.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "Deterministic fatigue";
                    identifier += CoreDefinitions.GetBlanks(3) + "Ires = " + ires.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "Wave high number";
                    break;
                case 3:
                    identifier += CoreDefinitions.GetBlanks(3) + "Ifatyp = " + ifatyp.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "Time history fatigue";
                    identifier += CoreDefinitions.GetBlanks(3) + "Ires = " + ires.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "Time series number";
                    break;
                // For an unknown fatigue type the Ires part is left out altogether, so ires has no
                // effect on the returned text.
                default:
                    identifier += CoreDefinitions.GetBlanks(3) + "Ifatyp = " + ifatyp.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.GetBlanks(3) + "*** Unknown fatigue type ***";
                    break;
            }

            // Return
            return identifier;
        }



        /// <summary>
        /// Helpfunction to get the interpretation of ifactyp, itime, time and dt
        /// </summary>
        public static string GetRvfatdamProperties(int iparam, double param) {

            // Initialise
            string identifier = string.Empty;

            // Depending on what the identifier hold within - do the switch - to display options
            switch (iparam) {

                // Here the texts start with a single space instead of GetBlanks(3). param is read
                // only for codes 5 and 6, where it selects an option text; for the other codes the
                // value itself is never put into the text.
                case 1:
                    identifier += " STEPS -- Number of time steps of the time series.";
                    break;
                case 2:
                    identifier += " DT -- Time increment of the time series.";
                    break;
                case 3:
                    identifier += " TTOT -- Total duration of the time series.";
                    break;
                case 4:
                    identifier += " DIR -- Wave direction/Direction of the time series load.";
                    break;
                case 5:

                    identifier += " IFACT -- Option for use of probability factors in damage calculation: ";
                    // Convert.ToInt32 rounds the double to the nearest integer, with ties going to
                    // the even number. So 0.4 and 0.5 both select case 0, and 1.5 becomes 2, which
                    // is unknown here. NaN, or a value beyond the int range, throws
                    // OverflowException instead of reaching the default.
                    switch (System.Convert.ToInt32(param)) {

                        case 0:
                            identifier += "Appropriate factors applied to the damage.";
                            break;
                        case 1:
                            identifier += "Factors not applied (non-scaled damage).";
                            break;
                        default:
                            identifier += " *** Unknown ***.";
                            break;
                    }
                    break;
                case 6:

                    identifier += " ITIME -- Fatigue exposure time option: ";
                    switch (System.Convert.ToInt32(param)) {

                        case 0:
                            // The factor 3.1536E+7 is 365 days times 86400 seconds, the number of
                            // seconds in one year. The same rounding of param applies to this
                            // switch as to the IFACT switch above.
                            identifier += "Design fatigue life. TIME = Fatlife (years) * year (s) = Fatlife *3.1536E+7 (s).";
                            break;
                        case 1:
                            identifier += "Unit time. TIME = 1 (s).";
                            break;
                        case 2:
                            identifier += "Time series duration. TIME = Duration of the time series in seconds (s).";
                            break;
                        case 3:
                            identifier += "User defined exposure time. TIME = User time in seconds (s). Then damage per unit time = DAMAGE / TIME.";
                            break;

                        default:
                            identifier += " *** Unknown ***.";
                            break;
                    }
                    break;
                case 7:
                    identifier += " TIME -- Fatigue exposure time.";
                    break;
                // Codes outside 1 to 7 get only the marker, with no label naming the parameter.
                default:
                    identifier += " *** Unknown ***.";
                    break;
            }

            // Return
            return identifier;
        }




        /// <summary>
        /// Helpfunction to get the interpretation of iNAME for RVFATDAM
        /// </summary>
        public static string GetRvfatdamOrRvfatdmgInameProperty(int Iname, bool wantLongString = true) {

            // Initialise
            string identifier = string.Empty;

            // The long form first echoes the raw code, so Iname 3 starts with "Iname = 3, ", and
            // an unknown value is still shown. The short form starts empty.
            if (wantLongString == true) {
                identifier += "Iname = " + Iname.ToString(CultureInfo.InvariantCulture);
                identifier += ",";
                identifier += GetBlanks(1);
            }

            // Set default to true
            bool foundProperInameInformation = true;

            // This range check matches exactly the cases handled by GetInameInterPretation and
            // GetInameInterPretationShort. Those have no default branch, so this check keeps them
            // from being asked for a code they would answer with an empty string. An out-of-range
            // long request gives "Iname = 7,  *** Unknown ***." with two blanks, because the
            // marker carries its own leading space.
            if (Iname < 0 || Iname > 5) {
                identifier += " *** Unknown ***.";
                foundProperInameInformation = false;
            }

            // The flag keeps the unknown marker and the interpretation from both appearing.
            // wantLongString then selects between the explanatory sentence and the bare component
            // keyword.
            if (foundProperInameInformation == true) {
                if (wantLongString == true) {
                    identifier += GetInameInterPretation(Iname);
                }
                else {
                    identifier += GetInameInterPretationShort(Iname);
                }
            }
            // Return
            return identifier;
        }

        /// <summary>
        /// Gives the long wording for codes 0 to 5. Codes 1 to 3 describe joint-side components and
        /// all say that POSNAM in TDFATDAM holds a joint name, while 4 and 5 point to a section
        /// name and a position name. A code outside 0 to 5 returns an empty string, which the
        /// public caller avoids by checking the range first.
        /// </summary>
        private static string GetInameInterPretation(int Iname) {

            // Initialise
            string identifier = string.Empty;

            switch (Iname) {

                case 0:
                    identifier += "Component = None";
                    break;
                case 1:
                    identifier += "Component = CHORD-SIDE -- Chord side of section at position";
                    identifier += ", and the corresponding POSNAM at TDFATDAM is a joint name.";
                    break;
                case 2:
                    identifier += "Component = BRACE-SIDE -- Brace side of section at position";
                    identifier += ", and the corresponding POSNAM at TDFATDAM is a joint name.";
                    break;
                case 3:
                    identifier += "Component = BOTH-SIDES -- Both sides of section at position";
                    identifier += ", and the corresponding POSNAM at TDFATDAM is a joint name.";
                    break;
                case 4:
                    identifier += "Component = SECTION -- Section transition position";
                    identifier += ", and the corresponding POSNAM at TDFATDAM is a section name.";
                    break;
                case 5:
                    identifier += "Component = ASSIGNED -- Framework member assigned position name";
                    identifier += ", and the corresponding POSNAM at TDFATDAM is a position name.";
                    break;
            }

            // Return
            return identifier;
        }



        /// <summary>
        /// Gives the short keyword form of the same six codes and is used when wantLongString is
        /// false. It also returns an empty string for codes outside 0 to 5.
        /// </summary>
        private static string GetInameInterPretationShort(int Iname) {

            // Initialise
            string identifier = string.Empty;

            switch (Iname) {

                case 0:
                    identifier += "None";
                    break;
                case 1:
                    identifier += "CHORD-SIDE";
                    break;
                case 2:
                    identifier += "BRACE-SIDE";
                    break;
                case 3:
                    identifier += "BOTH-SIDES";
                    break;
                case 4:
                    identifier += "SECTION";
                    break;
                case 5:
                    identifier += "ASSIGNED";
                    break;
            }

            // Return
            return identifier;
        }


        /// <summary>
        /// Helpfunction to get the interpretation of ijoint for RVFATDAM
        /// </summary>
        public static string GetRvfatdamIjointProperty(int Ijoint) {

            // Initialize
            string identifier = GetBlanks(6) + "Ijoint = " + Ijoint.ToString(CultureInfo.InvariantCulture);
            // The text is built from six blanks, the raw value, a comma and one blank, before the
            // meaning is appended.
            identifier += ",";
            identifier += GetBlanks(1);
            // Zero means there is no joint or node at the position, a positive value is taken as
            // its identifier, and negatives are unknown. The unknown branch adds another six
            // blanks, so Ijoint -1 gives six blanks, "Ijoint = -1,", seven blanks and then the
            // marker.
            if (Ijoint >= 0) {
                if (Ijoint > 0) {
                    identifier += "Joint/node identifier for joint/node at element position.";
                }
                else {
                    identifier += "No joint/node at element position.";
                }
            }
            else {
                identifier += GetBlanks(6) + "*** Unknown Joint option ***.";
            }

            // Return
            return identifier;
        }


        /// <summary>
        /// GetBlanks
        /// </summary>
        public static string GetBlanks(int numberOfBlanks) {
            // Padding an empty string yields exactly numberOfBlanks spaces, so 3 gives "   " and
            // zero gives an empty string. A negative count makes PadRight throw
            // ArgumentOutOfRangeException.
            return string.Empty.PadRight(numberOfBlanks);
        }


        /// <summary>
        /// Byte value for start SIU-file
        /// </summary>
        public static byte GetFirstByteAtSiuFile() {
            // ToByte is Convert.ToByte, reached through the static using directive. The value
            // comes from the class constant n75, and GetLastByteAtSiuFile supplies the matching
            // end marker in the same way.
            return ToByte(n75);
        }


        /// <summary>
        /// Byte value for end SIU-file
        /// </summary>
        public static byte GetLastByteAtSiuFile() {
            // Uses the same conversion as GetFirstByteAtSiuFile, here on the class constant n130.
            // Convert.ToByte throws OverflowException for a value outside 0 to 255.
            return ToByte(n130);
        }


        /// <summary>
        /// Check which special data types that are updated in the index area
        /// </summary>
        public static bool IsDataTypeRepeatedOnIndex(long dataGroupTableTypeDefinitionCode) {

            // Only codes 51 and 52 count as repeated. These are the codes that GetSinDataIndexType
            // maps to the two index kinds where many entries share the same reference; every other
            // code, including negatives, returns false.
            switch (dataGroupTableTypeDefinitionCode) {

                case 51L:
                    return true;

                case 52L:
                    return true;

                default:
                    return false;
            }
        }



        /// <summary>
        /// Check GetSinDataIndexType for input
        /// </summary>
        public static SinDataIndexType GetSinDataIndexType(long dataGroupTableTypeDefinitionCode) {
            // Maps a numeric table type code to its index layout. The codes are sparse, so
            // unlisted values such as 4, 23 or 50 fall to NoIndexTypeDefined instead of throwing.
            switch (dataGroupTableTypeDefinitionCode) {
                case 0L:
                    return SinDataIndexType.NoReference;


                case 1L:
                    return SinDataIndexType.OneDimensional;

                case 2L:
                    return SinDataIndexType.TwoDimensional;

                case 3L:
                    return SinDataIndexType.ThreeDimensional;

                case 20L:
                    return SinDataIndexType.IIFNoReference;

                case 21L:
                    return SinDataIndexType.IIFOneReference1DataField;

                case 22L:
                    return SinDataIndexType.IIFTwoReference12DataField;

                case 31L:
                    return SinDataIndexType.IIFOneReference2DataField;

                case 40L:
                    return SinDataIndexType.IIFNoReferenceDateText;

                case 41L:
                    return SinDataIndexType.RIFOneReference;

                case 42L:
                    return SinDataIndexType.RIFTwoReference;

                case 51L:
                    return SinDataIndexType.IIFOneReference1ManyWithTheSameReference;

                case 52L:
                    return SinDataIndexType.IIFTwoReference15ManyWithTheSameReference;

                default:
                    return SinDataIndexType.NoIndexTypeDefined;
            }
        }

        /// <summary>
        /// Get the card type
        /// </summary>
        public static CardType GetCardType(string name) {
            // The checks run in order, so a name that IsSifBasicTextDataType accepts is reported
            // as a basic text card even if the TD text check would also accept it. A name matching
            // neither check is a plain card.
            if (IsSifBasicTextDataType(name)) {
                return CardType.BASICTEXTCARD;
            }
            else if (IsSifTdTextDataType(name)) {
                return CardType.TDTEXTCARD;
            }
            else {
                return CardType.CARD;
            }
        }


        /// <summary>
        /// Get the numbers of index in, and fill 
        /// </summary>
        public static int GetSifDataPairsIndexInfo(bool isSifDataType, string name, double[] data, out ComparableTriplet<int> indexInfo, bool pushIndices = false, bool switchIndices = false) {

            // To store the index pairs
            int indexPairs = 0;

            // Initialise the variables
            int indexInfo0 = -1;
            int indexInfo1 = -1;
            int indexInfo2 = -1;

            // Check first data[0] which is TWOnn (nn) number of indices
            if (data[0] < 0) {
                // A negative first value, such as the -4 that MinusDataTypeDefinition places
                // first, stops the method before any lookup. It then returns -1 with an all -1
                // triplet, which differs from the 0 returned when no index is found. data needs at
                // least one element, because data[0] is read before anything else.
                indexInfo = new ComparableTriplet<int>(-1, -1, -1);
                return -1;
            }

            // Get the index from the SIF-file
            if (isSifDataType && GetIndexInfo(name, data, out int[] indexInfoArray)) {
                if (indexInfoArray[0] != -1) {
                    indexPairs++;
                    indexInfo0 = indexInfoArray[0];
                }

                if (indexInfoArray[1] != -1) {
                    indexPairs++;
                    indexInfo1 = indexInfoArray[1];
                }

                if (indexInfoArray[2] != -1) {
                    indexPairs++;
                    indexInfo2 = indexInfoArray[2];
                }
            }

            // Return the indexInfo
            indexInfo = switchIndices ? new ComparableTriplet<int>(indexInfo1, indexInfo0, indexInfo2) : new ComparableTriplet<int>(indexInfo0, indexInfo1, indexInfo2);
            // Filled slots are counted without regard to their position, so a missing middle index
            // still gives 2. switchIndices swaps only the first two slots, turning (5, -1, 7) into
            // (-1, 5, 7), and the count stays the same.
            return indexPairs;
        }

        /// <summary>
        /// Check which data types that are updated in the index area
        /// remember that this has to be updated according to new dataTypes
        /// </summary>
        public static bool IsTableDataIndexPair(string name) {

            // Initialise
            bool isTableDataIndexPair = false;

            // Do the switch
            switch (name.ToUpperInvariant().PadRight(8)) {
                // The name is upper-cased and right-padded to eight characters before comparison,
                // so letter case does not matter. A null name throws NullReferenceException, and a
                // name longer than eight characters is not cut down. Being listed here does not
                // guarantee an index from GetSingleIndexInfo or GetPairsIndexInfo, which each
                // handle narrower sets; NAMERSUMMASS, for example, appears in neither.
                case (NAMERDFORCES):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDIELCOR):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVFORCES):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDMLFACT):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDSTRAIN):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVNODACC):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVSTRAIN):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERSUMMASS):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDNODRES):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVNODREA):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDNODREA):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDPOINTS):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDSTRESS):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVSTRESS):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERSUMREAC):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVNODDIS):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERVNODVEL):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERDNODBOC):
                    isTableDataIndexPair = true;
                    break;
                case (NAMERSUMLOAD):
                    isTableDataIndexPair = true;
                    break;
            }
            // Return
            return isTableDataIndexPair;
        }


        /// <summary>
        /// Get one index from the file
        /// </summary>
        public static bool GetSingleIndexInfo(string name, List<float> data, out int indexInfo) {

            // Initialise
            bool found = false;
            // A not-found result still sets indexInfo, to 0, so callers must test the returned
            // flag instead of the index value.
            int indexInfo0 = 0;

            // Do the switch
            switch (name.ToUpperInvariant().PadRight(8)) {
                // Each listed type keeps its single index in data[1]. The int cast truncates the
                // float toward zero, so 12.9 becomes 12. A list with fewer than two elements
                // throws ArgumentOutOfRangeException.
                case (NAMERDFORCES):
                    indexInfo0 = (int)data[1];
                    found = true;
                    break;
                case (NAMERDIELCOR):
                    indexInfo0 = (int)data[1];
                    found = true;
                    break;
                case (NAMERDNODRES):
                    indexInfo0 = (int)data[1];
                    found = true;
                    break;
                case (NAMERDSTRAIN):
                    indexInfo0 = (int)data[1];
                    found = true;
                    break;
                case (NAMERDSTRESS):
                    indexInfo0 = (int)data[1];
                    found = true;
                    break;
            }

            // Return
            indexInfo = indexInfo0;
            return found;
        }



        /// <summary>
        /// Get double indices from the file
        /// </summary>
        public static bool GetPairsIndexInfo(string name, List<float> data, out ComparablePair<int> indexInfo, bool switchIndices = false) {

            // Initialise
            bool found = false;
            // Both indices default to 0, so an unlisted name yields false and the pair (0, 0),
            // whatever switchIndices is.
            int indexInfo0 = 0;
            int indexInfo1 = 0;

            // Do the switch
            switch (name.ToUpperInvariant().PadRight(8)) {
                // The two indices sit in data[1] and data[2], so the list needs at least three
                // elements. The int cast truncates each value toward zero.
                case (NAMERDPOINTS):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;
                case (NAMERVFORCES):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;
                case (NAMERVNODACC):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;
                case (NAMERVSTRAIN):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;
                case (NAMERVNODDIS):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;
                case (NAMERVNODVEL):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;
                case (NAMERVSTRESS):
                    indexInfo0 = (int)data[1];
                    indexInfo1 = (int)data[2];
                    found = true;
                    break;

            }

            // Return
            indexInfo = switchIndices ? new ComparablePair<int>(indexInfo1, indexInfo0) : new ComparablePair<int>(indexInfo0, indexInfo1);
            // With switchIndices true, data[1] = 3 and data[2] = 8 give the pair (8, 3) instead of
            // (3, 8).
            return found;
        }


        /// <summary>
        /// Check which data types to read from the resultfile
        /// </summary>
        public static bool IsModelDataTypesToReadFromResultFile(string name) {
            // Only these four model types are read from a result file. Every other name, in any
            // letter case, falls through the switch to false.
            switch (name.ToUpperInvariant().PadRight(8)) {

                case (NAMEDATE):
                    return true;

                case (NAMEGCOORD):
                    return true;

                case (NAMEGELMNT1):
                    return true;

                case (NAMEIDENT):
                    return true;
            }

            // False if this data type was not covered
            return false;
        }


        /// <summary>
        /// Check which data types to read from the resultfile
        /// </summary>
        public static bool IsResultDataTypesToReadFromResultFile(string name) {
            name.ToUpperInvariant().PadRight(8);
            // Every name yields true, so unlike IsModelDataTypesToReadFromResultFile this check
            // excludes no data type.
            return true;
        }

        /// <summary>
        /// MinusDataTypeDefinition
        /// </summary>
        public static bool MinusDataTypeDefinition(string name, double[] sifRef, out double[] sifCardData) {
            // sifRef must hold at least two values, and both are truncated to int before the call.
            // The out array from MinusDataTypeDefinitionTwo is passed on whether the call
            // succeeded or not, so a failure hands back an empty array, not null.
            if (MinusDataTypeDefinitionTwo(name, (int)sifRef[0], (int)sifRef[1], out double[] mySifCardData) == true) {
                sifCardData = mySifCardData; return true;
            }
            else {
                sifCardData = mySifCardData; return false;
            }
        }


        /// <summary>
        /// MinusDataTypeDefinition
        /// </summary>
        public static bool MinusDataTypeDefinitionTwo(string name, int first, int secnd, out double[] sifCardData) {
            switch (name.ToUpperInvariant().PadRight(8)) {

                case (NAMERDPOINTS):
                case (NAMERVELNFOR):
                case (NAMERVFORCES):
                case (NAMERVNODACC):
                case (NAMERVSTRAIN):
                case (NAMERVNODDIS):
                case (NAMERVNODREA):
                case (NAMERVNODVEL):
                case (NAMERVSTRESS):
                    // All nine listed result types get the same four-value array: the fixed values
                    // -4 and 2, then the two references, so first 3 and secnd 10 give {-4, 2, 3,
                    // 10}. Passing such an array to GetSifDataPairsIndexInfo returns -1, because
                    // its first value is negative.
                    sifCardData = new double[] { -4, 2, first, secnd };
                    return true;
                default:
                    // Unlisted names get an empty array, never null, so callers can read its
                    // Length without a null check.
                    sifCardData = new double[0];
                    return false;
            }
        }

        /// <summary>
        /// MinusDataTypeDefinition
        /// </summary>
        public static bool MinusDataTypeDefinition(string name, int numberOfEntries, out double[] sifCardData) {
            switch (name.ToUpperInvariant().PadRight(8)) {

                case (NAMERDPOINTS):
                case (NAMERVELNFOR):
                case (NAMERVFORCES):
                case (NAMERVNODACC):
                case (NAMERVSTRAIN):
                case (NAMERVNODDIS):
                case (NAMERVNODREA):
                case (NAMERVNODVEL):
                case (NAMERVSTRESS):
                    // Uses the same names and layout as MinusDataTypeDefinitionTwo, with the first
                    // reference fixed at 1 and the entry count second, so 25 entries give {-4, 2,
                    // 1, 25}. numberOfEntries is not range-checked, so zero or a negative count is
                    // copied unchanged.
                    sifCardData = new double[] { -4, 2, 1, numberOfEntries };
                    return true;
                default:
                    sifCardData = new double[0];
                    return false;
            }
        }

        /// <summary>
        /// Get a list of data types in result
        /// </summary>
        public static List<string> GetAListOfAllResultsDataTypes() {
            // A new list is built on every call, so a caller may add or remove names without
            // affecting later calls or other callers.
            List<string> allResultsDataTypeNames = new List<string> {
                NAMERBLODCMB, NAMERDELNFOR, NAMERDFORCES, NAMERDIELCOR, NAMERDMLFACT, NAMERDNODRES, NAMERDNODBOC, NAMERDNODREA, NAMERDRESCMB, NAMERDRESREF,
            NAMERDSERIES, NAMERDSTRAIN, NAMERDSTRESS, NAMERDTRANS, NAMERSUMLOAD, NAMERSUMMASS, NAMERSUMREAC, NAMERSUPTRAN, NAMERDPOINTS, NAMERVABSCIS,
            NAMERVELNFOR, NAMERVFORCES, NAMERVNODACC, NAMERVNODDIS, NAMERVNODVEL, NAMERVNODREA, NAMERVORDINA, NAMERVSTRAIN, NAMERVSTRESS, NAMETDRESREF};
            return allResultsDataTypeNames;
        }


        /// <summary>
        /// Get the extra int32 index info from the file. It means as number of REFCOR, but also the number of key values
        /// </summary>
        public static int GetInfoAboutIndexInfo(string name) {

            // Do the switch and get 0, 1, 2 or 3 out
            switch (name.ToUpperInvariant().PadRight(8)) {

                // The name is normalised in the same way as in the other switches. Each group
                // returns a fixed count from 0 to 3, and several groups share the same value, so a
                // name's group matters only through the number it returns. This first group
                // returns 1.
                case (NAMEADDATA):
                case (NAMEBAHAMAS):
                case (NAMEBELFIX):
                case (NAMEBGRAV):
                case (NAMEBLDEP):
                case (NAMEBNBCD):
                case (NAMEBNDOF):
                case (NAMEBNIEQ):
                case (NAMEBNMASS):
                case (NAMEBNTRCOS):
                case (NAMEBQDP):
                case (NAMEBRIGAC):
                case (NAMEBRIGDI):
                case (NAMEBRIGVE):
                case (NAMEGBARM):
                case (NAMEGBEAMG):
                case (NAMEGBOX):
                case (NAMEGCHAN):
                case (NAMEGCHANR):
                case (NAMEGCOORD):
                case (NAMEGCROINT):
                case (NAMEGDOBO):
                case (NAMEGECC):
                case (NAMEGECCEN):
                case (NAMEGELINT):
                case (NAMEGELMNT2):
                case (NAMEGELREF1):
                case (NAMEGELSTRP):
                case (NAMEGELTH):
                case (NAMEGIORH):
                case (NAMEGIORHR):
                case (NAMEGLSEC):
                case (NAMEGLSECR):
                case (NAMEGPIPE):
                case (NAMEGSLAYER):
                case (NAMEGSLPLATE):
                case (NAMEGSLSTIFF):
                case (NAMEGTONP):
                case (NAMEGUNIVEC):
                case (NAMEGUSYI):
                case (NAMEMAXDMP):
                case (NAMEMAXSPR):
                case (NAMEMCNT):
                case (NAMEMGDAMP):
                case (NAMEMGLDAMP):
                case (NAMEMGLMASS):
                case (NAMEMGMASS):
                case (NAMEMGSPRNG):
                case (NAMEMISOAL):
                case (NAMEMISOEML):
                case (NAMEMISOHL):
                case (NAMEMISOHNL):
                case (NAMEMISOPL):
                case (NAMEMISOSEL):
                case (NAMEMISTEL):
                case (NAMEMORSMEL):
                case (NAMEMORSSEL):
                case (NAMEMORSSOL):
                case (NAMEMSHGLSP):
                case (NAMEMTEMP):
                case (NAMEMTENONL):
                case (NAMEMTRMEL):
                case (NAMEMTRSEL):
                case (NAMEMTRSOL):
                    return 1;



                // These five types return 2, as do the twelve in the next group.
                case (NAMEACFD):
                case (NAMEBEWAKIN):
                case (NAMEBEWALO1):
                case (NAMEBNWALO):
                case (NAMEBSELL):
                    return 2;


                case (NAMEBEISTE):
                case (NAMEBELLAX):
                case (NAMEBELLO2):
                case (NAMEBELOAD1):
                case (NAMEBEUSLO):
                case (NAMEBEUVLO):
                case (NAMEBNACCLO):
                case (NAMEBNDISPL):
                case (NAMEBNINCO):
                case (NAMEBNLOAD):
                case (NAMEBNLOAX):
                case (NAMEBNTEMP):
                    return 2;


                // This group also returns 1. It includes NAMEGELMNT1, one of the four model types
                // that IsModelDataTypesToReadFromResultFile accepts, while NAMEDATE and NAMEIDENT
                // from that set return 0 further down.
                case (NAMEAMATRIX):
                case (NAMEAMDFREQ):
                case (NAMEBEDRAG1):
                case (NAMEBEMASS1):
                case (NAMEGELMNT1):
                case (NAMEGNODE):
                case (NAMEGPGBOX):
                case (NAMEGPGDOW):
                case (NAMEHIERARCH):
                case (NAMEHSUPSTAT):
                case (NAMEHSUPTRAN):
                case (NAMEPDFATPRP):
                case (NAMEPDSTRESS):
                case (NAMERBLODCMB):
                case (NAMERDELLOAD):
                case (NAMERDELNFOR):
                case (NAMERDFORCES):
                case (NAMERDIELCOR):
                case (NAMERDMLFACT):
                case (NAMERDNODBOC):
                case (NAMERDNODREA):
                case (NAMERDNODRES):
                case (NAMERDNODSUM):
                case (NAMERDRESCMB):
                case (NAMERDRESREF):
                case (NAMERDSERIES):
                case (NAMERDSOIPRF):
                case (NAMERDSTRAIN):
                case (NAMERDSTRESS):
                case (NAMERDTRANS):
                case (NAMERSUMLOAD):
                case (NAMERSUMREAC):
                case (NAMERSUPTRAN):
                case (NAMERVFATDMH):
                case (NAMERVFATPRP):
                case (NAMERVMCCRUN):
                case (NAMERVMPMAP):
                case (NAMERVSERIES):
                case (NAMERVSNCURV):
                case (NAMESCONCEPT):
                case (NAMESCONMESH):
                case (NAMESCONPLIS):
                case (NAMESPROCODE):
                case (NAMESPROECCE):
                case (NAMESPROHYDR):
                case (NAMESPROMATR):
                case (NAMESPROORIE):
                case (NAMESPROPILE):
                case (NAMESPROSECT):
                case (NAMESPROSEGM):
                case (NAMESPROSELE):
                case (NAMESPROSOIL):
                case (NAMETDBODNAM):
                case (NAMETDCCNOM):
                case (NAMETDCCRUN):
                case (NAMETDELEM):
                case (NAMETDFATDAM):
                case (NAMETDGELTH):
                case (NAMETDLOAD):
                case (NAMETDMATER):
                case (NAMETDNODE):
                case (NAMETDPVFATD):
                case (NAMETDRESREF):
                case (NAMETDRSNAM):
                case (NAMETDSCONC):
                case (NAMETDSECT):
                case (NAMETDSERIES):
                case (NAMETDSETNAM):
                case (NAMETDSNCURV):
                case (NAMETDSUPNAM):
                case (NAMETSCATTER):
                case (NAMETSLAYER):
                case (NAMETSOILPRF):
                case (NAMEUNITS):
                case (NAMEW1MATRIX):
                case (NAMEW1SMATRX):
                case (NAMEW2EXFSUM):
                case (NAMEWBODCON):
                case (NAMEWBODY):
                case (NAMEWDRESREF):
                case (NAMEWFKPOINT):
                case (NAMEWHYCOEL):
                case (NAMEWHYPREL):
                case (NAMEWINPUT):
                case (NAMEWMRPOINT):
                    return 1;




                // This group returns 2 and includes all nine names that MinusDataTypeDefinitionTwo
                // accepts. That matches the two reference values in the array built there.
                case (NAMEPVFATDAM):
                case (NAMEPVSTRESS):
                case (NAMERDFATDMG):
                case (NAMERDPOINTS):
                case (NAMERDSOIDSP):
                case (NAMERDSOILDI):
                case (NAMERVABSCIS):
                case (NAMERVELLOAD):
                case (NAMERVELNFOR):
                case (NAMERVFATDAM):
                case (NAMERVFATDMG):
                case (NAMERVFORCES):
                case (NAMERVMPCCR):
                case (NAMERVMPFOR):
                case (NAMERVNODACC):
                case (NAMERVNODDIS):
                case (NAMERVNODREA):
                case (NAMERVNODVEL):
                case (NAMERVORDINA):
                case (NAMERVSOILAY):
                case (NAMERVSTRAIN):
                case (NAMERVSTRESS):
                case (NAMEW0SFORCE):
                case (NAMEW1ACCELE):
                case (NAMEW1EXFORC):
                case (NAMEW1MOTION):
                case (NAMEW1PANEL):
                case (NAMEW1POINT):
                case (NAMEW1SEXFRC):
                case (NAMEW1VELOCI):
                case (NAMEW2EXFDIF):
                case (NAMEW2FLUDIF):
                case (NAMEW2FLUSUM):
                case (NAMEW2HDRIFT):
                case (NAMEW2MDRIFT):
                case (NAMEW2WDDMAT):
                case (NAMEWFLUIDKN):
                case (NAMEWSCATTER):
                case (NAMEWSECTION):
                case (NAMEWSURFACE):
                    return 2;


                // Only this group gets the largest count, 3.
                case (NAMEAMDACCL):
                case (NAMEAMDDAMP):
                case (NAMEAMDDISP):
                case (NAMEAMDLOAD):
                case (NAMEAMDMASS):
                case (NAMEAMDSTIFF):
                case (NAMEAMDVELO):
                case (NAMEGSETMEMB):
                case (NAMERVSOILBM):
                case (NAMERVSOILBS):
                case (NAMERVSOILDM):
                case (NAMERVSOILPY):
                case (NAMERVSOILQZ):
                case (NAMERVSOILTZ):
                case (NAMEW1PANPRE):
                case (NAMEW1SFORCE):
                case (NAMEWGRESPON):
                    return 3;


                // These data types have index 0
                case (NAMEAME):
                case (NAMEASTR):
                case (NAMEBROT):
                case (NAMECADATA):
                case (NAMECPDATA):
                case (NAMEDATE):
                case (NAMEGGELDES):
                case (NAMEGLMASS):
                case (NAMEGSLSOLID):
                case (NAMEIDENT):
                case (NAMEIEND):
                case (NAMERSUMMASS):
                case (NAMETDRSPNAM):
                case (NAMETDSCATTE):
                case (NAMETEXT):
                case (NAMEW2MOTDIF):
                case (NAMEW2MOTSUM):
                case (NAMEWCURRPRF):
                case (NAMEWDWACHAR):
                case (NAMEWGLOBDEF):
                case (NAMEWWASUMLO):
                case (NAMEWWAWIKIN):
                case (NAMEWWGTBUOY):
                case (NAMEWWINDPRF):
                    return 0;


                // An unlisted name gets no default count. The exception message carries the name
                // as it was passed in, before upper-casing or padding, so "xyz" is reported as
                // xyz.
                default:
                    throw new NotImplementedException("NotImplementedException -- CoreDefinitions.GetInfoAboutIndexInfo -- Not implemented data type = " + name);
            }
        }
    }
}
