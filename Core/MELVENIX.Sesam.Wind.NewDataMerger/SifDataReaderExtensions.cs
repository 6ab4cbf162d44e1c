/*
 * Reads every card with a given name. SetFirstTimeReadAll starts the read, then ReadAll is called
 * with 10000 repeatedly until the reader reports that all cards have been read, and the batches
 * are joined in order.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public static class SifDataReaderExtensions
    {
        public static IEnumerable<ISifData> ReadAllCards(this ISifDataReader modelReader, string name)
        {
            modelReader.SetFirstTimeReadAll(name);

            var result = new List<ISifData>();
            List<ISifData> cards;
            bool allCardsHaveBeenRead = false;
            do
            {
                cards = modelReader.ReadAll(name, 10000L, out allCardsHaveBeenRead);
                result.AddRange(cards);
            } while (!allCardsHaveBeenRead);

            return result;
        }
    }
}
