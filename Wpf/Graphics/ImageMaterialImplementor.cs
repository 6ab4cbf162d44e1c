/*
 * Turns an image stream into a white diffuse material for 3D surfaces. The Source setter decodes
 * the stream into a bitmap on the calling thread and wraps it in a frozen image brush whose tiling
 * follows Tile. It then builds the material inside Invoke and assigns it to Material.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class ImageMaterialImplementor : MaterialImplementor, IImageMaterialImplementor
    {
        public ImageMaterialImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        /// <summary>
        /// Read only when Source is set, so it must be assigned before Source to affect the brush.
        /// </summary>
        public bool Tile { get; set; }

        public Stream Source
        {
            set
            {
                // A null stream leaves the current material unchanged.
                if (value is null)
                {
                    return;
                }
                // OnLoad reads the whole stream during EndInit, so the caller may close it
                // afterwards.
                var bitmapImage = new BitmapImage { CacheOption = BitmapCacheOption.OnLoad };
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = value;
                bitmapImage.EndInit();

                // The whole image fills a one-unit absolute viewport, so with Tile on it repeats
                // once per unit of brush space.
                var imageBrush = new ImageBrush(bitmapImage)
                {
                    Stretch = Stretch.Fill,
                    TileMode = Tile ? TileMode.Tile : TileMode.None,
                    ViewboxUnits = BrushMappingMode.RelativeToBoundingBox,
                    Viewbox = new Rect(0, 0, 1, 1),
                    ViewportUnits = BrushMappingMode.Absolute,
                    Viewport = new Rect(0, 0, 1, 1)
                };

                // Frozen so the brush made on this thread can be used inside the dispatched
                // action.
                imageBrush.Freeze();

                Invoke(() =>
                {
                    var diffuseMaterial = new DiffuseMaterial(imageBrush)
                    {
                        Color = System.Windows.Media.Colors.White
                    };
                    diffuseMaterial.Freeze();

                    Material = diffuseMaterial;
                });
            }
        }
    }


}
