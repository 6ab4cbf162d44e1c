/*
 * Saves and loads the SesamWindExtensionSetUp project model as XML, reporting failures through a
 * returned tuple with a message. Saving serializes to a temporary file first and copies it over
 * the project file, deleting the temporary file in a finally block. Loading fills in defaults for
 * fields a file may lack and returns null unless ProjectSettings is present.
 */
using System;
using System.IO;
using SesamWindModel;
using  MELVENIX.Sesam.Wind.Helpers.Core;
using  MELVENIX.Sesam.Wind.Helpers.File;
using  MELVENIX.Sesam.Wind.Logger;

namespace  MELVENIX.Sesam.Wind.Helpers.Model
{
    public static class ModelFile
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Serialize setup file
        /// </summary>
        public static (bool success, string message) SerializeSetupFile(string projectFile, SesamWindExtensionSetUp model)
        {
            // Created before the null check, so the finally block runs on every path and deletes
            // the file whenever it exists.
            string tempFilePath = RandomFile.RandomTempFilePath(false);

            try
            {
                string log;

                try
                {
                    if (projectFile == null)
                    {
                        log = "Exception in:" + System.Reflection.MethodBase.GetCurrentMethod()?.Name + " => ProjectFile was null...";
                        return (false, log);
                    }

                    XmlSerialization<SesamWindExtensionSetUp>.Serialize(model, tempFilePath); // First save to temp. file before copying to project file (cannot write over a file read-only file).

                    // Overwrite is true, so an existing project file is replaced.
                    System.IO.File.Copy(tempFilePath, projectFile, true);
                    log = "Saved model to: " + projectFile;
                    return (true, log);
                }
                catch (UnauthorizedAccessException)
                {
                    log = "Cannot save to file: " + projectFile + " - Check permissions!";
                    return (false, log);
                }
                catch (Exception ex)
                {
                    log = "Cannot save model in folder: " + projectFile + " Exception: " + Log.Debug(ex);
                    return (false, log);
                }
            }
            finally
            {
                if (System.IO.File.Exists(tempFilePath))
                {
                    System.IO.File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Deserialize setup file.
        /// </summary>
        public static (SesamWindExtensionSetUp setUp, string loggedText) DeserializeSetupFile(string projectFile)
        {
            // Stays as the message when the file parses but has no ProjectSettings, in which case
            // null is still returned.
            var log = $"Read model from: {projectFile}";
            try
            {
                var setup = XmlSerialization<SesamWindExtensionSetUp>.Deserialize(projectFile);
                if (setup?.WaveWindCombination != null)
                {
                    foreach (SesamWindExtensionSetUpWaveWindCombination wwc in setup.WaveWindCombination)
                    {
                        // A LoadFactorEnvironment within 1e-6 of zero is treated as unset and
                        // replaced by 1.0 before the combination's other variables are checked.
                        if (System.Math.Abs(wwc.LoadFactorEnvironment) < 0.000001) { wwc.LoadFactorEnvironment = 1.0; }
                        ModelFileAccess.CheckAndUpdateSomeDlcVariables(wwc);
                    }
                }

                // Added this as a fix for processing project files that have no General object...
                if (setup?.ProjectSettings != null)
                {
                    // A missing General section is replaced by an empty one, so callers can
                    // dereference it.
                    setup.General ??= new SesamWindExtensionSetUpGeneral();
                    return (setup, log);
                }
            }
            catch (FileNotFoundException)
            {
                log = $"File: {projectFile} not found.";
            }
            catch (DirectoryNotFoundException)
            {
                log = $"Could not find directory: {projectFile}.";
            }
            catch (Exception)
            {
                log = $"Invalid or corrupt file: {projectFile}.";
            }

            // Reached after any caught exception or when ProjectSettings is null; the message
            // tells which.
            return (null, log);
        }
    }
}
