/*
 * Parses a fixed-width card line into doubles by dropping a leading prefix, splitting on spaces
 * and parsing each token under the invariant culture, then restoring the thread's culture; on any
 * failure it logs the exception and returns null.
 */
using System;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.FemFile
{
    internal static class Nodes
    {
        public static double[] ConvertCardToArray(string card, int dropThisAmountOfLeadingCharacters = 8)
        {
            var tempCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // double.Parse reads the thread culture, so this forces '.' as the decimal
                // separator.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                var arr = Array.ConvertAll(card.Substring(dropThisAmountOfLeadingCharacters).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), double.Parse);
                System.Threading.Thread.CurrentThread.CurrentCulture = tempCultureInfo;
                return arr;
            }
            catch (System.Exception e)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = tempCultureInfo;
                Log.Error($"{nameof(ConvertCardToArray)} Exception: {e}");
                return null;
            }
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Nodes));
    }
}
