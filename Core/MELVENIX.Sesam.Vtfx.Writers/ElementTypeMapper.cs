using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Vtfx.Writers;

/// <summary>
/// Reorders element node lists from the source numbering into the VTF node order for quadratic
/// element types.
/// </summary>
public class ElementTypeMapper
{
        /// <summary>
        /// Here we map individual element node topology to VTF format
        /// This method swaps values of nodes in a given array based on the specified element type.
        /// </summary>
        /// <param name="type">The type of element that determines how nodes should be swapped.</param>
        /// <param name="nodesArr">The array of nodes to modify.</param>
        /// <param name="shift">The shift value to adjust the index of the nodes.</param>
        public void MapNodes(ElementBlock.ElementType type, IntArr nodesArr, int shift = 0)
        {
            switch (type)
            {
                case ElementBlock.ElementType.BEAMS_3:
                    SwapValues(nodesArr, shift, new Dictionary<int, int> { { 2, 3 }, { 3, 2 } });
                    break;
                case ElementBlock.ElementType.HEXAHEDRONS_20:
                    SwapValues(nodesArr, shift, new Dictionary<int, int> { { 2, 9 }, { 3, 2 }, { 4, 10 }, { 5, 3 }, { 6, 11 }, { 7, 4 }, { 8, 12 }, { 9, 17 }, { 10, 18 }, { 11, 19 }, { 12, 20 }, { 13, 5 }, { 14, 13 }, { 15, 6 }, { 16, 14 }, { 17, 7 }, { 18, 15 }, { 19, 8 }, { 20, 16 } });
                    break;
                case ElementBlock.ElementType.PENTAHEDRONS_15:
                    SwapValues(nodesArr, shift, new Dictionary<int, int> { { 2, 7 }, { 3, 2 }, { 4, 8 }, { 5, 3 }, { 6, 9 }, { 7, 13 }, { 8, 14 }, { 9, 15 }, { 10, 4 }, { 11, 10 }, { 12, 5 }, { 13, 11 }, { 14, 6 }, { 15, 12 } });
                    break;
                case ElementBlock.ElementType.QUADS_8:
                    SwapValues(nodesArr, shift, new Dictionary<int, int> { { 2, 5 }, { 3, 2 }, { 4, 6 }, { 5, 3 }, { 6, 7 }, { 7, 4 } });
                    break;
                case ElementBlock.ElementType.TETRAHEDRONS_10:
                    SwapValues(nodesArr, shift, new Dictionary<int, int> { { 2, 5 }, { 3, 2 }, { 4, 6 }, { 5, 3 }, { 6, 7 }, { 7, 8 }, { 8, 9 }, { 9, 10 }, { 10, 4 } });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Swaps the values in the specified array based on the provided dictionary and shift value.
        /// </summary>
        /// <param name="arr">The array in which values will be swapped.</param>
        /// <param name="shift">The shift value to apply to the indices.</param>
        /// <param name="swapMap">A dictionary containing the mappings of indices to swap.</param>
        private static void SwapValues(IntArr arr, int shift, IDictionary<int, int> swapMap)
        {
            // Reads come from a copy, so values already moved are never read back as sources. For
            // example, with map {2→3, 3→2}, nodes [a,b,c] become [a,c,b].
            var copy = new IntArr(arr);
            foreach (var index in swapMap.Keys)
            {
                var destination = swapMap[index] - 1;
                arr[destination + shift] = copy[index - 1 + shift];
            }
        }
    }
