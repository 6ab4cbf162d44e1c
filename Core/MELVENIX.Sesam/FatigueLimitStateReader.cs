using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.ResultInterpreter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam
{
    namespace Sif
    {
        namespace ResultInterpreter
        {
            /// <summary>
            /// Class containing the Sesam Fatigue Limit State Reader which implements the

            /// <see cref="IFatigueLimitStateReader"/> interface.
            /// </summary>
            public class FatigueLimitStateReader : IFatigueLimitStateReader
            {
                /// <summary>
                /// Keyed by the record index, so the maps stay ordered and each index appears at
                /// most once per container.
                /// </summary>
                private readonly SortedDictionary<ISifIndex, Pvfatdam> _fatigueDamageResult;
                private readonly SortedDictionary<ISifIndex, Tdpvfatd> _hotSpotNames;
                /// <summary>
                /// Only the BlockRead path fills this map; under the Flat read method it stays
                /// null.
                /// </summary>
                private readonly SortedDictionary<ISifIndex, Tdfatdam> _hotSpotNames1;

                /// <summary>
                /// Read the content of a file. There are three internal methods available 
                /// for reading the fatigue limit state results:
                /// <para>  -BlockRead :  Standard</para>
                /// <para>  -Flat  :  Flat iron</para>
                /// <para>  -FatigueService  :  Not supported</para>
                /// </summary>
                /// <param name="fileInfo"><see cref="FileInfo"/> object giving the source file.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <param name="readMethod">The method for reading the file. Default value: BlockRead.</param>
                /// <param name="processSelectedDataTypes">Using this parameter the user can decide whether all or only 
                /// selected data types (if CommonDefinitions.SelectedDataTypes is set) shall be processed. 
                /// The depth the data types are processed depends on the SifApi configuration of the data
                /// types, e.g. if a data type is configured with "AlwaysKeepKeywordContent" the entire keyword 
                /// content will be treated as RawData. Default value: false.</param>
                public FatigueLimitStateReader(FileInfo fileInfo, string userFolder, string inputFolder, CoreDefinitions.ReadMethod readMethod, bool processSelectedDataTypes)
                {
                    // Each case must assign every readonly field it needs, because they cannot be
                    // set after construction.
                    switch (readMethod)
                    {
                        case CoreDefinitions.ReadMethod.BlockRead:
                            // Each data type makes its own pass over the same file, so a BlockRead
                            // construction reads the file three times.
                            _fatigueDamageResult = ReaderStandard.Read<Pvfatdam>(fileInfo, userFolder, processSelectedDataTypes);
                            _hotSpotNames = ReaderStandard.Read<Tdpvfatd>(fileInfo, userFolder, processSelectedDataTypes);
                            _hotSpotNames1 = ReaderStandard.Read<Tdfatdam>(fileInfo, userFolder, processSelectedDataTypes);
                            break;

                        case CoreDefinitions.ReadMethod.Flat:
                            // Each Flat read gets its own read-only stream with FileShare.Read, so
                            // the two reads of one file do not lock each other out.
                            _fatigueDamageResult = ReaderFlatIron.Read<Pvfatdam>(new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read),
                                                                                 inputFolder, processSelectedDataTypes);
                            _hotSpotNames = ReaderFlatIron.Read<Tdpvfatd>(new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read),
                                                                          inputFolder, processSelectedDataTypes);
                            // HotSpotNames1 is left null here, so its getter returns an empty
                            // map.
                            break;

                        case CoreDefinitions.ReadMethod.FatigueService:
                            // The message names FlatFile, but this branch is taken for the
                            // FatigueService read method.
                            throw new NotImplementedException("FatigueLimitStateReader - FlatFile not supported for Tdpvfatd data types.");

                        // Enum values outside the known cases land here, including values cast
                        // from integers.
                        default:
                            throw new NotImplementedException("FatigueLimitStateReader - Unknown ReadMethod = " + readMethod.ToString());
                    }
                }

                /// <summary>
                ///  Fatigue limit state results, the PVFATDAM key word data.
                ///</summary>
                public SortedDictionary<ISifIndex, Pvfatdam> FatigueDamageResult
                { get { return new SortedDictionary<ISifIndex, Pvfatdam>(_fatigueDamageResult); } }
                
                /// <summary>
                /// Names of fatigue members.
                ///</summary> 
                public SortedDictionary<ISifIndex, Tdpvfatd> HotSpotNames
                { get { return  new SortedDictionary<ISifIndex, Tdpvfatd>(_hotSpotNames); } }
                /// <summary>
                /// Each getter returns a fresh copy of the map, so callers can add or remove
                /// entries without changing the reader. The Pvfatdam, Tdpvfatd and Tdfatdam values
                /// themselves are still shared with the reader.
                /// </summary>
                public SortedDictionary<ISifIndex, Tdfatdam> HotSpotNames1
                { get { return _hotSpotNames1 == null ? new SortedDictionary<ISifIndex, Tdfatdam>() : new SortedDictionary<ISifIndex, Tdfatdam>(_hotSpotNames1); } }
            }

            /// <summary>
            /// A factory class creating a <see cref="IFatigueLimitStateReader"/> object.
            /// </summary>
            public static class FatigueLimitStateReaderFactory
            {
                /// <summary>
                /// Create a Fatigue Limit State Reader object.There are three internal methods available 
                /// for reading the fatigue limit state results:
                /// <para>  -BlockRead :  Standard</para>
                /// <para>  -Flat  :  Flat iron</para>
                /// <para>  -FatigueService  :  Not supported</para>
                /// </summary>
                /// <param name="fileInfo"><see cref="FileInfo"/> object giving the source file.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <param name="readMethod">The method for reading the file. Default value: BlockRead.</param>
                /// <param name="processSelectedDataTypes">Using this parameter the user can decide whether all or only 
                /// selected data types (if CommonDefinitions.SelectedDataTypes is set) shall be processed. 
                /// The depth the data types are processed depends on the SifApi configuration of the data
                /// types, e.g. if a data type is configured with "AlwaysKeepKeywordContent" the entire keyword 
                /// content will be treated as RawData. Default value: false.</param>
                /// <returns>Fatigue Limit State Reader object which implements the <see cref="IFatigueLimitStateReader"/> interface.
                /// </returns>
                public static IFatigueLimitStateReader Create(FileInfo fileInfo, string userFolder, string inputFolder, CoreDefinitions.ReadMethod readMethod = CoreDefinitions.ReadMethod.BlockRead,
                                                              bool processSelectedDataTypes = false)
                {
                    // The overload is chosen by argument list; this one takes no JSON model and
                    // returns the plain reader.
                    return new FatigueLimitStateReader(fileInfo, userFolder, inputFolder, readMethod, processSelectedDataTypes);
                }

                /// <summary>
                /// Create a Fatigue Limit State Reader object for Sesam Result Interpreter Hot Spot results file.There are three internal methods available 
                /// for reading the fatigue limit state results:
                /// <para>  -BlockRead :  Standard</para>
                /// <para>  -Flat  :  Flat iron</para>
                /// <para>  -FatigueService  :  Not supported</para>
                /// </summary>
                /// <param name="fileInfo"><see cref="FileInfo"/> object giving the source file.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <param name="readMethod">The method for reading the file. Default value: BlockRead.</param>
                /// <param name="processSelectedDataTypes">Using this parameter the user can decide whether all or only 
                /// selected data types (if CommonDefinitions.SelectedDataTypes is set) shall be processed. 
                /// The depth the data types are processed depends on the SifApi configuration of the data
                /// types, e.g. if a data type is configured with "AlwaysKeepKeywordContent" the entire keyword 
                /// content will be treated as RawData. Default value: false.</param>
                /// <returns>Fatigue Limit State Reader object for Sesam Result Interpreter Hot Spot results which implements the <see cref="IFatigueLimitStateReader"/> interface.
                /// </returns>
                public static IFatigueLimitStateReaderHotSpot Create(FileInfo fileInfo, Sif.Json.SifHotSpotModelJson jsonModel, string userFolder, string inputFolder,
                                                                     CoreDefinitions.ReadMethod readMethod = CoreDefinitions.ReadMethod.BlockRead, bool processSelectedDataTypes = false)
                {
                    // The reader built here creates a plain reader of its own through the first
                    // overload, so the damage file is parsed there.
                    return new FatigueLimitStateReaderHotSpot(fileInfo, jsonModel, userFolder, inputFolder, readMethod, processSelectedDataTypes);
                }

                /// <summary>
                /// Create a Fatigue Limit State Reader object for Sesam Result Interpreter Screening results file.There are three internal methods available 
                /// for reading the fatigue limit state results:
                /// <para>  -BlockRead :  Standard</para>
                /// <para>  -Flat  :  Flat iron</para>
                /// <para>  -FatigueService  :  Not supported</para>
                /// </summary>
                /// <param name="fileInfo"><see cref="FileInfo"/> object giving the source file.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <param name="readMethod">The method for reading the file. Default value: BlockRead.</param>
                /// <param name="processSelectedDataTypes">Using this parameter the user can decide whether all or only 
                /// selected data types (if CommonDefinitions.SelectedDataTypes is set) shall be processed. 
                /// The depth the data types are processed depends on the SifApi configuration of the data
                /// types, e.g. if a data type is configured with "AlwaysKeepKeywordContent" the entire keyword 
                /// content will be treated as RawData. Default value: false.</param>
                /// <returns>Fatigue Limit State Reader object for Sesam Result Interpreter Screening results which implements the <see cref="IFatigueLimitStateReader"/> interface.
                /// </returns>
                public static IFatigueLimitStateReaderScreening Create(FileInfo fileInfo, Sif.Json.SifScreeningModelJson jsonModel, string userFolder, string inputFolder,
                                                                       CoreDefinitions.ReadMethod readMethod = CoreDefinitions.ReadMethod.BlockRead,
                                                                       bool processSelectedDataTypes = false)
                {
                    // Passing a SifScreeningModelJson selects this overload over the hot-spot one.
                    return new FatigueLimitStateReaderScreening(fileInfo, jsonModel, userFolder, inputFolder, readMethod, processSelectedDataTypes);
                }
            }

            /// <summary>
            /// Class containing helper method for the Sesam Fatigue Limit State Reader.
            /// </summary>
            public static class FatigueLimitStateReaderHelper
            {
                /// <summary>
                /// Compare the two results in the two fatigue limit state reader. The results are presented as a string and written to file.
                /// </summary>
                /// <param name="fileInfo1">File information to the first file to be read.</param>
                /// <param name="fileInfo2">File information to the second file to be read.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <returns>Tuple where item 1 is string with all differences in the fatigue damage results and item 2 is a string with
                /// possible file inconsistencies.</returns>
                public static (string, string) CompareFlsData(FileInfo fileInfo1, FileInfo fileInfo2, string userFolder, string inputFolder)
                {
                    // Comparison always uses BlockRead and processes only the selected data types,
                    // whatever the defaults are.
                    IFatigueLimitStateReader fatigueLimitStateReader1 = FatigueLimitStateReaderFactory.Create(fileInfo1, userFolder, inputFolder, CoreDefinitions.ReadMethod.BlockRead, true);
                    IFatigueLimitStateReader fatigueLimitStateReader2 = FatigueLimitStateReaderFactory.Create(fileInfo2, userFolder, inputFolder, CoreDefinitions.ReadMethod.BlockRead, true);

                    // An empty container in either file is treated as an error instead of an empty
                    // difference report.
                    if (fatigueLimitStateReader1.FatigueDamageResult.Count <= 0 || fatigueLimitStateReader2.FatigueDamageResult.Count <= 0)
                    {
                        throw new ApplicationException("CompareFlsData -- no results in one or both result containers.");
                    }

                    string compareFatigueDamageResult = string.Empty;
                    string fileInconsistency = string.Empty;

                    // The entry-by-entry comparison runs only when both files have the same entry
                    // count. With different counts, only the two counts are reported and no
                    // entries are compared.
                    if (fatigueLimitStateReader1.FatigueDamageResult.Count == fatigueLimitStateReader2.FatigueDamageResult.Count)
                    {
                        // The logger maxima are static and are updated during CompareCard, so they
                        // are reset before the pair of comparisons. They must be read only after
                        // both passes have finished.
                        PvfatdamLogger.MaxFileAbsoluteDifference = 0;
                        PvfatdamLogger.MaxFileRelativeDifference = 0;
                        (string ss1, string ss2) = ComparePvfatdam(fatigueLimitStateReader2, fatigueLimitStateReader1, "first");
                        (string ss3, string ss4) = ComparePvfatdam(fatigueLimitStateReader1, fatigueLimitStateReader2, "second");

                        // The tolerances are printed with the invariant culture, so the decimal
                        // separator does not depend on machine settings.
                        string tolerances = "Tolerances used:" + Environment.NewLine;
                        tolerances +=         "   Absolute damage tolerance: " + DataTypeSettings.AbsoluteTolerance.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                        tolerances +=         "   Relative damage tolerance: " + DataTypeSettings.RelativeTolerance.ToString(CultureInfo.InvariantCulture) + Environment.NewLine + Environment.NewLine;
                        compareFatigueDamageResult += tolerances;

                        // These maxima hold the values accumulated by both comparison passes.
                        string logger = "Logged file damage differences:" + Environment.NewLine;
                        logger +=       "   Max absolute damage difference: " + PvfatdamLogger.MaxFileAbsoluteDifference.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                        logger +=       "   Max relative damage difference: " + PvfatdamLogger.MaxFileRelativeDifference.ToString(CultureInfo.InvariantCulture) + Environment.NewLine + Environment.NewLine;
                        compareFatigueDamageResult += logger;

                        // The differences come first in each direction and the inconsistency
                        // warnings second, both in the same pass order.
                        compareFatigueDamageResult += ss1;
                        compareFatigueDamageResult += ss3;
                        fileInconsistency += ss2;
                        fileInconsistency += ss4;
                    }
                    else
                    {
                        fileInconsistency += "Different fatigue damage result count: " + Environment.NewLine;
                        fileInconsistency +=  "   First FatigueDamageResult container count  = " + fatigueLimitStateReader1.FatigueDamageResult.Count.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                        fileInconsistency +=  "   Second FatigueDamageResult container count = " + fatigueLimitStateReader2.FatigueDamageResult.Count.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                    }

                    return (compareFatigueDamageResult, fileInconsistency);
                }

                /// <summary>
                /// Walks flsReader1 and looks up each key in flsReader2. The compare state is
                /// shared across all entries of one pass.
                /// </summary>
                private static (string, string) ComparePvfatdam(IFatigueLimitStateReader flsReader1, IFatigueLimitStateReader flsReader2 , string firstOrSecond)
                {
                    string compareFatigueDamageResult = string.Empty;
                    string fileInconsistency = string.Empty;
                    (bool, double) compareState = default;

                    foreach (KeyValuePair<ISifIndex, Pvfatdam> r in flsReader1.FatigueDamageResult)
                    {
                        // Builds a readable label such as "(5)", "(5,2)" or "(5,2,3)". Second and
                        // third indices of zero or less are left out of the label.
                        string result = "(" + r.Key.FirstIndex.ToString();

                        if (r.Key.SecndIndex > 0)
                        {
                            result = result + "," + r.Key.SecndIndex.ToString();
                        }
                        if (r.Key.ThirdIndex > 0)
                        {
                            result = result + "," + r.Key.ThirdIndex.ToString();
                        }

                        result = result + ")";

                        string resultEntry  = "Processing entry with index: " + result + Environment.NewLine;

                        if (flsReader2.FatigueDamageResult.TryGetValue(r.Key, out Pvfatdam s))
                        {
                            // CompareCard sets compareState for this entry.
                            var (compStr, warnStr) = r.Value.CompareCard(s, out compareState);

                            if (!string.IsNullOrEmpty(warnStr))
                            {
                                // An entry header goes into the inconsistency text only when the
                                // comparison gave a warning.
                                fileInconsistency += resultEntry + warnStr + Environment.NewLine;
                            }
                            compareFatigueDamageResult += resultEntry + compStr;
                        }
                        else
                        {
                            // No space is written between the label and "is", so the output reads
                            // for example "(5)is not present".
                            string t = "   Entry with index: " + result + "is not present in the " + firstOrSecond + " data set" + Environment.NewLine;
                            fileInconsistency += resultEntry + t + Environment.NewLine;
                        }
                    }

                    return (compareFatigueDamageResult, fileInconsistency);
                }
            }
        }
    }
}
