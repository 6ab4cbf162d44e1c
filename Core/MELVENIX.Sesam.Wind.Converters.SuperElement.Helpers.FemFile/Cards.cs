/*
 * Loads cards from a result file and narrows them by card identifier and by BNBCD values.
 * ReadCardsFromFile supplies the list. GetCardsWithName keeps cards whose Ident contains a name,
 * and GetBnbcdCards uses it to keep only the BNBCD cards whose node entries all equal a given
 * value. Empty input and no matches give null rather than an empty list, so callers must check for
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.FemFile
{
    /// <summary>
    /// Work with sif files using tools
    /// </summary>
    internal static class Cards
    {
        public const string CardName_BNBCD = "BNBCD";
        public const string CardName_GCOORD = "GCOORD";
        public const string CardName_GNODE = "GNODE";

        /// <summary>
        /// Read cards from sif, fem or fin file
        /// </summary>
        public static List<ISifData> ReadCardsFromFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                ResultFileReader reader = new ResultFileReader(filePath);
                var cards = reader.Read(false, false);
                if (cards != null && cards.Any())
                {
                    // Read gives a collection of card lists; only the first list is returned and
                    // the rest are ignored.
                    return cards[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Get BNBCD cards with first column having fixValue
        /// </summary>
        public static List<ISifData> GetBnbcdCards(List<ISifData> cardsList, int fixValue)
        {
            var bnbcdList = GetCardsWithName(cardsList, CardName_BNBCD);
            if (bnbcdList == null || !bnbcdList.Any())
            {
                // No BNBCD cards gives null, while BNBCD cards that all fail the check give an
                // empty list.
                return null;
            }

            var newBnbcdList = new List<ISifData>();
            foreach (var bnbcdCard in bnbcdList)
            {
                if (HasBnbcdFixValue(bnbcdCard, fixValue))
                {
                    newBnbcdList.Add(bnbcdCard);
                }
            }

            return newBnbcdList;
        }

        /// <summary>
        /// Get cards with a given name
        /// </summary>
        public static List<ISifData> GetCardsWithName(List<ISifData> cardsList, string cardName)
        {
            if (cardsList != null && cardsList.Any())
            {
                // Uses Contains rather than equality, so an Ident that merely includes the name
                // also matches.
                var listWithCorrectName = cardsList.Where(c => c.Ident.Contains(cardName)).ToList();
                if (listWithCorrectName.Any())
                {
                    return listWithCorrectName;
                }
            }

            return null;
        }

        private static bool HasBnbcdFixValue(ISifData bnbcdCard, int fixValue)
        {
            //data index = 1 means number of nodes as found in BNBCD cards doc
            for (int i = 0; i < bnbcdCard.Data[1]; i++)
            {
                // Data[1] holds the count, so the entries compared start at index 2; with Data[1]
                // = 3, indices 2, 3 and 4 must all equal fixValue, and a count of zero returns
                // true.
                if (bnbcdCard.Data[i + 2].ToInt() != fixValue)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
