/*
 * Resolves icons as WPF ImageSource objects from embedded assembly resources, file paths, the
 * shell icon associated with a file, and arbitrary URIs. Resource lookups build a pack URI under
 * the assembly's Resources folder. SVG is decoded through SharpVectors into a frozen DrawingImage,
 * and PNG or ICO into a frozen BitmapImage; when a name has no extension, .svg, .png and .ico are
 * tried in that order. Successful resource lookups go into one static cache shared by all callers,
 * while misses are not stored and are probed again on each call. When only an icon name is given,
 * a backslash marks it as a file path that is loaded directly and never cached. The pack-URI, SVG,
 * file and URI loaders catch failures and return null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;

namespace GALDALOR.Sesam.Commons.PresentationCore;

/// <summary>
/// Provides icons from resources. 
/// </summary>
public static class IconProvider
{
    /// <summary>
    /// Unsized entries are keyed by the icon name alone. Sized entries use a key that also holds
    /// the assembly name and the size.
    /// </summary>
    private static readonly Dictionary<object, ImageSource> IconCache = new Dictionary<object, ImageSource>();

    /// <summary>
    /// Note that this only works if we disable the generation
    /// of the byte array for the images in sigma.presentation.controls.xaml and sigma.Presentationcore.xaml
    /// </summary>
    static IconProvider()
    {
        // Overloads that take only an icon name look in the assembly that contains this class.
        DefaultIconAssembly = typeof(IconProvider).Assembly;
    }

    /// <summary>
    /// The assembly that we use to look for files if none is specified
    /// </summary>
    private static readonly Assembly DefaultIconAssembly;

    /// <summary>
    /// Filled lazily by FallbackImage.
    /// </summary>
    private static ImageSource fallbackImage;

    /// <summary>
    /// A fallback image in cases where we couldn't find a matching icon.
    /// </summary>
    private static ImageSource FallbackImage
    {
        get
        {
            // If the Folder icon cannot be resolved, the field stays null and the lookup runs
            // again on the next access.
            if (fallbackImage == null)
            {
                fallbackImage = GetIcon(typeof(IconProvider).Assembly.GetName().Name, "Folder");
            }

            return fallbackImage;
        }
    }

    /// <summary>
    /// Returns the icon that is associated with the specified concept type.
    /// Similar to LoadCursorFile or other "special" file provisions, it loads the icon from
    /// either the type assembly or the OBBEBEX.Sigma.PresentationCore if it couldn't be found in the assembly
    /// </summary>
    public static ImageSource GetConceptIcon(Type type)
    {
        // A type named T in assembly A resolves to an icon named T in A's resources, probed by
        // extension. On a miss the fallback is returned, which itself can be null.
        return type == null ? null : (GetIcon(type.Assembly.GetName().Name, type.Name) ?? FallbackImage);
    }

    /// <summary>
    /// Returns the icon that is associated with a file by extracting the icon associated with the file from
    /// the local file system based on the specified file path.
    /// </summary>
    public static ImageSource GetFileIcon(string filePath)
    {
        try
        {
            // File.Exists is also false for null or invalid paths, so those return null before
            // extraction is attempted.
            if (!File.Exists(filePath))
            {
                // Return early for files which don't exist
                return null;
            }

            // The shell icon's handle is converted to a 16x16 BitmapSource inside the using block,
            // before the Icon is disposed.
            using (Icon icon = Icon.ExtractAssociatedIcon(filePath))
            {
                return icon == null
                           ? null
                           : System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16));
            }
        }
        catch
        {
            // Any extraction or conversion failure gives null, with no error detail.
            return null;
        }
    }

    public static ImageSource GetIcon(string iconName)
    {
        // Blank and null names stop here, before the cache lookup, which would not accept a null
        // key.
        if (string.IsNullOrWhiteSpace(iconName))
        {
            return null;
        }

        if (iconName.Contains("\\")) // Old code path to support paths
        {
            // A path such as C:\icons\a.png is loaded straight from disk and is not cached.
            return GetIconFromFile(iconName);
        }
        else
        {
            return GetIcon(DefaultIconAssembly, iconName);
        }
    }

    /// <summary>
    /// Only the assembly's simple name is used, because the pack URI is built from it.
    /// </summary>
    public static ImageSource GetIcon(Assembly assembly, string iconName)
    {
        return GetIcon(assembly.GetName().Name, iconName);
    }

    /// <summary>
    /// Callers can pass any object whose type's assembly holds the icon. A null instance falls back
    /// to the default assembly and the file-path handling.
    /// </summary>
    public static ImageSource GetIcon(string iconName, object instance)
    {
        if (instance == null)
        {
            return GetIcon(iconName);
        }

        return GetIcon(instance.GetType().Assembly, iconName);
    }

    public static ImageSource GetIcon(string assemblyName, string iconName)
    {
        // The cache is checked by icon name first, so assemblyName is consulted only on a miss.
        // The icon name must not be null here.
        if (IconCache.ContainsKey(iconName))
        {
            return IconCache[iconName];
        }

        ImageSource image = GetIconFromResource(assemblyName, iconName);

        // Only hits are stored, so a missing icon costs up to three pack-URI probes on every call.
        if (image != null)
        {
            IconCache.Add(iconName, image);
        }

        return image;
    }

    public static ImageSource GetIcon(string assemblyName, string iconName, double width, double height)
    {
        // For example, assembly Asm, icon Folder and a 16 by 16 size give the key
        // "Asm.Folder.16x16". The sizes are formatted in the current culture, so 16.5 can appear
        // as "16,5".
        string additionalInformation = $"{assemblyName}.{iconName}.{width}x{height}";
        if (IconCache.ContainsKey(additionalInformation))
        {
            return IconCache[additionalInformation];
        }

        ImageSource image = GetIconFromResource(assemblyName, iconName, width, height);

        if (image != null)
        {
            IconCache.Add(additionalInformation, image);
        }

        return image;
    }

    public static ImageSource GetIcon(Assembly assembly, string iconName, double width, double height)
    {
        // Unlike the unsized Assembly overload, a null assembly or a blank name returns null here.
        if (assembly == null || string.IsNullOrWhiteSpace(iconName))
        {
            return null;
        }

        return GetIcon(assembly.GetName().Name, iconName, width, height);
    }

    public static ImageSource GetIcon(string iconName, double width, double height)
    {
        if (string.IsNullOrWhiteSpace(iconName))
        {
            return null;
        }

        // File paths are loaded and then scaled. Resource names use the default assembly and go
        // through the sized cache.
        return iconName.Contains('\\') // Old code path to support paths
                   ? GetIconFromFile(iconName, width, height)
                   : GetIcon(DefaultIconAssembly.GetName().Name, iconName, width, height);
    }

    /// <summary>
    /// EndInit starts decoding from the URI. Freezing makes the image read-only, so one instance
    /// can be cached and shared across threads. Any exception during initialisation, such as for a
    /// resource that cannot be located, becomes null.
    /// </summary>
    public static BitmapImage GetIconFromUri(Uri uri)
    {
        BitmapImage newImage = new BitmapImage();

        try
        {
            newImage.BeginInit();
            newImage.UriSource = uri;
            newImage.EndInit();
            if (newImage.CanFreeze)
            {
                newImage.Freeze();
            }
        }
        catch (Exception)
        {
            newImage = null;
        }

        return newImage;
    }

    /// <summary>
    /// BitmapImage that supports custom width and height
    /// </summary>
    /// <param name="uri"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static BitmapImage GetIconFromUri(Uri uri, double width, double height)
    {
        // Only positive sizes set decode dimensions, rounded to whole pixels, so 15.6 becomes 16.
        // Zero or negative leaves that axis unset, and setting one axis alone keeps the aspect
        // ratio.
        BitmapImage newImage = new BitmapImage();

        try
        {
            newImage.BeginInit();
            newImage.UriSource = uri;
            if (width > 0)
            {
                newImage.DecodePixelWidth = (int)Math.Round(width);
            }

            if (height > 0)
            {
                newImage.DecodePixelHeight = (int)Math.Round(height);
            }

            newImage.EndInit();
            if (newImage.CanFreeze)
            {
                newImage.Freeze();
            }
        }
        catch (Exception)
        {
            newImage = null;
        }

        return newImage;
    }

    /// <summary>
    /// Fetched the icon from a specific file path
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    private static ImageSource GetIconFromFile(string fileName)
    {
        // OnLoad caching reads the whole image during EndInit, so the file is not held open
        // afterwards. new Uri needs an absolute path; a relative one throws and yields null.
        var newImage = new BitmapImage();
        try
        {
            newImage.BeginInit();
            newImage.CacheOption = BitmapCacheOption.OnLoad;
            newImage.UriSource = new Uri(fileName);
            newImage.EndInit();
            if (newImage.CanFreeze)
            {
                newImage.Freeze();
            }
        }
        catch (Exception)
        {
            newImage = null;
        }

        return newImage;
    }

    private static ImageSource GetIconFromResource(string assemblyName, string typeName)
    {
        // The extension check ignores case, so "Open.SVG" goes straight to the SVG loader.
        if (typeName.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
        {
            return GetSvgIconFromResource(assemblyName, typeName);
        }

        if (typeName.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
            typeName.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
        {
            return LoadImageResource(assemblyName, typeName);
        }

        // For a name without an explicit extension, "Open" tries "Open.svg", then "Open.png", then
        // "Open.ico", and returns the first that loads.
        var extensionsToTry = new[] { ".svg", ".png", ".ico" };

        foreach (var extension in extensionsToTry)
        {
            var fileName = typeName + extension;

            ImageSource image = null;

            if (extension == ".svg")
            {
                image = GetSvgIconFromResource(assemblyName, fileName);
            }
            else
            {
                image = LoadImageResource(assemblyName, fileName);
            }

            if (image != null)
            {
                return image;
            }
        }

        return null;
    }

    /// <summary>
    /// Same probing order as the unsized variant, with the chosen loader scaling to the requested
    /// size.
    /// </summary>
    private static ImageSource GetIconFromResource(string assemblyName, string typeName, double width, double height)
    {
        if (typeName.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
        {
            return GetSvgIconFromResource(assemblyName, typeName, width, height);
        }

        if (typeName.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
            typeName.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
        {
            return LoadImageResource(assemblyName, typeName, width, height);
        }

        var extensionsToTry = new[] { ".svg", ".png", ".ico" };

        foreach (var extension in extensionsToTry)
        {
            var fileName = typeName + extension;

            ImageSource image = null;

            if (extension == ".svg")
            {
                image = GetSvgIconFromResource(assemblyName, fileName, width, height);
            }
            else
            {
                image = LoadImageResource(assemblyName, fileName, width, height);
            }

            if (image != null)
            {
                return image;
            }
        }

        return null;
    }

    private static ImageSource LoadImageResource(string assemblyName, string fileName)
    {
        // PNG and ICO are "simply" loaded from resources as Bitmap 
        var packUri = "pack://application:,,,/" + assemblyName + ";component/Resources/" + fileName;
          
        try
        {
            return GetIconFromUri(new Uri(packUri));
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static ImageSource LoadImageResource(string assemblyName, string fileName, double width, double height)
    {
        // PNG and ICO are "simply" loaded from resources as Bitmap 
        var packUri = "pack://application:,,,/" + assemblyName + ";component/Resources/" + fileName;

        try
        {
            return GetIconFromUri(new Uri(packUri), width, height);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static ImageSource GetSvgIconFromResource(string assemblyName, string typeName)
    {
        var packUri = "pack://application:,,,/" + assemblyName + ";component/Resources/" + typeName;

        try
        {
            // The SVG is read as a raw resource stream rather than through an image decoder.
            StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri(packUri));
            // A null stream counts as not found.
            if (resourceInfo?.Stream == null)
            {
                return null;
            }

            using (Stream stream = resourceInfo.Stream)
            {
                var settings = new WpfDrawingSettings
                {
                    IncludeRuntime = false,           
                    TextAsGeometry = true,            
                    OptimizePath = true               
                };

                // The reader turns the SVG markup into a DrawingGroup, which is wrapped in a
                // DrawingImage and frozen so it can be shared.
                var reader = new FileSvgReader(settings, false);
                DrawingGroup drawing = reader.Read(stream);

                if (drawing == null)
                {
                    return null;
                }

                var drawingImage = new DrawingImage(drawing);
                if (drawingImage.CanFreeze)
                {
                    drawingImage.Freeze();
                }

                return drawingImage;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static ImageSource GetSvgIconFromResource(string assemblyName, string typeName, double width, double height)
    {
        // The SVG is decoded at its natural size first and then scaled. This intermediate result
        // is not cached.
        ImageSource originalIcon = GetSvgIconFromResource(assemblyName, typeName);
        if (originalIcon == null)
        {
            return null;
        }

        // Apply scaling to the SVG drawing
        return ScaleDrawingImage(originalIcon, width, height);
    }


    private static ImageSource GetIconFromFile(string fileName, double width, double height)
    {
        ImageSource originalIcon = GetIconFromFile(fileName);
        if (originalIcon == null)
        {
            return null;
        }

        // Handle BitmapSource scaling
        if (originalIcon is BitmapSource bitmapSource)
        {
            // The scale factors map pixel size to the requested size, so a 32x32 bitmap asked for
            // at 16x16 gets 0.5 on both axes. Unequal ratios stretch the image.
            return new TransformedBitmap(bitmapSource, new ScaleTransform(
                width / bitmapSource.PixelWidth,
                height / bitmapSource.PixelHeight));
        }

        // Handle DrawingImage scaling
        return ScaleDrawingImage(originalIcon, width, height);
    }


    /// <summary>
    /// Scaling uses the drawing's bounds, so a 24x24 drawing scaled to 16x16 gets factors of about
    /// 0.667. The original drawing becomes the only child of a new group that carries the
    /// transform.
    /// </summary>
    private static ImageSource ScaleDrawingImage(ImageSource originalIcon, double width, double height)
    {
        if (originalIcon is DrawingImage drawingImage && drawingImage.Drawing != null)
        {
            var originalDrawing = drawingImage.Drawing;
            Rect bounds = originalDrawing.Bounds;

            // Empty or zero-size bounds would mean dividing by zero, so the icon is returned
            // unscaled.
            if (bounds.IsEmpty || bounds.Width == 0 || bounds.Height == 0)
            {
                return originalIcon; // Return unscaled if bounds are invalid
            }

            // Calculate scale factors
            double scaleFactorX = width / bounds.Width;
            double scaleFactorY = height / bounds.Height;

            // Create a new DrawingGroup with scaling
            var scaledGroup = new DrawingGroup
            {
                Transform = new ScaleTransform(scaleFactorX, scaleFactorY)
            };
            scaledGroup.Children.Add(originalDrawing);

            var scaledDrawingImage = new DrawingImage(scaledGroup);
            if (scaledDrawingImage.CanFreeze)
            {
                scaledDrawingImage.Freeze();
            }

            return scaledDrawingImage;
        }

        return originalIcon; // Return unscaled for non-vector icons
    }

}
