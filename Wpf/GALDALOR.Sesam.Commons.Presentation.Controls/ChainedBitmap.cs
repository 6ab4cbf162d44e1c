/*
 * A BitmapSource that reads its size, resolution, format and palette from Source on every access,
 * falling back to zero size and 96 dpi when there is no source. Every CopyPixels overload ends in
 * CopyPixelsCore. Subclasses override it to rework pixels, and by default it copies the source
 * converted to Format.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
/// A bitmap that takes its size and pixels from a source bitmap; subclasses rework the pixels in CopyPixelsCore.
/// </summary>
public abstract class ChainedBitmap : BitmapSource
{
    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register("Source", typeof(BitmapSource), typeof(ChainedBitmap));

    public BitmapSource Source
    {
        get => (BitmapSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public override PixelFormat Format => Source?.Format ?? PixelFormats.Default;
    public override BitmapPalette Palette => Source?.Palette;
    public override int PixelWidth => Source?.PixelWidth ?? 0;
    public override int PixelHeight => Source?.PixelHeight ?? 0;
    public override double DpiX => Source?.DpiX ?? 96;
    public override double DpiY => Source?.DpiY ?? 96;
    public override double Width => Source?.Width ?? 0;
    public override double Height => Source?.Height ?? 0;

    public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride) =>
        CopyPixelsCore(sourceRect, stride, bufferSize, buffer);

    public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
    {
        // The array is pinned so its address can go to the pointer-based CopyPixelsCore. The
        // offset counts elements, so it and the remaining length are scaled by the element size.
        // For example, an int[100] with offset 10 gives 360 bytes, starting 40 bytes in.
        var handle = System.Runtime.InteropServices.GCHandle.Alloc(pixels, System.Runtime.InteropServices.GCHandleType.Pinned);
        try
        {
            var size = System.Runtime.InteropServices.Marshal.SizeOf(pixels.GetType().GetElementType());
            CopyPixelsCore(sourceRect, stride, (pixels.Length - offset) * size, handle.AddrOfPinnedObject() + offset * size);
        }
        finally { handle.Free(); }
    }

    public override void CopyPixels(Array pixels, int stride, int offset) =>
        CopyPixels(new Int32Rect(0, 0, PixelWidth, PixelHeight), pixels, stride, offset);

    /// <summary>Copies the source's pixels, converted to this bitmap's Format.</summary>
    protected virtual void CopyPixelsCore(Int32Rect sourceRect, int stride, int bufferSize, nint buffer)
    {
        // An empty rectangle stands for the whole bitmap.
        if (sourceRect.IsEmpty) sourceRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
        // A subclass that reports a Format other than the source's gets the source converted to
        // that format; matching formats are copied directly.
        BitmapSource source = Source.Format == Format ? Source : new FormatConvertedBitmap(Source, Format, null, 0);
        source.CopyPixels(sourceRect, buffer, bufferSize, stride);
    }

    /// <summary>
    /// Cloning a Freezable needs a new instance of the runtime type. It is made by reflection, so
    /// each subclass needs a public parameterless constructor.
    /// </summary>
    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}
