using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.ResultInterpreter
{
    /// <summary>
    /// Util to convert sif data into sorted lists of cards
    /// </summary>
    public class InterpreterConverter
    {

        /// <summary>
        /// Convert list of sif data types to T.
        /// </summary>
        /// <param name="listOfSifDataTypes"></param>
        /// <typeparam name="T"></typeparam>
        /// <remarks>
        /// Rules for create SortedDictionary from list of sif data types.
        /// 1/ Only data types with SifData.Ident = T.Name are included 
        /// 2/ Basic text data types are ignored 
        /// 
        /// SortedDictionary of ISifIndex and T
        ///     -Key
        ///         Created from the index info of the data
        ///     -T
        ///         The card initialized from the data
        ///
        /// </remarks>
        /// <returns>SortedDictionary of ISifIndex and T</returns>
        public static SortedDictionary<ISifIndex, T> ToSortedList<T>(List<ISifData> listOfSifDataTypes) where T : Card, new()
        {
            // A throwaway instance is made only to read the card name, so T's parameterless
            // constructor must not need any data.
            var type = new T();
            var identity = type.Name.Trim();

            var sortedList = new SortedDictionary<ISifIndex, T>();
            var convert = true;

            var one = new int[4];
            foreach (var sifdata in listOfSifDataTypes)
            {
                // Records of other card types are skipped, so the result holds only T cards.
                if (sifdata.Ident.Trim() != identity) continue;

                // Reset for every record so a basic text record does not suppress the ones after
                // it.
                convert = true;

                // Only the first three index values form the key.
                CoreDefinitions.GetIndexInfo(identity, sifdata.Data, out one);

                var item = new T();
                item.Initialize(sifdata.Data);

                // Both text checks depend only on T's name, so every record in one call takes the
                // same branch.
                if (CoreDefinitions.IsSifTdTextDataType(identity))
                {
                    item.SetTextData(sifdata.TextList);
                }
                else if (CoreDefinitions.IsSifBasicTextDataType(identity))
                {
                    // Basic text cards are still initialized but never added to the result.
                    convert = false;
                }


                if (convert)
                {
                    // Add throws on a duplicate index, so two records with the same index abort
                    // the whole conversion.
                    sortedList.Add(SifIndexFactory.Create(one[0], one[1], one[2]), item);
                }
            }

            return sortedList;
        }
    }
}
