/*
 * Supplies fixed reference geometry for finite element types, then answers questions about those
 * types. For each type it gives node positions in the element's unit domain, split into a corner
 * table and a midside table that share one Id numbering.
 * GetAllNodalPointUnitDomainCoordinatesInDefinedOrder merges the two tables by Id.
 * ConvertXiEtaToAreaUnitCoordinates maps triangle points from the unit square onto the area
 * coordinates used by UnitDomainTriangle and UnitDomainTriangle2. Further switch tables give node
 * and basis-function counts and predicates that sort types by dimension, by kind and by node
 * count, and two small helpers format arrays as text and pick values out of a data array by index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.Core {
    public partial class CoreDefinitions {

        /// <summary>
        /// Maps a triangle point from the unit-domain Cartesian frame to area coordinates and keeps
        /// Id and Z. Traced on the triangle corners in
        /// GetNodalPointUnitDomainCornerNodeCoordinates: (-1,-1) gives 0.25*(1+2+1)=1 and
        /// 0.25*(1-2+1)=0, so (1,0). (1,-1) gives (0,1), and (0,1) gives (0,0). This is the corner
        /// order of UnitDomainTriangle. The ILST midsides (0,-1), (0.5,0) and (-0.5,0) map to
        /// (0.5,0.5), (0,0.5) and (0.5,0), the extra points of UnitDomainTriangle2 in the same
        /// order.
        /// </summary>
        public static Point ConvertXiEtaToAreaUnitCoordinates(Point xiEta) {
            return new Point(xiEta.Id,
                             0.25 * (1.0 - 2 * xiEta.X - xiEta.Y),
                             0.25 * (1.0 + 2 * xiEta.X - xiEta.Y),
                             xiEta.Z);
        }


        /// <summary>
        /// Returns every node of the element in ascending Id order. Corner and midside tables are
        /// merged through a SortedDictionary keyed on Id. For IQQE, corners 1,3,5,7 and midsides
        /// 2,4,6,8 come out as 1 to 8. Any exception from the type lookups, such as
        /// NotImplementedException for an unknown type, reaches the caller.
        /// </summary>
        public static List<Point> GetAllNodalPointUnitDomainCoordinatesInDefinedOrder(SesamFiniteElementType elementType) {
            var points = GetNodalPointUnitDomainCornerNodeCoordinates(elementType);

            // When this returns true, the midside table must have a case for the type, otherwise
            // GetNodalPointUnitDomainMidSideCoordinates throws NotImplementedException.
            if (GetElementHasMidsideNodes(elementType)) {
                var midsideNodes = GetNodalPointUnitDomainMidSideCoordinates(elementType);
                // Corner and midside Ids must be distinct, because SortedDictionary.Add throws
                // ArgumentException on a duplicate key. The tables keep this by numbering corners
                // and midsides alternately.
                var sortedDictionary = new SortedDictionary<int, Point>();
                foreach (var p in points) {
                    sortedDictionary.Add(p.Id, p);
                }
                foreach (var p in midsideNodes) {
                    sortedDictionary.Add(p.Id, p);
                }
                // The SortedDictionary enumerates in key order, so the list is ordered by Id no
                // matter which table a node came from.
                return sortedDictionary.Select(kvp => kvp.Value).ToList();
            } else {
                // Without midside nodes the corner list is returned exactly as the table lists it.
                return points;
            }
        }


        /// <summary>
        /// Gives corner node positions in the unit domain. Lines run over [-1,1], quadrilaterals
        /// and hexahedra over [-1,1]², and triangles use the corners (-1,-1), (1,-1) and (0,1).
        /// Each call builds a new list, so callers may change it. For quadratic types the corner
        /// Ids skip the numbers that the midside table uses.
        /// </summary>
        public static List<Point> GetNodalPointUnitDomainCornerNodeCoordinates(SesamFiniteElementType elementType) {
            switch (elementType) {
                // 1 dimensional
                case SesamFiniteElementType.TESS:           // truss element
                case SesamFiniteElementType.BEAS:           // beam element
                // Truss and beam share the two end nodes at -1 and +1 on the X axis.
                return new List<Point>() {
                   new Point(1,   -1.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // The corners take Ids 1 and 3 because Id 2 is the middle node in the midside
                // table, so the merged order is -1, 0, 1.
                case SesamFiniteElementType.BTSS:           // Parbolic truss element
                return new List<Point>() {
                   new Point(1,   -1.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    1.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // 2 dimensional membranes, discs and shells
                case SesamFiniteElementType.CSTA:           // triangle membrane element
                case SesamFiniteElementType.ILST:           // quadratic triangle membrane element
                case SesamFiniteElementType.FTRS:           // triangular membrane shell element
                case SesamFiniteElementType.SCTS:           // quadratic triangular membrane shell element
                case SesamFiniteElementType.FTAS:           // triangular disc shell element
                case SesamFiniteElementType.THTS:           // triangular shell, element
                // Linear and quadratic triangles share these three corners, and the quadratic ones
                // add midsides from the other table.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    0.0,    1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.IQQE:           // quadratic membrane element
                case SesamFiniteElementType.SCQS:           // quadratic membrane shell element
                // The Ids go counterclockwise from (-1,-1) and leave the even numbers for the edge
                // midpoints.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    1.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(5,    1.0,    1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(7,   -1.0,    1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.LQUA:           // 4-node linear membrane element
                case SesamFiniteElementType.FQUS:           // 4-node linear membrane shell element
                case SesamFiniteElementType.FQAS:           // 4-node linear shell element
                case SesamFiniteElementType.THQS:           // shell, four nodal points, linear interpolation
                // Counterclockwise corners numbered 1 to 4. UnitDomain returns this same list for
                // these four types.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    1.0,    1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,   -1.0,    1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // 3 dimensional membranes and solids
                case SesamFiniteElementType.IHEX:           // quadratic solid element
                // IHEX corners carry their Ids in the 20-node numbering, matching its midside
                // table. The merged order therefore interleaves by these numbers as given.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(5,    1.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(7,   -1.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(13,  -1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(15,   1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(17,   1.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(19,  -1.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.LHEX:           // 8-node linear solid element
                // The bottom face at Z=-1 comes first as nodes 1 to 4, then the top face at Z=+1
                // as nodes 5 to 8, in the same in-plane order.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    1.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,   -1.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(5,   -1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(6,    1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(7,    1.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(8,   -1.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.IPRI:           // quadratic solid element
                // Two triangles, at Z=-1 and Z=+1, each with the triangle corner layout. The Ids
                // are spaced to leave room for that face's midside Ids.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(5,    0.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(10,  -1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(12,   1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(14,   0.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // The bottom triangle is nodes 1 to 3 and the top triangle, directly above it, is
                // nodes 4 to 6.
                case SesamFiniteElementType.TPRI:           // 6-node linear solid element
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    0.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,   -1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(5,    1.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(6,    0.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.ITET:           // quadratic solid element
                // The base triangle lies at Z=-1 and the apex at Z=+1 sits above the base
                // centroid: ((-1+1+0)/3, (-1-1+1)/3) = (0, -1/3).
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    0.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,    0.0,   -1.0/3.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.TETR:           // 4-node linear solid element
                // The same four positions as ITET, but the apex is numbered 3 and the third base
                // corner is numbered 4.
                return new List<Point>() {
                   new Point(1,   -1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(2,    1.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(3,    0.0,   -1.0/3.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,    0.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };

                // Any type without a table, for example the 1D Hermite and linear types, ends
                // here.
                default:
                throw (new NotImplementedException("CoreDefinitions.GetNodalPointUnitDomainCoordinates -- Illegal element type -- elementType = " + elementType.ToString()));
            }
        }

        /// <summary>
        /// Gives the edge-midpoint nodes for quadratic types. Every Id falls in a gap of the
        /// matching corner table, so a merge by Id places each midpoint between its two corners.
        /// </summary>
        public static List<Point> GetNodalPointUnitDomainMidSideCoordinates(SesamFiniteElementType elementType) {
            switch (elementType) {


                case SesamFiniteElementType.BTSS:           // Parbolic truss element
                // The single middle node of the three-node line, at X=0, between corners 1 and 3.
                return new List<Point>() {
                   new Point(2,    0.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // 2 dimensional membranes, discs and shells
                case SesamFiniteElementType.ILST:           // quadratic triangle membrane element
                case SesamFiniteElementType.SCTS:           // quadratic triangular membrane shell element
                // The points are the midpoints of the three triangle edges: (0,-1) between corners
                // 1 and 2, (0.5,0) between 2 and 3, and (-0.5,0) between 3 and 1.
                return new List<Point>() {
                   new Point(4,    0.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(5,    0.5,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(6,   -0.5,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                case SesamFiniteElementType.IQQE:           // quadratic membrane element
                case SesamFiniteElementType.SCQS:           // quadratic membrane shell element
                // Midpoints of the bottom, right, top and left edges. Each takes the even Id
                // between its two corners.
                return new List<Point>() {
                   new Point(2,    0.0,   -1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,    1.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(6,    0.0,    1.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(8,   -1.0,    0.0,   0.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // 3 dimensional membranes and solids



                case SesamFiniteElementType.IPRI:           // quadratic solid element
                // The triangle edge midpoints repeated on the bottom face (Ids 2, 4, 6) and the
                // top face (Ids 11, 13, 15), fitting between IPRI corner Ids 1,3,5 and 10,12,14.
                return new List<Point>() {
                   new Point(2,    0.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,    0.5,    0.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(6,   -0.5,    0.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(11,   0.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(13,   0.5,    0.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(15,  -0.5,    0.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };



                case SesamFiniteElementType.IHEX:           // quadratic solid element
                // The quadrilateral edge midpoints repeated on the Z=-1 face (Ids 2 to 8) and the
                // Z=+1 face (Ids 14 to 20), fitting between the IHEX corner Ids.
                return new List<Point>() {
                   new Point(2,    0.0,   -1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(4,    1.0,    0.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(6,    0.0,    1.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(8,   -1.0,    0.0,  -1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(14,   0.0,   -1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(16,   1.0,    0.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(18,   0.0,    1.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                   new Point(20,  -1.0,    0.0,   1.0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // Linear types have no case here. Callers such as
                // GetAllNodalPointUnitDomainCoordinatesInDefinedOrder must only come here for
                // types that have midside nodes.
                default:
                throw (new NotImplementedException("CoreDefinitions.GetNodalPointUnitDomainMidSideCoordinates -- Illegal element type -- elementType = " + elementType.ToString()));
            }
        }


        /// <summary>
        /// Returns a list of unit-domain points for each supported type. Triangles use area
        /// coordinates with Id -1, and the other types use Cartesian coordinates with their own
        /// Ids. The per-type order is fixed here and need not match the merged corner and midside
        /// order.
        /// </summary>
        public static List<Point> UnitDomain(SesamFiniteElementType elementType) {
            switch (elementType) {
                case SesamFiniteElementType.CSTA:           // triangle membrane element
                case SesamFiniteElementType.FTRS:           // triangular membrane shell element
                case SesamFiniteElementType.FTAS:           // triangular disc shell element
                case SesamFiniteElementType.THTS:           // triangular shell, element
                // Triangles get area coordinates rather than the Cartesian corners of the corner
                // table. ConvertXiEtaToAreaUnitCoordinates links the two forms.
                return UnitDomainTriangle();

                case SesamFiniteElementType.LQUA:           // 4-node linear membrane element
                case SesamFiniteElementType.FQUS:           // 4-node linear membrane shell element
                case SesamFiniteElementType.FQAS:           // 4-node linear shell element
                case SesamFiniteElementType.THQS:           // shell, four nodal points, linear interpolation
                // Shares the corner table, so a change there also changes these points.
                return GetNodalPointUnitDomainCornerNodeCoordinates(elementType);

                case SesamFiniteElementType.ILST:           // quadratic membrane element
                case SesamFiniteElementType.SCTS:           // quadratic triangular membrane shell element
                // The six-point list: three corners, then three edge midpoints, all in area
                // coordinates.
                return UnitDomainTriangle2();

                case SesamFiniteElementType.IQQE:           // quadratic membrane element
                // IQQE has its own order here: corners counterclockwise from (1,1), then the
                // midpoints of the top, left, bottom and right edges. This is not the order of the
                // merged corner and midside tables.
                return new List<Point>() {
                    new Point (1,  1.0,  1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (2, -1.0,  1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (3, -1.0, -1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (4,  1.0, -1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (5,  0.0,  1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (6, -1.0,  0.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (7,  0.0, -1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (8,  1.0,  0.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                };

                case SesamFiniteElementType.SCQS:           // quadratic membrane shell element
                // Counterclockwise around the square from (-1,-1), with corners and midpoints
                // taking turns. This equals the Id order of the merged IQQE/SCQS corner and
                // midside tables.
                return new List<Point>() {
                    new Point (1, -1.0, -1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (2,  0.0, -1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (3,  1.0, -1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (4,  1.0,  0.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (5,  1.0,  1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (6,  0.0,  1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (7, -1.0,  1.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (8, -1.0,  0.0,  0, Point.PointType.UnitDomainCartesianCoordinates),
                };

                case SesamFiniteElementType.BTSS:           // truss element
                // Left end, middle and right end, the same order the merged BTSS tables give.
                return new List<Point>() {
                    new Point (1, -1.0, 0.0, 0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (2,  0.0, 0.0, 0, Point.PointType.UnitDomainCartesianCoordinates),
                    new Point (3,  1.0, 0.0, 0, Point.PointType.UnitDomainCartesianCoordinates),
                };


                // Solids and two-node line types have no case here and throw.
                default:
                throw (new NotImplementedException("CoreDefinitions.UnitDomain - unknown element type = " + elementType.ToString()));
            }
        }

        /// <summary>
        /// Each entry is a pair of area coordinates and carries Id -1. Because the Ids repeat,
        /// these points cannot go into an Id-keyed merge such as the SortedDictionary above. The
        /// corner order matches the images of the Cartesian triangle corners under
        /// ConvertXiEtaToAreaUnitCoordinates.
        /// </summary>
        public static List<Point> UnitDomainTriangle() {
            return new List<Point>() {
                new Point (-1, 1.0, 0.0, 0.0, Point.PointType.UnitDomainAreaCoordinates),
                new Point (-1, 0.0, 1.0, 0.0, Point.PointType.UnitDomainAreaCoordinates),
                new Point (-1, 0.0, 0.0, 0.0, Point.PointType.UnitDomainAreaCoordinates),
            };
        }

        /// <summary>
        /// Builds the quadratic triangle point set: the three corners from UnitDomainTriangle, then
        /// the three edge midpoints. The capacity of 6 matches the final count.
        /// </summary>
        public static List<Point> UnitDomainTriangle2() {
            var M = new List<Point>(6);
            M.AddRange(UnitDomainTriangle());
            // The midpoint between the first two corners, (1,0) and (0,1).
            M.Add(new Point(-1, 0.5, 0.5, 0.0, Point.PointType.UnitDomainAreaCoordinates));
            M.Add(new Point(-1, 0.0, 0.5, 0.0, Point.PointType.UnitDomainAreaCoordinates));
            M.Add(new Point(-1, 0.5, 0.0, 0.0, Point.PointType.UnitDomainAreaCoordinates));
            return M;
        }
        /// <summary>
        /// Reports, through out parameters, the node count, the basis-function count and the space
        /// dimension of a type. Types not listed, including every solid and TESS and BEAS, throw
        /// NotImplementedException, and then the out values cannot be read.
        /// </summary>
        public static void ElementNodeCountAndBasisDefinitions(SesamFiniteElementType elementType, out int NumberOfNodes, out int NumberOfBasisFunctions, out int NumberOfSpaceDimensions) {
            switch (elementType) {
                // Two nodes with four basis functions, so two functions per node.
                case SesamFiniteElementType.HermiteOneDim: // first order 1D hermite element
                NumberOfBasisFunctions = 4;
                NumberOfSpaceDimensions = 1;
                NumberOfNodes = 2;
                break;
                case SesamFiniteElementType.LinearOneDim: // first order linear element
                NumberOfBasisFunctions = 2;
                NumberOfSpaceDimensions = 1;
                NumberOfNodes = 2;
                break;
                // Three nodes on a line, one quadratic basis function per node.
                case SesamFiniteElementType.BTSS:         // second oder truss element
                NumberOfBasisFunctions = 3;
                NumberOfSpaceDimensions = 1;
                NumberOfNodes = 3;
                break;
                case SesamFiniteElementType.CSTA:         // constant strain triangles
                case SesamFiniteElementType.FTRS:         // constant strain triangles
                case SesamFiniteElementType.FTAS:         // constant strain triangles
                case SesamFiniteElementType.THTS:         // constant strain triangles
                NumberOfBasisFunctions = 3;
                NumberOfSpaceDimensions = 2;
                NumberOfNodes = 3;
                break;
                case SesamFiniteElementType.LQUA:         // 4-node linear membrane element
                case SesamFiniteElementType.FQUS:         // 4-node  membrane shell element
                case SesamFiniteElementType.FQAS:         // 4-node  shell element
                case SesamFiniteElementType.THQS:         // 4-node  shell element
                NumberOfBasisFunctions = 4;
                NumberOfSpaceDimensions = 2;
                NumberOfNodes = 4;
                break;
                case SesamFiniteElementType.ILST:         // quadratic triangle membrane element
                NumberOfBasisFunctions = 6;
                NumberOfSpaceDimensions = 2;
                NumberOfNodes = 6;
                break;
                // Same node and basis counts as ILST, but three space dimensions instead of two.
                // SCQS and IQQE differ the same way.
                case SesamFiniteElementType.SCTS:         // quadratic triangular membrane shell element
                NumberOfBasisFunctions = 6;
                NumberOfSpaceDimensions = 3;
                NumberOfNodes = 6;
                break;
                case SesamFiniteElementType.IQQE:         // quadratic quadrilateral membrane element
                NumberOfBasisFunctions = 8;
                NumberOfSpaceDimensions = 2;
                NumberOfNodes = 8;
                break;
                case SesamFiniteElementType.SCQS:         // quadratic quadrilateral membrane-shell element
                NumberOfBasisFunctions = 8;
                NumberOfSpaceDimensions = 3;
                NumberOfNodes = 8;
                break;
                default:
                throw (new NotImplementedException("CoreDefinitions.ElementNodeCountAndBasisDefinitions - unknown element type = " + elementType.ToString()));
            }
        }

        /// <summary>
        /// True for TESS, BEAS, BTSP and BTSS. Is1DElementBeam and Is1DElementTruss split this set
        /// between them with no overlap.
        /// </summary>
        public static bool Is1DElement (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.TESS ||
                elementType == SesamFiniteElementType.BEAS ||
                elementType == SesamFiniteElementType.BTSP ||
                elementType == SesamFiniteElementType.BTSS) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// BTSS and BTSP count as beams here, so only TESS is left for the truss check.
        /// </summary>
        public static bool Is1DElementBeam (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.BEAS ||
                elementType == SesamFiniteElementType.BTSP ||
                elementType == SesamFiniteElementType.BTSS) {
                return true;
            }
            return false;
        }

        public static bool Is1DElementTruss (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.TESS) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The twelve types listed are split with no overlap between Is2DElementMembrane (CSTA,
        /// ILST, IQQE, LQUA) and Is2DElementShell (the other eight).
        /// </summary>
        public static bool Is2DElement (SesamFiniteElementType elementType) {
            switch (elementType) {
                case SesamFiniteElementType.CSTA:
                case SesamFiniteElementType.ILST:
                case SesamFiniteElementType.IQQE:
                case SesamFiniteElementType.LQUA:
                case SesamFiniteElementType.FQUS:
                case SesamFiniteElementType.FTRS:
                case SesamFiniteElementType.SCTS:
                case SesamFiniteElementType.SCQS:
                case SesamFiniteElementType.FTAS:
                case SesamFiniteElementType.FQAS:
                case SesamFiniteElementType.THTS:
                case SesamFiniteElementType.THQS:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each of the four node-count checks matches a single type, so this is true for CSTA,
        /// LQUA, ILST and IQQE only.
        /// </summary>
        public static bool Is2DElementMembrane (SesamFiniteElementType elementType) {
            return
               Is3NodedMembrane(elementType) ||
               Is4NodedMembrane(elementType) ||
               Is6NodedMembrane(elementType) ||
               Is8NodedMembrane(elementType);
        }


        /// <summary>
        /// Covers the eight non-membrane 2D types. The shell node-count checks below (3, 4, 6 and 8
        /// nodes) split exactly these eight.
        /// </summary>
        public static bool Is2DElementShell (SesamFiniteElementType elementType) {
            switch (elementType) {
                case SesamFiniteElementType.FQUS:   // 4-node linear membrane shell element
                case SesamFiniteElementType.FTRS:   // triangular membrane shell element
                case SesamFiniteElementType.SCTS:   // quadratic triangular membrane shell element
                case SesamFiniteElementType.SCQS:   // quadratic quadrangular element
                case SesamFiniteElementType.FTAS:   // triangular disc shell element
                case SesamFiniteElementType.FQAS:   // 4-node linear quadratic element
                case SesamFiniteElementType.THTS:   // triangular shell, element
                case SesamFiniteElementType.THQS:   // shell, four nodal points, linear interpolation
                return true;
            }
            return false;
        }

        /// <summary>
        /// A subset of the Is2DElementShell types: SCTS, SCQS, FTAS and FQAS.
        /// </summary>
        public static bool Is2DElementThickShell (SesamFiniteElementType elementType) {
            switch (elementType) {
                case SesamFiniteElementType.SCTS:   // quadratic triangular membrane shell element
                case SesamFiniteElementType.SCQS:   // quadratic membrane shell element
                case SesamFiniteElementType.FTAS:   // triangular disc shell element
                case SesamFiniteElementType.FQAS:   // 4-node linear quadratic element
                return true;
            }
            return false;
        }



        /// <summary>
        /// The six solid types. Each of the solid node-count checks below matches exactly one of
        /// them.
        /// </summary>
        public static bool Is3DElement (SesamFiniteElementType elementType) {
            switch (elementType) {
                case SesamFiniteElementType.IHEX:   // Quadratic solid element with 20 nodal points
                case SesamFiniteElementType.LHEX:   // 8-node linear solid element
                case SesamFiniteElementType.IPRI:   // Quadratic solid element with 15 nodal points
                case SesamFiniteElementType.TPRI:   // 6-node linear solid element
                case SesamFiniteElementType.ITET:   // Quadratic solid element with 10 nodal points
                case SesamFiniteElementType.TETR:   // 4-node solid element
                return true;
            }
            return false;
        }




        /// <summary>
        /// The three-node triangle shells. Together with the 4, 6 and 8 node checks this covers
        /// every type Is2DElementShell accepts.
        /// </summary>
        public static bool Is3NodedShell (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.FTRS ||
                elementType == SesamFiniteElementType.FTAS ||
                elementType == SesamFiniteElementType.THTS) {
                return true;
            }
            return false;
        }


        public static bool Is4NodedShell (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.FQUS ||
                elementType == SesamFiniteElementType.FQAS ||
                elementType == SesamFiniteElementType.THQS) {
                return true;
            }
            return false;
        }



        public static bool Is6NodedShell (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.SCTS) {
                return true;
            }
            return false;
        }


        public static bool Is8NodedShell (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.SCQS) {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Each node-count membrane check matches exactly one type, and Is2DElementMembrane
        /// combines all four.
        /// </summary>
        public static bool Is3NodedMembrane (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.CSTA) {
                return true;
            }
            return false;
        }


        public static bool Is4NodedMembrane (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.LQUA) {
                return true;
            }
            return false;
        }



        public static bool Is6NodedMembrane (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.ILST) {
                return true;
            }
            return false;
        }


        public static bool Is8NodedMembrane (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.IQQE) {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Each solid node-count check matches exactly one of the six Is3DElement types.
        /// </summary>
        public static bool Is4NodedSolid (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.TETR) {
                return true;
            }
            return false;
        }


        public static bool Is6NodedSolid (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.TPRI) {
                return true;
            }
            return false;
        }


        public static bool Is8NodedSolid (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.LHEX) {
                return true;
            }
            return false;
        }



        public static bool Is10NodedSolid (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.ITET) {
                return true;
            }
            return false;
        }


        public static bool Is15NodedSolid (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.IPRI) {
                return true;
            }
            return false;
        }


        public static bool Is20NodedSolid (SesamFiniteElementType elementType) {
            if (elementType == SesamFiniteElementType.IHEX) {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Builds one text line of the form name = [ v1, v2 ] followed by Environment.NewLine. The
        /// name is right-padded to 8 characters, and each value is left-padded to 16 and formatted
        /// with InvariantCulture. For doubles 1.5 and -2 with name "x", the result is "x        = [
        /// 1.50000000E+00,  -2.00000000E+00 ]". An empty collection gives "x        = [ ]".
        /// </summary>
        public static string GetString<T>(string name, IReadOnlyCollection<T> t) {
            var s = name.PadRight(8) + " = [";
            int i = 0;
            // The test looks only at the type argument T, so float and double get scientific
            // notation with eight decimals, and every other T goes to the "0" format branch.
            if (typeof(T) == typeof(Single) || typeof(T) == typeof(Double)) {   // double and single format
                foreach (var ti in t) {
                    s += String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", ti).PadLeft(16);
                    // i counts the values written so far, so the comma goes after every value
                    // except the last one, at position Count-1.
                    if (i++ < (t.Count - 1)) {
                        s = s + ", ";
                    }
                }
            } else {                                                    // integer format
                foreach (var ti in t) {
                    // The custom "0" format prints whole numbers without a decimal part and rounds
                    // any fractional value.
                    s += String.Format(CultureInfo.InvariantCulture, "{0:0}", ti).PadLeft(16);
                    if (i++ < (t.Count - 1)) {
                        s = s + ", ";
                    }
                }
            }
            s += " ]" + Environment.NewLine;
            return s;

        }
        /// <summary>
        /// Fills a three-slot result from a data array. Entry i of indexToIndexInfo is either -1,
        /// which leaves slot i at -1, or an index into data. For data {7.0, 3.9, 5.0} and map {2,
        /// -1, 1} the result is {5, -1, 3}.
        /// </summary>
        public static int[] GetIndexInfo(double[] data, int[] indexToIndexInfo) {
            // -1 marks a slot that received no value, both for -1 map entries and for slots past
            // the end of a shorter map.
            var indexInfo = new int[] { -1, -1, -1 };
            for (int i = 0; i < indexToIndexInfo.Length; i++) {
                // The map may have at most three entries that are not -1 in positions 0 to 2; a
                // value at a higher position makes the write to indexInfo throw
                // IndexOutOfRangeException.
                if (indexToIndexInfo[i] != -1) {
                    // The cast to int cuts off the fraction toward zero, so 3.9 becomes 3 and -3.9
                    // becomes -3.
                    indexInfo[i] = (int)data[indexToIndexInfo[i]];
                }
            }

            return indexInfo;
        }



    }

}
