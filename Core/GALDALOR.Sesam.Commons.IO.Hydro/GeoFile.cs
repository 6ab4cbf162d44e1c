/*
 * Loads a panel mesh from a stream. The stream holds a four-integer header, an index pair per
 * part, the node coordinates, then four node numbers per element. Elements go to parts in sequence
 * by comparing the running element index with each part's end index. Each element becomes a quad
 * or a triangle depending on its fourth node number. All node numbers are shifted to 0-based
 * indices into Nodes.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using OBBEBEX.One.Geometry;

    public class GeoFile
    {
        public GeoFile()
        {
            this.Parts = [];
            this.Nodes = [];
        }

        public List<Point3D> Nodes { get; private set; }

        public List<GeoPart> Parts { get; private set; }

        public class GeoPart
        {
            public GeoPart()
            {
                this.TriangleIndices = [];
                this.QuadIndices = [];
            }

            public List<int> QuadIndices { get; private set; }

            public List<int> TriangleIndices { get; private set; }

            /// <summary>
            /// Indices are appended flat, four per quad, so quad k occupies QuadIndices[4k] to
            /// QuadIndices[4k+3].
            /// </summary>
            internal void AddQuad(int c1, int c2, int c3, int c4)
            {
                this.QuadIndices.Add(c1);
                this.QuadIndices.Add(c2);
                this.QuadIndices.Add(c3);
                this.QuadIndices.Add(c4);
            }

            internal void AddTriangle(int c1, int c2, int c3)
            {
                this.TriangleIndices.Add(c1);
                this.TriangleIndices.Add(c2);
                this.TriangleIndices.Add(c3);
            }
        }

        public void Load(Stream s)
        {
            using var sr = new ParsingReader(s);

            var numberOfParts = sr.ReadInt();
            var numberOfNodes = sr.ReadInt();
            var numberOfElements = sr.ReadInt();
            _ = sr.ReadInt(); // Not in use

            var startIndices = new List<int>();
            var endIndices = new List<int>();

            for (var i = 0; i < numberOfParts; i++)
            {
                startIndices.Add(sr.ReadInt());
                endIndices.Add(sr.ReadInt());
                this.Parts.Add(new GeoPart());
            }

            for (var i = 0; i < numberOfNodes; i++)
            {
                var x = sr.ReadDouble();
                var y = sr.ReadDouble();
                var z = sr.ReadDouble();

                this.Nodes.Add(new Point3D(x, y, z));
            }

            var currentPart = 0;
            var p = this.Parts[0];

            for (var i = 0; i < numberOfElements; i++)
            {
                // Moves to the next part once the 0-based element counter passes the current
                // part's end index as read. With end indices 9 and 19, elements 0 to 9 go to part
                // 0 and elements 10 to 19 go to part 1.
                if (i > endIndices[currentPart])
                {
                    currentPart++;
                    p = this.Parts[currentPart];
                }

                var c1 = sr.ReadInt() - 1; // Convert to 0-based index
                var c2 = sr.ReadInt() - 1;
                var c3 = sr.ReadInt() - 1;
                // The fourth number is taken as an absolute value before the shift. A result
                // outside 0 to numberOfNodes - 1, such as a stored 0 giving -1, turns the element
                // into a triangle of the first three nodes.
                var c4 = Math.Abs(sr.ReadInt()) - 1;

                if (c4 >= 0 && c4 < numberOfNodes)
                {
                    p.AddQuad(c1, c2, c3, c4);
                }
                else
                {
                    p.AddTriangle(c1, c2, c3);
                }
            }
        }
    }
}
