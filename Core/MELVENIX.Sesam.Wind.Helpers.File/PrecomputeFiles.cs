/*
 * Finds the precomputed unit-response files for a project: diffraction, six radiation directions,
 * optional unit line and nodal files, a response database JSON and an SSG file. Their locations
 * are gathered together with validation text. The single method first resolves the precompute
 * subfolder under the project path. It returns early with all paths null when that setting is
 * absent or the folder is missing or empty. Otherwise the response-reconstruction and Morison-load
 * flags decide which files are searched, and each required check appends its message to the
 * running validation text.
 */
using SesamWindModel;
using System.IO;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class PrecomputeFiles
    {
        /// <summary>
        /// The hydro nodes and hydro lines items are filled from the unit nodal and unit line paths
        /// respectively.
        /// </summary>
        public static (string validationMessage, string DiFile, string SynthHydroNodesFile, string SynthHydroLinesFile, string TxFile, string TyFile, string TzFile, (string RxFile, string RyFile, string RzFile, string ResponseDatabaseFile, string ssgFile)) GetPrecomputedUnitResponseFilesAndMessages(SesamWindExtensionSetUp model, string projectPath, string validationMessage)
        {
            var precomputeFilesPath = model.ProjectSettings?.ResponseReconstruction?.PrecomputeSubFolderPath;
            if (precomputeFilesPath is null)
            {
                // With no subfolder configured, the incoming message passes through unchanged.
                return (validationMessage, null, null, null, null, null, null, (null, null, null, null, null));
            }
            var precomputeFolderPath = Path.Combine(projectPath, precomputeFilesPath);
            if (!Directory.Exists(precomputeFolderPath))
            {
                // A missing folder replaces the incoming message rather than appending to it.
                return ("Folder does not exist: '" + precomputeFolderPath + "'", null, null, null, null, null, null, (null, null, null, null, null));
            }

            // An empty folder is treated as "not precomputed yet" and passes without error.
            if (new DirectoryInfo(precomputeFolderPath).GetFiles().Length == 0)
            {
                return (validationMessage, null, null, null, null, null, null, (null, null, null, null, null));
            }

            // Every path starts null so files in a branch that is skipped come back as null in the
            // result.
            string DiFilePath = null;
            string TxFilePath = null;
            string TyFilePath = null;
            string TzFilePath = null;
            string RxFilePath = null;
            string RyFilePath = null;
            string RzFilePath = null;
            string responseDatabaseFilePath = null;
            string unitLineFilePath = null;
            string unitNodalFilePath = null;

            // A missing General section or a false flag skips all eight searches below.
            if (model.General?.ShallRunResponseReconstruction ?? false)
            {
                // Each pattern below ends in R plus this superelement number; with number 3 the
                // diffraction pattern becomes "*DiR3.SIN".
                var runNo = FileNames.GetStructureFilePrefixAndNumber(model.ProjectSettings.StructureFile).superelementNumber;

                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*DiR{runNo}.SIN", "Diffraction", out DiFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*RaTxR{runNo}.SIN", "Radiation Tx", out TxFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*RaTyR{runNo}.SIN", "Radiation Ty", out TyFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*RaTzR{runNo}.SIN", "Radiation Tz", out TzFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*RaRxR{runNo}.SIN", "Radiation Rx", out RxFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*RaRyR{runNo}.SIN", "Radiation Ry", out RyFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*RaRzR{runNo}.SIN", "Radiation Rz", out RzFilePath);
                validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, "ResponseDatabase.json", "Response Database", out responseDatabaseFilePath);
                // Unit line and nodal files are optional, so their messages are discarded.
                FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*UnitLineR{runNo}.SIN", "Unit Line", out unitLineFilePath);
                FilesInFolders.CheckIfFileExists(precomputeFolderPath, $"*UnitNodalR{runNo}.SIN", "Unit Nodal", out unitNodalFilePath);
            }

            string ssgFile = null;
            // Morison loads need either the response database or an SSG file, never both.
            if (model.ProjectSettings?.ResponseReconstruction?.IncludeMorisonLoads ?? false)
            {
                // With explicit Wasim loading conditions the response database is needed instead
                // of the SSG file, so ssgFile stays null.
                if (model.ProjectSettings?.ResponseReconstruction?.ExplicitWasimLoadingConditions ?? false)
                {
                    // Checked again only when response reconstruction did not already locate it.
                    if (responseDatabaseFilePath is null)
                    {
                        validationMessage += FilesInFolders.CheckIfFileExists(precomputeFolderPath, "ResponseDatabase.json", "Response Database", out responseDatabaseFilePath);
                    }
                }
                else
                {
                    // The SSG file is searched under the project path itself, not the precompute
                    // subfolder, and its name comes from the settings rather than a wildcard
                    // pattern.
                    validationMessage += FilesInFolders.CheckIfFileExists(projectPath, model.ProjectSettings?.WasimSsgFile, "SSG", out ssgFile);
                }
            }

            // Nodal comes before line in the synthetic hydro slots, and the last five paths sit in
            // a nested inner tuple.
            return (validationMessage, DiFilePath, unitNodalFilePath, unitLineFilePath, TxFilePath, TyFilePath, TzFilePath, (RxFilePath, RyFilePath, RzFilePath, responseDatabaseFilePath, ssgFile));
        }
    }
}
