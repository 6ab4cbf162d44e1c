/*
 * Sorts mesh points into a coarse 3D grid for spatial lookup. ComputeTheGeometricExtremes finds
 * the bounding minima and maxima of a point set. ComputeTheGeometricSearchBox takes extremes that
 * cover the same points, splits each axis range into three equal cells, and maps every point to an
 * integer (x, y, z) cell key that lists the point numbers. ComputeTheElementCentreCoordinates
 * averages each element's nodal coordinates into a Point keyed by element number. All the methods
 * shown are static, even though the factory returns an IGeoBoxSort instance.
 */
using MELVENIX.Sesam.Sif.FiniteElement.Helper;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public static class GeoBoxSortFactory
    {
        public static IGeoBoxSort Create()
        {
            return new GeoBoxSort();
        }
    }
    public class GeoBoxSort : IGeoBoxSort
    {
        /// <summary>
        /// Sums the X, Y and Z of each element's NodeCoordinates and divides by NumberOfNodes to
        /// get the centroid. For example, nodes (0,0,0), (2,0,0), (2,2,0) and (0,2,0) give (1,1,0).
        /// Both the key and the Point Id are the element number, and results come out in ascending
        /// element order.
        /// </summary>
        public static SortedDictionary<int, Point> ComputeTheElementCentreCoordinates(SortedDictionary<int, ISesamCoreElement> listOfSesamCoreElements)
        {
            SortedDictionary<int, Point> elementCentreCoordinates = new();
            // Compute element centre in X-, Y- and Z-directions
            foreach (KeyValuePair<int, ISesamCoreElement> ele in listOfSesamCoreElements)
            {
                double centreCoordinateAverage = 0;
                double centreCoordinate = 0;
                double elementCoodinateAverageX = 0;
                double elementCoodinateAverageY = 0;
                double elementCoodinateAverageZ = 0;
                foreach (Point nodalCoordinates in ele.Value.NodeCoordinates)
                {
                    centreCoordinate = nodalCoordinates.X;
                    elementCoodinateAverageX = elementCoodinateAverageX + centreCoordinate;
                    centreCoordinate = nodalCoordinates.Y;
                    elementCoodinateAverageY = elementCoodinateAverageY + centreCoordinate;
                    centreCoordinate = nodalCoordinates.Z;
                    elementCoodinateAverageZ = elementCoodinateAverageZ + centreCoordinate;
                }
                // With one node the sum is already that node's position, so no division is needed.
                // An element with NumberOfNodes zero also lands here and keeps the plain sum,
                // which is (0,0,0) if it lists no coordinates, instead of dividing by zero.
                if (ele.Value.NumberOfNodes > 1)
                {
                    // The divisor is NumberOfNodes, not the number of points summed above, so the
                    // two must agree for this to be a true average.
                    centreCoordinateAverage = ele.Value.NumberOfNodes;
                    elementCentreCoordinates.Add(ele.Key,
                      new Point(ele.Key, elementCoodinateAverageX / centreCoordinateAverage, elementCoodinateAverageY / centreCoordinateAverage, elementCoodinateAverageZ / centreCoordinateAverage));
                }
                else
                {
                    elementCentreCoordinates.Add(ele.Key,
                      new Point(ele.Key, elementCoodinateAverageX, elementCoodinateAverageY, elementCoodinateAverageZ));
                }
            }
            return elementCentreCoordinates;
        }
        /// <summary>
        /// Each key comes from rounding (coordinate − minimum) / cell size to the nearest integer,
        /// so each axis gives keys 0 to 3 and the cells are centred on multiples of the cell size.
        /// Example: MinX 0 and DiffX 9 give dimX 3; X = 4 gives 1.33, so key 1, and X = 9 gives key
        /// 3.
        /// </summary>
        public static SortedDictionary<ISifIndex, List<int>> ComputeTheGeometricSearchBox(IGeometricExtremes geometricExtremes, List<Point> listOfNodes)
        {
            double numberOfBoxDim = 3;
            double dimX = GetCellDimension(geometricExtremes.DiffX, numberOfBoxDim);
            double dimY = GetCellDimension(geometricExtremes.DiffY, numberOfBoxDim);
            double dimZ = GetCellDimension(geometricExtremes.DiffZ, numberOfBoxDim);
            SortedDictionary<int, List<int>> x = new();
            SortedDictionary<int, List<int>> y = new();
            SortedDictionary<int, List<int>> z = new();
            SortedDictionary<ISifIndex, List<int>> boxOfNodes = new();
            // Points are taken in list order, so each cell keeps the input order, and a point
            // listed twice appears twice.
            foreach (Point p in listOfNodes)
            {
                AddCoordinate(p.Id, p.X, geometricExtremes.MinX, dimX, x);
                AddCoordinate(p.Id, p.Y, geometricExtremes.MinY, dimY, y);
                AddCoordinate(p.Id, p.Z, geometricExtremes.MinZ, dimZ, z);
                AddTriplet(p, geometricExtremes, boxOfNodes, dimX, dimY, dimZ);
            }
            return boxOfNodes;
        }

        /// <summary>
        /// Same bucketing as the list overload, keyed by the dictionary's node numbers.
        /// </summary>
        public static SortedDictionary<ISifIndex, List<int>> ComputeTheGeometricSearchBox(IGeometricExtremes geometricExtremes, SortedDictionary<int, Point> listOfNodes)
        {
            double numberOfBoxDim = 3;
            double dimX = GetCellDimension(geometricExtremes.DiffX, numberOfBoxDim);
            double dimY = GetCellDimension(geometricExtremes.DiffY, numberOfBoxDim);
            double dimZ = GetCellDimension(geometricExtremes.DiffZ, numberOfBoxDim);
            SortedDictionary<int, List<int>> x = new();
            SortedDictionary<int, List<int>> y = new();
            SortedDictionary<int, List<int>> z = new();
            SortedDictionary<ISifIndex, List<int>> boxOfNodes = new();
            // The dictionary key, not Point.Id, is stored as the point number, and keys are
            // visited in ascending order, so each cell list is sorted.
            foreach (KeyValuePair<int, Point> p in listOfNodes)
            {
                AddCoordinate(p.Key, p.Value.X, geometricExtremes.MinX, dimX, x);
                AddCoordinate(p.Key, p.Value.Y, geometricExtremes.MinY, dimY, y);
                AddCoordinate(p.Key, p.Value.Z, geometricExtremes.MinZ, dimZ, z);
                AddTriplet(p, geometricExtremes, boxOfNodes, dimX, dimY, dimZ);
            }
            return boxOfNodes;
        }

        /// <summary>
        /// Seeds the bounds from the first point rather than from 0, so the origin is not wrongly
        /// included in the range. An empty list leaves all six values at 0.
        /// </summary>
        public static IGeometricExtremes ComputeTheGeometricExtremes(List<Point> listOfNodes)
        {
            double xMin = 0;
            double yMin = 0;
            double zMin = 0;
            double xMax = 0;
            double yMax = 0;
            double zMax = 0;
            bool firstRound = true;
            foreach (Point p in listOfNodes)
            {
                if (firstRound)
                {
                    xMin = p.X;
                    yMin = p.Y;
                    zMin = p.Z;
                    xMax = p.X;
                    yMax = p.Y;
                    zMax = p.Z;
                    firstRound = false;
                }
                else
                {
                    xMin = Math.Min(p.X, xMin);
                    yMin = Math.Min(p.Y, yMin);
                    zMin = Math.Min(p.Z, zMin);
                    xMax = Math.Max(p.X, xMax);
                    yMax = Math.Max(p.Y, yMax);
                    zMax = Math.Max(p.Z, zMax);
                }
            }
            return GeometricExtremesFactory.Create(xMin, yMin, zMin, xMax, yMax, zMax);
        }

        public static IGeometricExtremes ComputeTheGeometricExtremes(SortedDictionary<int, Point> listOfNodes)
        {
            // Keys play no part in the extremes; only the point values are passed on.
            return ComputeTheGeometricExtremes(listOfNodes.Select(kvp => kvp.Value).ToList());
        }

        /// <summary>
        /// A range of 1e-6 or less, such as a flat model on this axis, or a negative range, is
        /// replaced by 1. Without this, 0/0 would give NaN and Convert.ToInt32 would throw. With
        /// the value 1, every point on that axis gets key 0.
        /// </summary>
        private static double GetCellDimension(double diff, double numberOfBoxDim)
        {
            double dim = diff / numberOfBoxDim;
            if (dim <= 0.000001)
            {
                dim = 1;
            }
            return dim;
        }
        private static void AddTriplet(Point node, IGeometricExtremes geometricExtremes, SortedDictionary<ISifIndex, List<int>> box, double dimX, double dimY, double dimZ)
        {
            // Convert.ToInt32 rounds halves to even, so ratios 1.5 and 2.5 both give key 2. A
            // point below the minimum gives a negative key.
            int indexX = Convert.ToInt32((node.X - geometricExtremes.MinX) / dimX);
            int indexY = Convert.ToInt32((node.Y - geometricExtremes.MinY) / dimY);
            int indexZ = Convert.ToInt32((node.Z - geometricExtremes.MinZ) / dimZ);
            ISifIndex triplet = SifIndexFactory.Create(indexX, indexY, indexZ);
            // The list is created the first time a triplet is seen and then reused, so each
            // triplet key owns one growing list.
            if (!box.TryGetValue(triplet, out List<int>? nodes))
            {
                nodes = new List<int>();
                box.Add(triplet, nodes);
            }
            nodes.Add(node.Id);
        }

        private static void AddTriplet(KeyValuePair<int, Point> node, IGeometricExtremes geometricExtremes, SortedDictionary<ISifIndex, List<int>> box, double dimX, double dimY, double dimZ)
        {
            int indexX = Convert.ToInt32((node.Value.X - geometricExtremes.MinX) / dimX);
            int indexY = Convert.ToInt32((node.Value.Y - geometricExtremes.MinY) / dimY);
            int indexZ = Convert.ToInt32((node.Value.Z - geometricExtremes.MinZ) / dimZ);
            ISifIndex triplet = SifIndexFactory.Create(indexX, indexY, indexZ);
            if (!box.TryGetValue(triplet, out List<int>? nodes))
            {
                nodes = new List<int>();
                box.Add(triplet, nodes);
            }
            nodes.Add(node.Key);
        }

        private static void AddCoordinate(int nodeNumber, double coordinateValue, double minCoordinateValue, double dimension, SortedDictionary<int, List<int>> box)
        {
            int index = Convert.ToInt32((coordinateValue - minCoordinateValue) / dimension);
            if (!box.TryGetValue(index, out List<int>? nodes))
            {
                nodes = new List<int>();
                box.Add(index, nodes);
            }
            nodes.Add(nodeNumber);
        }
    }
}
