using ACadSharp.IO;
using GALDALOR.Sesam.Commons.ElementModel;
using System.Diagnostics;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using XYZ = CSMath.XYZ;

namespace MELVENIX.Sesam.Commons.IO.DXF;

/// <summary>
/// Reads section model coordinates from a DXF file, using open source library ACadSharp.
/// Supported entities are LINE, LW_POLYLINE, POLYLINE2D and POLYLINE3D.
/// For POLYLINE3D a spline-fitted POLYLINE will not be supported.
/// </summary>
public sealed class DxfFileReader : GALDALOR.Sesam.Commons.ElementModel.ISectionModelReader, IDisposable
{
    private bool isDisposed;
    private readonly StreamReader inputStream;
    private readonly Func<double, double> transformValue;
    private readonly SectionModelOptions options;
    /// <summary>
    /// Fixed world +Z reference, so only polylines whose normal is not +Z are mapped out of their
    /// local plane.
    /// </summary>
    private readonly XYZ extrusionDirection = new XYZ(0.0, 0.0, 1.0);

    /// <summary>
    /// Creates a new instance of the <see cref="DxfFileReader"/> class.
    /// </summary>
    /// <param name="stream"> input stream where the section out table is stored. </param>
    /// <param name="options"> options for section model, namely ApX and FpX</param>
    /// <param name="coordinatesValueTransformer">
    /// Transformation function to be applied to each coordinate value s, e.g. to multiply with a scalar or to transform from local to WCS.
    /// If not specified, the value is taken as it is.
    /// </param>
    /// <exception cref="ArgumentNullException"></exception>
    public DxfFileReader(Stream stream, SectionModelOptions options, Func<double, double>? coordinatesValueTransformer = null)
    {
        // The options check comes first, so a null options value is reported even when the stream
        // is also null.
        ArgumentNullException.ThrowIfNull(options, nameof(options));
        this.options = options;

        ArgumentNullException.ThrowIfNull(stream, nameof(stream));
        // The wrapper is kept so disposing this reader disposes the caller's stream; reading goes
        // through its BaseStream, never the text reader.
        inputStream = new StreamReader(stream);
        // Identity default lets the parser always receive a non-null function.
        transformValue = coordinatesValueTransformer ?? (value => value);
    }

    public SectionModel ReadSectionModel()
    {
        var s = Stopwatch.StartNew();

        // Disposing the CAD reader at method end may close the underlying stream, so this method
        // is meant to be called once per instance.
        using var reader = new DxfReader(inputStream.BaseStream, HandleReadingNotification)
        {
            Configuration = { KeepUnknownNonGraphicalObjects = false, KeepUnknownEntities = false, Failsafe = true },
        };

        var cadDocument = reader.Read();

        // A fresh GUID is used in every model name, so two reads of the same file never produce
        // identical names.
        var model = new SectionModel($"DXF_SectionModel_{Guid.NewGuid()}", options.ApX, options.FpX, false);
        var patch = new SectionPatch("Section_Patch_1");

        var parser = new DxfEntitiesParser(extrusionDirection, transformValue);
        // Every supported entity goes into one shared patch, so layers do not split patches and
        // appear only in section names.
        parser.ParseEntities(cadDocument.Entities.ToList(), patch);
        model.AddSectionPatch(patch);

        return model;
    }

    /// <summary>
    /// Every notification category is currently accepted and ignored; reading errors do not stop
    /// the read.
    /// </summary>
    private void HandleReadingNotification(object sender, NotificationEventArgs e)
    {
        switch (e.NotificationType)
        {
            case NotificationType.Warning:
                break;
            case NotificationType.Error:
                break;
            case NotificationType.NotImplemented:
                break;
            case NotificationType.None:
                break;
            default:
                break;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The guard makes repeated Dispose calls harmless; the finalizer path skips the stream,
    /// because managed objects may already be finalized.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (isDisposed)
        {
            return;
        }
        if (disposing)
        {
            // dispose managed state (managed objects)
            inputStream?.Dispose();
        }

        isDisposed = true;
    }

    ~DxfFileReader()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: false);
    }
}

public record SectionModelOptions(double ApX, double FpX);
