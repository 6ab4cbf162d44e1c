using MELVENIX.Sesam.Sif.Json;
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
            public class FatigueLimitStateReaderScreening : IFatigueLimitStateReaderScreening
            {
                /// <summary>
                /// Read the content of a file. There are three internal methods available 
                /// for reading the fatigue limit state results:
                /// <para>  -BlockRead :  Standard</para>
                /// <para>  -Flat  :  Flat iron</para>
                /// <para>  -FatigueService  :  Not supported</para>
                /// </summary>
                /// <param name="fileInfo"><see cref="FileInfo"/> object giving the source file.</param>
                /// <param name="jsonModel">JsonModel/SifModel containing information about the Screening file.</param>
                /// <param name="userFolder">Information file user folder.</param>
                /// <param name="inputFolder">Information file input folder.</param>
                /// <param name="readMethod">The method for reading the file. Default value: BlockRead.</param>
                /// <param name="processSelectedDataTypes">Using this parameter the user can decide whether all or only 
                /// selected data types (if CommonDefinitions.SelectedDataTypes is set) shall be processed. 
                /// The depth the data types are processed depends on the SifApi configuration of the data
                /// types, e.g. if a data type is configured with "AlwaysKeepKeywordContent" the entire keyword 
                /// content will be treated as RawData. Default value: false.</param>
                public FatigueLimitStateReaderScreening(FileInfo fileInfo, SifScreeningModelJson jsonModel, string userFolder, string inputFolder, 
                                                        CoreDefinitions.ReadMethod readMethod, bool processSelectedDataTypes)
                {
                    // The damage results are read through the plain reader, as for hot spots.
                    FatigueDamageResult = FatigueLimitStateReaderFactory.Create(fileInfo, userFolder, inputFolder, readMethod, processSelectedDataTypes).FatigueDamageResult;
                    FatigueDamageHeader = new SifSrlHeader(jsonModel.Header);

                    // The names are built from the JSON screening elements, not read from the
                    // file. Each name is "Element " followed by the element number, with an empty
                    // third field.
                    HotSpotNames = new SortedDictionary<ISifIndex, Tdpvfatd>();
                    Elements = new SortedDictionary<int, ISifSrlScreeningElement>();
                    foreach (SifScreeningElementJson e in jsonModel.ScreeningElements)
                    {
                        // A duplicate CheckPointId in the JSON makes both Add calls throw. Because
                        // the names are added first, a duplicate leaves HotSpotNames with one
                        // entry more than Elements.
                        HotSpotNames.Add(new SifIndexOne(e.CheckPointId), new Tdpvfatd(e.CheckPointId,
                                                                                     "Element " + e.Element.ToString(CultureInfo.InvariantCulture), ""));
                        Elements.Add(e.CheckPointId, new SifSrlScreeningElement(e));
                    }
                }

                /// <summary>
                ///  Fatigue limit state results, the PVFATDAM key word data.
                ///</summary>
                public SortedDictionary<ISifIndex, Pvfatdam> FatigueDamageResult { get; }

                /// <summary>
                /// Names of fatigue members.
                ///</summary> 
                public SortedDictionary<ISifIndex, Tdpvfatd> HotSpotNames { get; }

                /// <summary>
                /// Not implemented.
                ///</summary> 
                public SortedDictionary<ISifIndex, Tdfatdam> HotSpotNames1 => throw new NotImplementedException("FatigueLimitStateReaderScreening.HotSpotNames1");

                /// <summary>
                /// Sesam Result Interpreter header.
                ///</summary>
                public ISifSrlHeader FatigueDamageHeader { get; }

                /// <summary>
                /// Sesam Result Interpreter screening elements.
                ///</summary>
                public SortedDictionary<int, ISifSrlScreeningElement> Elements { get; }
            }
        }
    }
}
