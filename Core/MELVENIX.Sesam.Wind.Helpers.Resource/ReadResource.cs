/*
 * Copies text files embedded as assembly resources into a folder on disk. CloneTemplateInputFile
 * builds the resource name from the assembly name, reads the resource through GetStreamContent and
 * writes it out only if the destination does not exist yet. Both methods lock the same object; C#
 * locks are reentrant for the owning thread, so the nested call does not block.
 */
using System;
using System.IO;
using  MELVENIX.Sesam.Wind.Helpers.File;
using  MELVENIX.Sesam.Wind.Logger;

namespace  MELVENIX.Sesam.Wind.Helpers.Resource
{
    public static class ReadResource
    {
        /// <summary>
        /// Shared by both methods, so clones and resource reads run one at a time.
        /// </summary>
        private static readonly object ThisLock = new Object();
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        ///   ExtractTemplateInputFile
        /// </summary>
        public static bool CloneTemplateInputFile(string destinationFolder, string templateInputFileName, System.Reflection.Assembly resourceAssembly)
        {
            lock (ThisLock)
            {
                StreamWriter writer = null;
                try
                {
                    FileUtils.EnsureDirectoryExists(destinationFolder);
                    string copyTo = Path.Combine(destinationFolder, templateInputFileName);
                    if (System.IO.File.Exists(copyTo))
                    {
                        // An existing file is left untouched, even if its content differs from the
                        // resource.
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                        Log.Debug($"CloneTemplateInputFile, Copy to: {copyTo}");

                    // E.g. assembly "Foo" and file "a.inp" give "Foo.Resources.a.inp"; the
                    // resource must be embedded under exactly that name.
                    string fileIn = $"{resourceAssembly.GetName().Name}.Resources.{templateInputFileName}";

                    string text = GetStreamContent(resourceAssembly, fileIn);

                    if (text != null)
                    {
                        // The writer is also closed in finally, which covers a Write that throws.
                        writer = FileUtils.StreamWriterWithRetry(copyTo, false);
                        writer.Write(text);
                        writer.Flush();
                        writer.Close();
                    }
                    else
                    {
                        Log.Error($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name} | Unable to open the template file {templateInputFileName}");
                        // A missing resource is logged and reported as false rather than thrown.
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name} Exception: ", ex);
                    // Any other failure, such as a folder that cannot be created, is rethrown
                    // after logging.
                    throw;
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }

                return true;
            }
        }


        /// <summary>
        /// Get resource content as string.
        /// </summary>
        public static string GetStreamContent(System.Reflection.Assembly assembly, string resourceFile)
        {
            lock (ThisLock)
            {
                string result;
                try
                {
                    // Returns null when no resource of that name is embedded, which
                    // CloneTemplateInputFile treats as failure.
                    Stream stream = assembly.GetManifestResourceStream(resourceFile);
                    if (stream == null)
                    {
                        return null;
                    }

                    // Disposing the reader also disposes the resource stream.
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                catch
                {
                    // Reached only on an exception while reading; it is logged and rethrown.
                    Log.Error($"Template file ('{resourceFile}') could not be found as embedded resource in assembly ('{assembly.FullName}').");
                    throw;
                }

                return result;
            }
        }
    }
}
