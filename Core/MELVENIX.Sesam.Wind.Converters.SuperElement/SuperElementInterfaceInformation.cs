/*
 * Gathers x, y, z of interface nodes from a FEM card file. BNBCD cards, selected with argument 4
 * and ordered by their first field, give node numbers. A GNODE card whose second field matches
 * confirms the node, and the GCOORD card whose first field matches supplies fields 1 to 3. The
 * result is null for an empty path, a missing file or when any of the three card kinds is absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.FemFile;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement
{
    public static class SuperElementInterfaceInformation
    {
        public static List<(double nodeX, double nodeY, double nodeZ)>? GetCoordinatesForInterfacePoints(string t1FemFilePath)
        {
            if (string.IsNullOrEmpty(t1FemFilePath))
            {
                return null;
            }

            if (!File.Exists(t1FemFilePath))
            {
                return null;
            }

            var r = new List<(double nodeX, double nodeY, double nodeZ)>();
            var cards = Cards.ReadCardsFromFile(t1FemFilePath);
            var bnbcdCards = Cards.GetBnbcdCards(cards, 4);
            if (bnbcdCards == null || !bnbcdCards.Any())
            {
                return null;

            }
            var gnodeCards = Cards.GetCardsWithName(cards, "GNODE");
            if (gnodeCards == null || !gnodeCards.Any())
            {
                return null;
            }

            var gcoordCards = Cards.GetCardsWithName(cards, "GCOORD");
            if (gcoordCards == null || !gcoordCards.Any())
            {
                return null;
            }
            foreach (var bnbcdCard in bnbcdCards.OrderBy(c => c[0]))
            {
                var nodeNo = bnbcdCard[0].ToInt();

                // SingleOrDefault throws if two GNODE cards share a node number; nodes without a
                // GNODE card are skipped.
                var gnodeCard = gnodeCards.SingleOrDefault(g => g[1].ToInt() == nodeNo);
                if (gnodeCard != null)
                {
                    var gcoordCard = gcoordCards.SingleOrDefault(c => c[0].ToInt() == nodeNo);
                    r.Add((gcoordCard![1],gcoordCard![2],gcoordCard![3]));
                }
            }

            return r;
        }


    }
}
