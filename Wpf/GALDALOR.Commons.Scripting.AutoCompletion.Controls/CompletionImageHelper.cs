/*
 * Maps completion item kinds to icons loaded from PNG resources in this assembly, caching each
 * image by name so that each name is loaded at most once. The public GetImage picks a resource
 * name for each kind. The private overload looks in the cache first, and LoadBitmapImage builds
 * the image from a pack URI.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace GALDALOR.Commons.Scripting.AutoCompletion.Controls
{
    public static class CompletionImageHelper
    {
        /// <summary>
        /// Keyed by resource name. A failed load is stored as null, so it is not retried.
        /// </summary>
        static readonly Dictionary<string, ImageSource> ImageCache = new Dictionary<string, ImageSource>();

        public static ImageSource GetImage(CompletionItemType completionItemType)
        {
            switch (completionItemType)
            {
                case CompletionItemType.Namespace: return GetImage("NameSpace");
                case CompletionItemType.Type: return GetImage("Class");
                case CompletionItemType.Property: return GetImage("Property");
                // Variable shares the Field icon. Keyword has no icon, and any other value throws.
                case CompletionItemType.Variable: 
                case CompletionItemType.Field: return GetImage("Field");
                case CompletionItemType.Method: return GetImage("Method");
                case CompletionItemType.Constructor: return GetImage("Constructor");
                case CompletionItemType.Keyword: return null;
                default: throw new ArgumentException("The CompletionItemType value is not supported");
            }
        }
        static ImageSource GetImage(string imageName)
        {
            if (!ImageCache.ContainsKey(imageName))
                ImageCache.Add(imageName, LoadBitmapImage(imageName));
            return ImageCache[imageName];
        }
        /// <summary>
        /// Resolves Resources/&lt;name&gt;.png inside the executing assembly. Freezing makes the
        /// bitmap immutable and usable from any thread. Any load error is written to the trace
        /// output and returns null, which leaves the entry without an icon.
        /// </summary>
        static BitmapImage LoadBitmapImage(string imageName)
        {
            try 
            { 
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                var bi = new BitmapImage(new Uri($"pack://application:,,,/{assemblyName};component/Resources/{imageName}.png"));
                bi.Freeze();
                return bi;
            }
            catch (Exception ex) 
            { 
                Trace.WriteLine(ex.Message);
                return null; 
            }
        }
    }
}
