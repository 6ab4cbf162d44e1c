/*
 * Picks candidate reference points for one level from the elements found at that level.
 * UlsLevelElement carries an element's internal id, type, dissection kind and axis side, plus its
 * node points with a matching delta for each node at the same index.
 * GetCandidateReferencePointData keeps a node only if currentLevelNodes maps its id to the current
 * level, then applies a rule for each dissection kind. It returns the points and their deltas as
 * parallel lists. Nodes of plainly dissected elements go to a separate pair of lists, which
 * replaces all other candidates whenever any such element is present.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public readonly struct UlsLevelElement
    {
        /// <summary>
        /// The lists are stored by reference, so later changes to them show through the struct.
        /// </summary>
        public UlsLevelElement(int elementId, CoreDefinitions.SesamFiniteElementType elementType
                             , UlsThisModelEnums.UlsElementDissection elementConnection
                             , UlsThisModelEnums.UlsAxisSide axisSide
                             , List<Point> elementNodePoints, List<Point> elementNodeDelta)
        {
            InternalElementId = elementId;
            ElementType = elementType;
            ElementConnection = elementConnection;
            AxisSide = axisSide;
            ElementNodePoints = elementNodePoints;
            ElementNodeDelta = elementNodeDelta;
        }

        public int InternalElementId { get; }

        public CoreDefinitions.SesamFiniteElementType ElementType { get; }

        public UlsThisModelEnums.UlsElementDissection ElementConnection { get; }

        public UlsThisModelEnums.UlsAxisSide AxisSide { get; }

        public List<Point> ElementNodePoints { get; }

        /// <summary>
        /// Read at the same index as ElementNodePoints, so it must be at least as long; otherwise
        /// the indexing in GetCandidateReferencePointData throws.
        /// </summary>
        public List<Point> ElementNodeDelta { get; }
    }


    /// <summary>
    /// UlsLevelElementAlgorithms
    /// </summary>
    public static class UlsLevelElementAlgorithms
    {
        /// <summary>
        /// GetCandidateReferencePointData
        /// </summary>
        /// <param name="currentLevel"></param>
        /// <param name="currentLevelElements"></param>
        /// <param name="currentLevelNodes"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static (List<Point> pointList, List<Point> deltaList) GetCandidateReferencePointData(
            int currentLevel, List<UlsLevelElement> currentLevelElements
          , SortedDictionary<int, (int, Point)> currentLevelNodes, double tolerance)
        {
            // refPointList and refDeltaList collect candidates from connected elements, and the
            // keep lists collect nodes of Dissected elements. Points and deltas are always added
            // in pairs, so each pair of lists stays aligned by index.
            var refPointList = new List<Point>();
            var refDeltaList = new List<Point>();

            var refPointKeepList = new List<Point>();
            var refDeltaKeepList = new List<Point>();

            // Only its count is used, to decide which pair of lists is returned.
            var dissectedElementIds = new List<int>();

            foreach (UlsLevelElement levelElement in currentLevelElements)
            {
                switch (levelElement.ElementConnection)
                {
                    case UlsThisModelEnums.UlsElementDissection.Dissected:
                    {
                        dissectedElementIds.Add(levelElement.InternalElementId);

                        for (int i = 0; i < levelElement.ElementNodePoints.Count; i++)
                        {
                            var point = levelElement.ElementNodePoints[i];

                            // A node counts only when currentLevelNodes knows its id and its
                            // level, the first tuple item, equals currentLevel. A node shared by
                            // several elements is added once per element, since nothing removes
                            // duplicates.
                            if (currentLevelNodes.TryGetValue(point.Id, out var value))
                            {
                                if (value.Item1 == currentLevel)
                                {
                                    refPointKeepList.Add(point);
                                    refDeltaKeepList.Add(levelElement.ElementNodeDelta[i]);
                                }
                            }
                        }
                    }
                        break;
                    case UlsThisModelEnums.UlsElementDissection.DissectedAndConnectedToNode:
                    {
                        // Every node on the level is a candidate here, with no delta test.
                        for (int i = 0; i < levelElement.ElementNodePoints.Count; i++)
                        {
                            var point = levelElement.ElementNodePoints[i];

                            if (currentLevelNodes.TryGetValue(point.Id, out var value))
                            {
                                if (value.Item1 == currentLevel)
                                {
                                    refPointList.Add(point);
                                    refDeltaList.Add(levelElement.ElementNodeDelta[i]);
                                }
                            }
                        }
                    }
                        break;
                    case UlsThisModelEnums.UlsElementDissection.DissectedThroughDiagonal:
                        // No candidate
                        break;
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheLeftAt1Node:
                    {
                        for (int i = 0; i < levelElement.ElementNodePoints.Count; i++)
                        {
                            var point = levelElement.ElementNodePoints[i];

                            if (currentLevelNodes.TryGetValue(point.Id, out var value))
                            {
                                if (value.Item1 == currentLevel)
                                {
                                    // Left-connected elements accept a node only when its delta X
                                    // lies in [-tolerance, 0]. Example: with tolerance 0.01, X =
                                    // -0.004 is kept and X = 0.02 is not.
                                    if (-tolerance <= levelElement.ElementNodeDelta[i].X &&
                                        levelElement.ElementNodeDelta[i].X <= 0.0)
                                    {
                                        refPointList.Add(point);
                                        refDeltaList.Add(levelElement.ElementNodeDelta[i]);
                                    }
                                }
                            }
                        }
                    }
                        break;
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheLeftAt2Nodes:
                    {
                        for (int i = 0; i < levelElement.ElementNodePoints.Count; i++)
                        {
                            var point = levelElement.ElementNodePoints[i];

                            if (currentLevelNodes.TryGetValue(point.Id, out var value))
                            {
                                if (value.Item1 == currentLevel)
                                {
                                    if (-tolerance <= levelElement.ElementNodeDelta[i].X &&
                                        levelElement.ElementNodeDelta[i].X <= 0.0)
                                    {
                                        refPointList.Add(point);
                                        refDeltaList.Add(levelElement.ElementNodeDelta[i]);
                                    }
                                }
                            }
                        }
                    }
                        break;
                    // A one-node right connection yields no candidates; only the two-node case
                    // below does.
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheRightAt1Node:
                        // No candidate
                        break;
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheRightAt2Nodes:
                    {
                        for (int i = 0; i < levelElement.ElementNodePoints.Count; i++)
                        {
                            var point = levelElement.ElementNodePoints[i];

                            if (currentLevelNodes.TryGetValue(point.Id, out var value))
                            {
                                if (value.Item1 == currentLevel)
                                {
                                    // Mirror of the left test: delta X must lie in [0, tolerance].
                                    // A node with X = 0 passes both the left and the right tests.
                                    if (0.0 <= levelElement.ElementNodeDelta[i].X &&
                                        levelElement.ElementNodeDelta[i].X <= tolerance)
                                    {
                                        refPointList.Add(point);
                                        refDeltaList.Add(levelElement.ElementNodeDelta[i]);
                                    }
                                }
                            }
                        }
                    }
                        break;
                    default:
                        // Any dissection value not handled above throws NotImplementedException.
                        throw new System.NotImplementedException(
                            "UlsLevelElementAlgorithms.GetCandidateReferencePointData -- Connection Not defined: " +
                            levelElement.ElementConnection.ToString());
                }
            }

            // Any Dissected element makes the keep lists win. This holds even when none of its
            // nodes were on the level; both returned lists are then empty, and the connected
            // candidates are dropped.
            if (dissectedElementIds.Count > 0)
            {
                return (refPointKeepList, refDeltaKeepList);
            }
            else
            {
                return (refPointList, refDeltaList);
            }
        }
    }
}
