// Stand-in for ACadSharp's entities and layers: the ones 033 reads, with the members it uses.
using CSMath;

namespace ACadSharp.Tables
{
    public class Layer(string name)
    {
        public string Name { get; } = name;
    }
}

namespace ACadSharp.Entities
{
    using ACadSharp.Tables;

    public abstract class Entity
    {
        /// <summary>
        /// The setters here are internal; in ACadSharp an entity's layer and points can be set by
        /// callers.
        /// </summary>
        public Layer Layer { get; internal set; } = new Layer("0");

        public ulong Handle { get; internal set; }

        /// <summary>The extrusion direction (group codes 210, 220, 230).</summary>
        public XYZ Normal { get; internal set; } = new XYZ(0, 0, 1);
    }

    public class Line : Entity
    {
        public XYZ StartPoint { get; internal set; }

        public XYZ EndPoint { get; internal set; }
    }

    public class LwPolyline : Entity
    {
        public double Elevation { get; internal set; }

        public List<Vertex> Vertices { get; } = [];

        public class Vertex(XY location)
        {
            public XY Location { get; } = location;
        }
    }

    public class Vertex2D(XYZ location)
    {
        public XYZ Location { get; } = location;
    }

    public class Vertex3D(XYZ location)
    {
        public XYZ Location { get; } = location;
    }

    public class Polyline2D : Entity
    {
        public double Elevation { get; internal set; }

        public List<Vertex2D> Vertices { get; } = [];
    }

    public class Polyline3D : Entity
    {
        public List<Vertex3D> Vertices { get; } = [];
    }
}
