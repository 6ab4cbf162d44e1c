/*
 * Turns a parsed element card into an Element subclass. The card type picks the element family,
 * and the integer at index 1 of val_int, used as the node count, picks the variant. Some variants
 * also read a flag from a fixed index. Unsupported card types or node counts raise
 * SifFileFormatException instead of returning null.
 */
using System.Linq;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public static class ElementFactory
    {
        public static Element CreateElement(SifCard card)
        {
            Element element;
            // Index 1 of the integer values is read as the node count for every card type, before
            // the card type is checked.
            var nnodes = card.val_int[1];
            switch (card.card_type)
            {
                case "SPRMT":
                    element = CreateSpringElement(card, nnodes);
                    break;
                case "BEAMLMT":
                    element = CreateBeam(card, nnodes);
                    break;
                case "MLELMT":
                    element = CreateMassElement(card, nnodes);
                    break;
                case "PLATLMT":
                    element = CreatePlate(card, nnodes);
                    break;
                case "SOLLMT":
                    element = CreateSolid(card, nnodes);
                    break;
                default:
                    throw new SifFileFormatException("Unsupported element card " + card.card_type +
                                                     " cannot be parsed.");
            }

            return element;
        }

        private static Element CreateSpringElement(SifCard gelmnt, int nnodes)
        {
            // Default element type is ISOSPRN
            if (nnodes == 1) return new Spring(gelmnt);
            return new Damper(gelmnt);
        }

        private static Beam CreateBeam(SifCard gelmnt, int nnodes)
        {
            int igeom;
            switch (nnodes)
            {
                // The geometry flag is read from index 9 for 3 nodes and from index 10 for 4
                // nodes; 0 selects Barmt and any other value selects Timo3d.
                case 3:
                    igeom = gelmnt.val_int[9];
                    return new Beam(gelmnt, igeom == 0 ? Beamtype.Barmt : Beamtype.Timo3d);
                case 4:
                    igeom = gelmnt.val_int[10];
                    return new Beam(gelmnt, igeom == 0 ? Beamtype.Barmt : Beamtype.Timo3d);
                default:
                    throw new SifFileFormatException("Unsupported beam element must have 3 or 4 nodes.");
            }
        }

        /// <summary>
        /// The node count is passed but not used; every mass card becomes a MassElement.
        /// </summary>
        private static MassElement CreateMassElement(SifCard gelmnt, int nnodes)
        {
            return new MassElement(gelmnt);
        }

        private static Plate CreatePlate(SifCard gelmnt, int nnodes)
        {
            // The last integer value is the flag that chooses between the two classes for 3- and
            // 6-node plates.
            int iprop = gelmnt.val_int[gelmnt.val_int.Count - 1];

            switch (nnodes)
            {
                case 3:
                    return iprop == 0 ? new Plate.tricst(gelmnt) : new PlateT3(gelmnt);
                case 6:
                    return iprop == 0 ? new Plate.trimc6(gelmnt) : new PlateT6(gelmnt);
                case 4:
                {
                    // tetra
                    if ((from n in gelmnt.val_int.GetRange(2, 4) where n == 0 select n).Any()) // Tetra
                        return new PlateS4(gelmnt) { IELI = gelmnt.val_int[nnodes + 2] == 1 };
                    // "true" quad
                    return new PlateQ4(gelmnt) { IELI = gelmnt.val_int[nnodes + 2] == 1 }; // "true" quad
                }
                case 8:
                    return new PlateS8(gelmnt) { IELI = gelmnt.val_int[nnodes + 2] == 1 };
                case 9:
                    return new PlateS9(gelmnt) { IELI = gelmnt.val_int[nnodes + 2] == 1 };
                case 16:
                    throw new SifFileFormatException("16-noded PLATLMT not implemented as its an ANSYS input format");
                default:
                    throw new SifFileFormatException("Unsupported plate element must have 3, 4, 6, 8, 9 or 16 nodes.");
            }
        }

        private static Solid CreateSolid(SifCard gelmnt, int nnodes)
        {
            switch (nnodes)
            {
                // Every supported count builds the same Solid; the switch only serves to reject
                // other counts.
                case 4:
                    return new Solid(gelmnt); // Tetra 4
                case 8:
                    return new Solid(gelmnt); // Cube 8
                case 10:
                    return new Solid(gelmnt); // Tetra 10
                case 20:
                    return new Solid(gelmnt); // Cube 20
                default:
                    throw new SifFileFormatException("Unsupported solid element must have 4, 8, 10, or 20 nodes.");
            }
        }
    }
}
