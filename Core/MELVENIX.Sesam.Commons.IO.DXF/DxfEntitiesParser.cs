/*
 * Turns a list of ACadSharp entities into sections of a section patch, one section per supported
 * entity (line, lightweight polyline, 2D polyline, 3D polyline), each holding that entity's points
 * in order. Lightweight and 2D polylines store vertices in their own plane, so each vertex is
 * first mapped to world coordinates through a CoordinatesTransformer, using the entity normal and
 * the configured extrusion direction. Every point then passes through the optional per-coordinate
 * transform. Entities of other types are skipped with one trace warning per type. A debug-only
 * helper renders the entities, grouped by layer, as indented JSON.
 */
using System.Diagnostics;
using System.Text.Json;
using ACadSharp.Entities;
using ACadSharp.Tables;
using CSMath;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.ElementModel;

namespace MELVENIX.Sesam.Commons.IO.DXF;

public sealed class DxfEntitiesParser
{
    /// <summary>
    /// Passed to TransformToWcs as the reference normal; when an entity normal is within the
    /// transformer's default 1e-6 of it, vertices are used unchanged.
    /// </summary>
    private readonly XYZ extrusionDirection;
    /// <summary>
    /// Applied separately to X, Y and Z in CreatePoint; when null, coordinates pass through as they
    /// are.
    /// </summary>
    private readonly Func<double, double>? transformValue;
    private readonly CoordinatesTransformer coordinatesTransformer;
    /// <summary>
    /// Matched against the exact runtime type, so a subclass of a listed type is treated as
    /// unsupported; must stay in step with the cases in ProcessEntity.
    /// </summary>
    private readonly HashSet<Type> supportedEntityTypes =
    [
        typeof(Line),
        typeof(LwPolyline),
        typeof(Polyline2D),
        typeof(Polyline3D)
    ];

    public DxfEntitiesParser(XYZ extrusionDirection, Func<double, double>? transformValue = null)
    {
        coordinatesTransformer = new CoordinatesTransformer();
        this.transformValue = transformValue;
        this.extrusionDirection = extrusionDirection;
    }

    public void ParseEntities(List<Entity> entities, SectionPatch patch)
    {
        // Local to each call, so a given unsupported type is warned about once per ParseEntities
        // call, not once per entity.
        var reportedUnsupportedTypes = new HashSet<Type>();
        for (var i = 0; i < entities.Count; ++i)
        {
            var entity = entities[i];
            var currentEntityType = entity.GetType();

            if (!supportedEntityTypes.Contains(currentEntityType))
            {
                if (!reportedUnsupportedTypes.Contains(currentEntityType))
                {
                    Trace.WriteLine($"DXF reader notification: {ACadSharp.IO.NotificationType.Warning} - unsupported entity type {currentEntityType}");
                    reportedUnsupportedTypes.Add(currentEntityType);
                }
                continue;
            }

            // The suffix is the 1-based position in the whole list, skipped entities included;
            // e.g. the fifth entity on layer "A" is always "Section_A_5" even if earlier ones were
            // unsupported.
            var section = new Section($"Section_{entity.Layer.Name}_{i + 1}");
            // The section is filled before being added to the patch.
            ProcessEntity(entity, section);

            patch.AddSection(section);
        }
    }

    /// <summary>
    /// Only reached for supported types; a type added to supportedEntityTypes without a case here
    /// would produce an empty section.
    /// </summary>
    private void ProcessEntity(Entity entity, Section section)
    {
        switch (entity)
        {
            case Line line:
                ProcessLine(line, section);
                break;
            case LwPolyline lwPolyline:
                ProcessLwPolyline(lwPolyline, section);
                break;
            case Polyline2D polyline2D:
                ProcessPolyline2D(polyline2D, section);
                break;
            case Polyline3D polyline3D:
                ProcessPolyline3D(polyline3D, section);
                break;
        }
    }

    /// <summary>
    /// Line end points are used as stored, with no plane transform.
    /// </summary>
    private void ProcessLine(Line line, Section section)
    {
        section.AddPoint(CreatePoint(line.StartPoint));
        section.AddPoint(CreatePoint(line.EndPoint));
    }

    private void ProcessLwPolyline(LwPolyline lwPolyline, Section section)
    {
        foreach (var vertex in lwPolyline.Vertices)
        {
            // The vertex is 2D, so the polyline elevation supplies the local Z.
            var localCoordinates = new XYZ(vertex.Location.X, vertex.Location.Y, lwPolyline.Elevation);
            // Example: with normal (1,0,0), |X| is at least 1/64, so Ax = (0,0,1)×(1,0,0) =
            // (0,1,0) and Ay = (1,0,0)×(0,1,0) = (0,0,1); the local point (2,3,5) becomes 2·Ax +
            // 3·Ay + 5·normal = (5,2,3).
            var transformedPoint = coordinatesTransformer.TransformToWcs(localCoordinates, lwPolyline.Normal, extrusionDirection);
            section.AddPoint(CreatePoint(transformedPoint));
        }
    }

    private void ProcessPolyline2D(Polyline2D polyline2D, Section section)
    {
        foreach (var point in polyline2D.Vertices.Select(v => v.Location))
        {
            // As in the lightweight case, the entity elevation is used as the local Z for every
            // vertex before mapping to world coordinates.
            var localCoordinates = new XYZ(point.X, point.Y, polyline2D.Elevation);
            // Same mapping as the lightweight case, so a normal equal to the extrusion direction
            // leaves the point unchanged.
            var transformedPoint = coordinatesTransformer.TransformToWcs(localCoordinates, polyline2D.Normal, extrusionDirection);
            section.AddPoint(CreatePoint(transformedPoint));
        }
    }

    /// <summary>
    /// Vertex locations are already full 3D points, so no plane transform is applied and the normal
    /// is ignored.
    /// </summary>
    private void ProcessPolyline3D(Polyline3D polyline3D, Section section)
    {
        foreach (var vertex in polyline3D.Vertices)
        {
            section.AddPoint(CreatePoint(vertex.Location));
        }
    }

    /// <summary>
    /// Each coordinate is transformed on its own, so only per-component mappings fit; e.g. v =&gt;
    /// v * 1000 turns (1,2,3) into (1000,2000,3000).
    /// </summary>
    private Point3D CreatePoint(XYZ point) =>
        new(transformValue?.Invoke(point.X) ?? point.X,
            transformValue?.Invoke(point.Y) ?? point.Y,
            transformValue?.Invoke(point.Z) ?? point.Z);

    /// <summary>
    /// The Conditional attribute removes calls to this method from builds without the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    private static void DebugPrintOfEntities(List<Entity> cadDocumentEntities)
    {
        // Groups by layer object, so Index restarts at 0 within each layer and differs from the
        // list position used in section names.
        var result = JsonSerializer.Serialize(cadDocumentEntities.GroupBy(polyline => polyline.Layer).Select(layerGroup =>
                    new
                    {
                        Layer = layerGroup.Key.Name,
                        Entities = layerGroup.Select((entity, entityIndex) =>
                        {
                            var data = new
                            {
                                Index = entityIndex,
                                Type = entity.GetType().Name,
                                Handle = entity.Handle
                            };

                            switch (entity)
                            {
                                case Line line:
                                    return new
                                    {
                                        data.Index,
                                        data.Type,
                                        data.Handle,
                                        StartPoint = new { X = line.StartPoint.X, Y = line.StartPoint.Y, Z = line.StartPoint.Z },
                                        EndPoint = new { X = line.EndPoint.X, Y = line.EndPoint.Y, Z = line.EndPoint.Z },
                                        Normal = $"[{line.Normal.X},{line.Normal.Y},{line.Normal.Z}]",
                                    };
                                case LwPolyline lwPolyline:
                                    return new
                                    {
                                        data.Index,
                                        data.Type,
                                        data.Handle,
                                        Elevation = lwPolyline.Elevation,
                                        Normal = $"[{lwPolyline.Normal.X},{lwPolyline.Normal.Y},{lwPolyline.Normal.Z}]",
                                        PolylineVertices = lwPolyline.Vertices.Select(vertex => new { X = vertex.Location.X, Y = vertex.Location.Y, ELEV = 0.0 }),
                                    };
                                case Polyline2D polyline2D:
                                    return new
                                    {
                                        data.Index,
                                        data.Type,
                                        data.Handle,
                                        Elevation = polyline2D.Elevation,
                                        Normal = $"[{polyline2D.Normal.X},{polyline2D.Normal.Y},{polyline2D.Normal.Z}]",
                                        PolylineVertices = polyline2D.Vertices.Select(vertex => new { X = vertex.Location.X, Y = vertex.Location.Y, ELEV = vertex.Location.Z })
                                    };
                                case Polyline3D polyline3D:
                                    return new
                                    {
                                        data.Index,
                                        data.Type,
                                        data.Handle,
                                        Normal = $"[{polyline3D.Normal.X},{polyline3D.Normal.Y},{polyline3D.Normal.Z}]",
                                        PolylineVertices = polyline3D.Vertices.Select(vertex => new { X = vertex.Location.X, Y = vertex.Location.Y, ELEV = vertex.Location.Z })
                                    };
                                // Entity types without a case keep only index, type name and
                                // handle.
                                default:
                                    return (object)data;
                            }
                        })
                    }), new JsonSerializerOptions { WriteIndented = true });
    }
}
