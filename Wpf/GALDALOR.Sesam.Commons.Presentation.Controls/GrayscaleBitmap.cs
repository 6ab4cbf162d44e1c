/*
 * Produces a grayscale view of a chained source bitmap. The output format keeps an alpha channel
 * only when the source has one. Pixels are copied from the source first and then rewritten in
 * place, row by row.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
	public class GrayscaleBitmap : ChainedBitmap
	{
		/// <summary>
		/// Formats with alpha map to Bgra32 and all others map to Bgr32, so each output pixel is
		/// four bytes with blue, green and red stored in the same positions.
		/// </summary>
		public sealed override PixelFormat Format
		{
			get
			{
				PixelFormat format = base.Format;
				if (format == PixelFormats.Bgra32 || format == PixelFormats.Prgba64 || format == PixelFormats.Pbgra32 ||
				    format == PixelFormats.Prgba128Float || format == PixelFormats.Rgba128Float ||
				    format == PixelFormats.Rgba64)
				{
					format = PixelFormats.Bgra32;
				}
				else
				{
					format = PixelFormats.Bgr32;
				}
				return format;
			}
		}

		public override BitmapPalette Palette => null;

		/// <summary>
		/// Without a source there is nothing to copy, and the buffer is left untouched.
		/// </summary>
		protected override unsafe void CopyPixelsCore(System.Windows.Int32Rect sourceRect, int stride, int bufferSize, nint buffer)
		{
			if (Source == null)
			{
				return;
			}
			base.CopyPixelsCore(sourceRect, stride, bufferSize, buffer);
			var pBuffer = (byte*)buffer.ToPointer();

			for (int y = 0; y < sourceRect.Height; y++)
			{
				var pPixel = (Bgra32Pixel*)pBuffer;
				for (int x = 0; x < sourceRect.Width; x++)
				{
					Color color = Color.FromRgb(pPixel->Red, pPixel->Green, pPixel->Blue);
					float r = color.ScR, g = color.ScG, b = color.ScB;
					// Weights the linear channels 0.30, 0.59 and 0.11; pure red (ScR 1.0) gives
					// chan 0.30 on all three channels, while alpha is never written.
					float chan = (r * 0.30f) + (g * 0.59f) + (b * 0.11f);
					color = Color.FromScRgb(1, chan, chan, chan);
					pPixel->Red = color.R;
					pPixel->Green = color.G;
					pPixel->Blue = color.B;
					pPixel++;
				}
				// Steps by stride, not Width times four, because rows may be padded.
				pBuffer += stride;
			}
			return;
		}
	}
}
