/*
 * Buckets elements into a uniform 3D grid of cells by the centre of their bounding boxes, inside
 * the bounds given to SetElements. QueryNearest measures every element with MeasureDistance and
 * yields all of them sorted by distance, with ties in input order. SetElements must run first,
 * since it fills the elements array QueryNearest reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class UniformGrid3 : INearestGrid3
    {
        private readonly int gridResolution;
        private List<INearestGrid3Element>[] gridCells;
        private INearestGrid3Element[] elements;
        private Rect3D bounds;
        private double cellSizeX = 0.0;
        private double cellSizeY = 0.0;
        private double cellSizeZ = 0.0;
        private int gridCountX = 0;
        private int gridCountY = 0;
        private int gridCountZ = 0;

        public UniformGrid3(int gridResolution = 10)
        {
            this.gridResolution = gridResolution;
        }

        /// <summary>
        /// Cell size per axis is the extent divided by gridResolution, and the cell count is the
        /// extent over that size rounded up. Width 20 with resolution 10 gives size 2 and 10 cells.
        /// </summary>
        public void SetElements(IEnumerable<INearestGrid3Element> elementsToIndex, Rect3D boundsHint)
        {
            this.elements = elementsToIndex.ToArray();
            this.bounds = boundsHint;
            // A zero extent gives a cell size of 0. That axis then gets a single cell.
            this.cellSizeX = boundsHint.Width / gridResolution;
            this.cellSizeY = boundsHint.Height / gridResolution;
            this.cellSizeZ = boundsHint.Depth / gridResolution;
            this.gridCountX = this.cellSizeX > 0 ? (int)Math.Ceiling(boundsHint.Width / this.cellSizeX) : 1;
            this.gridCountY = this.cellSizeY > 0 ? (int)Math.Ceiling(boundsHint.Height / this.cellSizeY) : 1;
            this.gridCountZ = this.cellSizeZ > 0 ? (int)Math.Ceiling(boundsHint.Depth / this.cellSizeZ) : 1;

            // One list per cell in a flat array, with X varying fastest, then Y, then Z.
            gridCells = new List<INearestGrid3Element>[this.gridCountX * this.gridCountY * this.gridCountZ];

            for (var i = 0; i < this.gridCells.Length; ++i)
            {
                this.gridCells[i] = new List<INearestGrid3Element>();
            }

            for (var i = 0; i < elements.Length; ++i)
            {
                var boundBoxCenter = elements[i].GetBoundingBoxCenter();
                this.gridCells[GetLinearCellIndex(
                    UniformGrid3.GetCellIndex(boundBoxCenter.X, boundsHint.Min.X, cellSizeX, gridCountX),
                    UniformGrid3.GetCellIndex(boundBoxCenter.Y, boundsHint.Min.Y, cellSizeY, gridCountY),
                    UniformGrid3.GetCellIndex(boundBoxCenter.Z, boundsHint.Min.Z, cellSizeZ, gridCountZ))]
                    .Add(elements[i]);
            }
        }

        /// <summary>
        /// Each call measures all elements again, and the sort runs on the first MoveNext.
        /// </summary>
        public IEnumerable<INearestGrid3Element> QueryNearest(Point3D queryPoint)
        {
            // Iterate over all elements ordered by their distance to the query point.
            foreach (var element in this.elements
                .Select(e => (Element: e, Distance: e.MeasureDistance(queryPoint)))
                .Select((item, index) => (item.Element, item.Distance, Index: index))
                .OrderBy(item => item.Distance)
                .ThenBy(item => item.Index)) // Create deterministic behavior in case of equal distance
            {
                yield return element.Element;
            }
        }

        /// <summary>
        /// The offset from the minimum is divided by the cell size, truncated and capped at the
        /// last cell, so a centre on the upper face stays in range. With minimum 0, size 2 and 10
        /// cells, coordinate 20 gives 10, which is capped to 9.
        /// </summary>
        static int GetCellIndex(double coordinateVal, double boundsMin, double cellSize, int gridCount)
        {
            coordinateVal -= boundsMin;
            var idx = cellSize > 0 ? (int)(coordinateVal / cellSize) : 0;
            return Math.Min(idx, gridCount - 1);
        }

        /// <summary>
        /// With counts of 10 by 10, (x, y, z) = (2, 1, 3) maps to 3*100 + 1*10 + 2 = 312.
        /// </summary>
        int GetLinearCellIndex(int x, int y, int z)
        {
            return z * this.gridCountX * this.gridCountY + y * this.gridCountX + x;
        }
    }
}
