// Stand-in for ACadSharp's DXF reader, written from 033's calls: reads the ENTITIES section of an ASCII DXF file
// (group code / value line pairs) into lines, lightweight polylines and 2D/3D polylines (POLYLINE with its
// VERTEX entities up to SEQEND). Other entities are not kept.
using System.Globalization;
using ACadSharp.Entities;
using ACadSharp.Tables;
using CSMath;

namespace ACadSharp
{
    public class CadDocument
    {
        public List<Entity> Entities { get; } = [];
    }
}

namespace ACadSharp.IO
{
    public enum NotificationType
    {
        NotImplemented = -1,
        None = 0,
        Warning = 1,
        Error = 2,
    }

    public class NotificationEventArgs(string message, NotificationType notificationType) : EventArgs
    {
        public string Message { get; } = message;

        public NotificationType NotificationType { get; } = notificationType;
    }

    public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);

    public class DxfReaderConfiguration
    {
        /// <summary>
        /// This stub never reads this setting or KeepUnknownEntities and drops unknown objects and
        /// entities either way, while ACadSharp's reader keeps them as unknown entries when these
        /// are set.
        /// </summary>
        public bool KeepUnknownNonGraphicalObjects { get; set; }

        public bool KeepUnknownEntities { get; set; }

        /// <summary>When set, an entity that cannot be read is reported as an error and left out; else the read throws.</summary>
        public bool Failsafe { get; set; }
    }

    public class DxfReader(Stream stream, NotificationEventHandler notification) : IDisposable
    {
        private readonly StreamReader reader = new(stream);

        public DxfReaderConfiguration Configuration { get; } = new();

        public CadDocument Read()
        {
            var pairs = new List<(int Code, string Value)>();
            string code;
            while ((code = reader.ReadLine()) != null)
                pairs.Add((int.Parse(code.Trim(), CultureInfo.InvariantCulture), reader.ReadLine()?.Trim() ?? ""));

            var document = new CadDocument();
            int start = pairs.FindIndex(p => p.Code == 2 && p.Value == "ENTITIES");
            if (start < 0)
                return document;
            // Each entity runs from its code 0 pair to the next one.
            var entities = new List<List<(int Code, string Value)>>();
            for (int i = start + 1; i < pairs.Count && !(pairs[i].Code == 0 && pairs[i].Value == "ENDSEC"); i++)
            {
                if (pairs[i].Code == 0)
                    entities.Add([]);
                entities.LastOrDefault()?.Add(pairs[i]);
            }

            for (int i = 0; i < entities.Count; i++)
            {
                try
                {
                    var entity = ReadEntity(entities, ref i);
                    if (entity != null)
                        document.Entities.Add(entity);
                }
                catch (FormatException e) when (Configuration.Failsafe)
                {
                    notification?.Invoke(this, new NotificationEventArgs(e.Message, NotificationType.Error));
                }
            }

            return document;
        }

        private static Entity ReadEntity(List<List<(int Code, string Value)>> entities, ref int i)
        {
            var data = entities[i];
            Entity entity;
            switch (data[0].Value)
            {
                case "LINE":
                    entity = new Line { StartPoint = Point(data, 10), EndPoint = Point(data, 11) };
                    break;
                case "LWPOLYLINE":
                    var lw = new LwPolyline { Elevation = Value(data, 38) };
                    // Only the location of each vertex is read here; ACadSharp also reads each
                    // vertex's bulge (code 42) and start and end widths.
                    foreach (int k in Enumerable.Range(0, data.Count).Where(k => data[k].Code == 10))
                        lw.Vertices.Add(new LwPolyline.Vertex(new XY(Number(data[k].Value), Number(data.Skip(k).First(p => p.Code == 20).Value))));
                    entity = lw;
                    break;
                case "POLYLINE":
                    int flags = (int)Value(data, 70);
                    var vertices = new List<XYZ>();
                    while (i + 1 < entities.Count && entities[i + 1][0].Value == "VERTEX")
                        vertices.Add(Point(entities[++i], 10));
                    if (i + 1 < entities.Count && entities[i + 1][0].Value == "SEQEND")
                        i++;
                    // Flag 8: a 3D polyline; 16 and 64: polygon and polyface meshes, which are not kept.
                    if ((flags & (16 | 64)) != 0)
                        return null;
                    if ((flags & 8) != 0)
                    {
                        var p3 = new Polyline3D();
                        p3.Vertices.AddRange(vertices.Select(v => new Vertex3D(v)));
                        entity = p3;
                    }
                    else
                    {
                        var p2 = new Polyline2D { Elevation = Value(data, 30) };
                        p2.Vertices.AddRange(vertices.Select(v => new Vertex2D(v)));
                        entity = p2;
                    }

                    break;
                default:
                    return null;
            }

            // Each entity gets its own Layer object in this stub, so two entities on one layer
            // hold different objects; ACadSharp links entities to the one Layer in the document's
            // layer table.
            entity.Layer = new Layer(data.FirstOrDefault(p => p.Code == 8).Value ?? "0");
            entity.Handle = data.Any(p => p.Code == 5) ? ulong.Parse(data.First(p => p.Code == 5).Value, NumberStyles.HexNumber) : 0;
            if (data.Any(p => p.Code == 210))
                entity.Normal = Point(data, 210);
            return entity;
        }

        private static XYZ Point(List<(int Code, string Value)> data, int xCode) =>
            new(Value(data, xCode), Value(data, xCode + 10), Value(data, xCode + 20));

        private static double Value(List<(int Code, string Value)> data, int code) =>
            data.Any(p => p.Code == code) ? Number(data.First(p => p.Code == code).Value) : 0;

        private static double Number(string value) => double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);

        public void Dispose() => reader.Dispose();
    }
}
