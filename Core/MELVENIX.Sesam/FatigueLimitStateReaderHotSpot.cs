using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.ResultInterpreter;
using System;
using System.Collections.Generic;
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
            public class FatigueLimitStateReaderHotSpot : IFatigueLimitStateReaderHotSpot
            {
                /// <summary>
                /// Read the content of a file. There are three internal methods available 
                /// for reading the fatigue limit state results:
                /// <para>  -BlockRead :  Standard</para>
                /// <para>  -Flat  :  Flat iron</para>
                /// <para>  -FatigueService  :  Not supported</para>
                /// </summary>
                /// <param name="fileInfo"><see cref="FileInfo"/> object giving the source file.</param>
                /// <param name="jsonModel">JsonModel/SifModel containing information about the hotspot file.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <param name="readMethod">The method for reading the file. Default value: BlockRead.</param>
                /// <param name="processSelectedDataTypes">Using this parameter the user can decide whether all or only 
                /// selected data types (if CommonDefinitions.SelectedDataTypes is set) shall be processed. 
                /// The depth the data types are processed depends on the SifApi configuration of the data
                /// types, e.g. if a data type is configured with "AlwaysKeepKeywordContent" the entire keyword 
                /// content will be treated as RawData. Default value: false.</param>
                public FatigueLimitStateReaderHotSpot(FileInfo fileInfo, SifHotSpotModelJson jsonModel, string userFolder, string inputFolder,
                                                      CoreDefinitions.ReadMethod readMethod, bool processSelectedDataTypes)
                {
                    // The damage results come from a separate plain reader on the same file, not
                    // from the JSON model.
                    FatigueDamageResult = FatigueLimitStateReaderFactory.Create(fileInfo, userFolder, inputFolder, readMethod, processSelectedDataTypes).FatigueDamageResult;
                    FatigueDamageHeader = new SifSrlHeader(jsonModel.Header);

                    // Keys are check point ids. Add throws on a duplicate CheckPointId in the JSON
                    // hot spots.
                    HotSpots = new SortedDictionary<int, ISifSrlHotSpot>();
                    foreach (SifHotSpotJson h in jsonModel.Hotspots)
                    {
                        HotSpots.Add(h.HotSpot.CheckPointId, new SifSrlHotSpot(h));
                    }
                }

                /// <summary>
                ///  Fatigue limit state results, the PVFATDAM key word data.
                ///</summary>
                public SortedDictionary<ISifIndex, Pvfatdam> FatigueDamageResult { get; }

                /// <summary>
                /// Sesam Result Interpreter header.
                ///</summary>
                public ISifSrlHeader FatigueDamageHeader { get; }

                /// <summary>
                /// Hot spots are held in ascending check point id order.
                /// </summary>
                public SortedDictionary<int, ISifSrlHotSpot> HotSpots { get; }

                /// <summary>
                /// Not implemented.
                ///</summary> 
                public SortedDictionary<ISifIndex, Tdpvfatd> HotSpotNames => throw new NotImplementedException("FatigueLimitStateReaderHotSpot.HotSpotNames");
                /// <summary>
                /// Both name maps throw on access, so callers of this reader must use HotSpots
                /// instead.
                /// </summary>
                public SortedDictionary<ISifIndex, Tdfatdam> HotSpotNames1 => throw new NotImplementedException("FatigueLimitStateReaderHotSpot.HotSpotNames1");
            }
        }
    }
}
