/*
 * Classifies HydroD script files by the version in their first line and translates a version
 * 4.10-or-later clean JS export into a workspace script. The constructor finds every concrete
 * H4ConceptBase in the assembly and keys it by concept type. Translate resets the shared static
 * Workspace and TranslationBuilder, then splits the file into concept blocks at separator lines.
 * It hands each block to the translator registered for its type and wraps the output in fixed
 * prelude and trailer text. The units and limitation notes that the blocks leave in Workspace go
 * into the result. Static members such as Workspace and ConceptBlocks are shared by all Translator
 * instances.
 */
using GALDALOR.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons.IO;
using GALDALOR.Sesam.Commons.IO.NET;
using QuantityTypes;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate
{
    public partial class Translator
    {
        public static HydroModelIntermediateData HydroModel = new HydroModelIntermediateData();

        /// <summary>
        /// Shared by all instances and replaced at the start of each Translate run; after the
        /// blocks are translated, its units, feature lists and input-unit flag are read to build
        /// the result.
        /// </summary>
        public static WorkspaceIntermediateData Workspace = new WorkspaceIntermediateData();
        /// <summary>
        /// Holds the Workspace instance it was built with, so it must be rebuilt whenever Workspace
        /// is replaced, as Translate does.
        /// </summary>
        public static TranslationBuilder TranslationBuilder = new TranslationBuilder(Translator.Workspace);

        /// <summary>
        /// Holds only the blocks of the run in progress; Translate empties it after translating or
        /// on failure.
        /// </summary>
        public static List<ConceptBlock> ConceptBlocks { get; private set; }

        /// <summary>
        /// Accepts only major 4 with minor 10 or more; for example, a D4.9 header gives (4, 9),
        /// which fails here and passes IsNotSupportedHydroD4CleanJsFile. A header that does not
        /// match gives (0, 0), which fails all three version checks.
        /// </summary>
        public static bool IsSupportedHydroD4CleanJsFile(string filePath)
        {
            if (!IsValidFilePath(filePath))
            {
                return false;
            }
            try
            {
                // First throws on an empty file, and the catch below turns that into false, as it
                // does for read errors.
                string firstLine = File.ReadLines(filePath).First();
                var version = GetHydroDScriptVersion(firstLine);
                return version.Item1 == 4 && version.Item2 >= 10;
            }
            catch (Exception)
            {               
                return false;
            }
        }

        public static bool IsNotSupportedHydroD4CleanJsFile(string filePath)
        {
            if (!IsValidFilePath(filePath))
            {
                return false;
            }
            try
            {
                string firstLine = File.ReadLines(filePath).First();
                var version = GetHydroDScriptVersion(firstLine);
                return version.Item1 == 4 && version.Item2 < 10;
            }
            catch (Exception)
            {               
                return false;
            }
        }

        public static bool IsHydroD9ScriptFile(string filePath)
        {
            if (!IsValidFilePath(filePath))
            {
                return false;
            }
            try
            {
                string firstLine = File.ReadLines(filePath).First();
                var version = GetHydroDScriptVersion(firstLine);
                // Only the major number decides, so any minor version of 9 passes.
                return version.Item1 == 9;
            }
            catch (Exception)
            {               
                return false;
            }
        }

        public static bool ContainsDeprecatedConcepts(string scriptContent)
        {
            return DeprecatedConcepts.DeprecatedConceptTranslator.ContainsDeprecatedConcepts(scriptContent);
        }

        public static string TranslateDeprecatedConcepts(string scriptContent)
        {
            return DeprecatedConcepts.DeprecatedConceptTranslator.Translate(scriptContent);
        }

        public static string TranslateDeprecatedConcepts(string scriptContent, Action<string, string> onDeprecatedConceptFound)
        {
            return DeprecatedConcepts.DeprecatedConceptTranslator.Translate(scriptContent, onDeprecatedConceptFound);
        }


        // Regex for js-code of HydroD clean file. Captures version numbers.Example:
        // Sample eg: // Exported using: HydroD D4.10-01 started 08-Mar-2022 11:16:18
        public static readonly Regex CleanJsFileRegex = HydroDVersion();

        /// <summary>
        /// Validates the file path for safe access
        /// </summary>
        /// <param name="filePath">The file path to validate</param>
        /// <returns>True if the file path is valid, otherwise false</returns>
        private static bool IsValidFilePath(string filePath)
        {
            // Ensure the file path is absolute
            if (!Path.IsPathFullyQualified(filePath))
            {
                return false;
            }

            // Ensure no directory traversal (e.g., ".." in the path)
            if (filePath.Contains(".."))
            {
                // Any ".." substring rejects the path, including one inside a file name such as
                // a..b.js.
                return false;
            }

            // Ensure only .js files are processed
            if (!filePath.EndsWith(".js", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Check for invalid path characters
            if (Path.GetInvalidPathChars().Any(filePath.Contains))
            {
                return false;
            }

            // Reached only when the path is fully qualified, free of "..", ends in .js (any letter
            // case) and holds no invalid path characters.
            return true;
        }

        /// <summary>
        /// Gets the HydroD version from the first line of the clean file. Returns a tuple of major and minor version numbers.
        /// Example: "// Exported using: HydroD D4.10-01 started 08-Mar-2022 11:16:18" will return (4, 10).
        /// </summary>
        /// <param name="firstLine">
        /// The first line of the clean file containing version information.
        /// </param>
        /// <returns>
        /// A tuple containing major and minor version numbers.
        /// </returns>
        public static Tuple<int, int> GetHydroDScriptVersion(string firstLine)
        {
            // (0, 0) is the "unknown" result; no version check accepts major 0.
            if (string.IsNullOrEmpty(firstLine))
            {
                return new Tuple<int, int>(0, 0);
            }
            var match = CleanJsFileRegex.Match(firstLine);
            if (!match.Success)
            {
                return new Tuple<int, int>(0, 0);
            }
            // Group 2 is the major digits and group 3 the minor; for "D4.10-01", group 1 is the
            // whole token, group 2 is "4", group 3 is "10" and group 4 is "01".
            var verMajor = match.Groups[2].Value;
            var verMinor = match.Groups[3].Value;
            try
            {
                // \d+ can capture more digits than int holds; int.Parse then throws
                // OverflowException, and the catch returns (0, 0).
                var verMajorInt = int.Parse(verMajor);
                var verMinorInt = int.Parse(verMinor);
                return new Tuple<int, int>(verMajorInt, verMinorInt);
            }
            catch (Exception)
            {
                return new Tuple<int, int>(0, 0);
            }
        }

        /// <summary>
        /// The line must start with "//", optionally followed by one whitespace character. Group 1
        /// is the version token, groups 2 to 4 are major, minor (one or two digits) and a two-digit
        /// build number, and group 5 is the timestamp in either of two layouts.
        /// </summary>
        [GeneratedRegex(@"^\/\/\s?Exported using: HydroD ([V|D](\d+)\.(\d{1,2})-(\d{2})) started (\d{2}-[A-Z][a-z]{2}-\d{4} \d{2}:\d{2}:\d{2}|\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2})")]
        private static partial Regex HydroDVersion();

        /// <summary>
        /// Counts a path as absolute only when it begins with a drive letter, a colon and a
        /// backslash; UNC paths and paths starting with "/" do not match.
        /// </summary>
        [GeneratedRegex(@"^[a-zA-Z]:\\.*")]
        private static partial Regex AbsoluteRegex();

        private static bool IsAbsolutePath(string path)
        {
            return AbsoluteRegex().IsMatch(path);
        }

        public static SuperElementModel? GetModel(string jsFemPath, string cleanJsFilePath)
        {
            try
            {
                // CodeBase is a URI, so its path is unescaped to turn sequences such as %20 back
                // into spaces before the directory is taken.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase!);
                var dllPath = Uri.UnescapeDataString(uri.Path);
                var targetDir = Path.GetDirectoryName(dllPath);

                // The FEM path is made relative to the directory of this assembly, not to the
                // workspace folder.
                var femFilePath = GetFemFilePath(jsFemPath, cleanJsFilePath, targetDir!);


                // Path.Combine returns its second argument when that argument is rooted, so an
                // absolute drive path from GetFemFilePath ignores targetDir.
                SuperElementModel model = SuperElementModel.Load(new SuperElementProvider(Path.Combine(targetDir!, femFilePath)));

                return model;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing FEM file or a load error, is written to the
                // trace output and reported as a null model.
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the FEM file path for the given JS file path.
        /// </summary>
        /// <remarks>Example 1: 
        /// cleanJsFilePath  -  C:\Users\USERNAME\Sesam\GALDALOR.HydroD.GateWayService\bin\Debug\net10.0\Workspaces\Map\Workspace.js
        /// jsFemPath        -  ./tests\GALDALOR.HydroD4TranslateTest\WorkspaceData/HullCard.FEM.js
        /// targetDir        -  C:\Users\USERNAME\Sesam
        /// Return           -  GALDALOR.HydroD.GateWayService\bin\Debug\net10.0\Workspaces\Map\tests\GALDALOR.HydroD4TranslateTest\WorkspaceData\HullCard.FEM.js
        /// Example 2:
        /// cleanJsFilePath  -  tests\GALDALOR.HydroD4TranslateTest\WorkspaceData\Workspace.js
        /// jsFemPath        -  ./HullCard.FEM.js
        /// targetDir        -  C:\Users\USERNAME\Sesam
        /// Return           -  GALDALOR.HydroD.GateWayService\bin\Debug\net10.0\Workspaces\Map\tests\GALDALOR.HydroD4TranslateTest\WorkspaceData\HullCard.FEM.js
        /// </remarks>
        private static string GetFemFilePath(string jsFemPath, string cleanJsFilePath, string targetDir)
        {
            try
            {
                // Script paths use "/", and converting them lets a path such as "C:/x.FEM" match
                // AbsoluteRegex where the separator is a backslash.
                jsFemPath = jsFemPath.Replace('/', Path.DirectorySeparatorChar);

                if (IsAbsolutePath(jsFemPath)) return jsFemPath; //"./C:\..."
                
                // MakeRelativeUri treats a base without a trailing separator as a file and works
                // from its parent, so the separator keeps the last folder in the base.
                if (!targetDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    targetDir = targetDir + Path.DirectorySeparatorChar;
                }

                FileInfo fileInfo = new FileInfo(cleanJsFilePath);
                // The FEM path is resolved against the folder of the clean file, and GetFullPath
                // collapses "." and "..". For example, the clean file C:\A\W\Workspace.js with
                // "./Hull.FEM.js" gives C:\A\W\Hull.FEM.js; against the base C:\A\B\ that becomes
                // "../W/Hull.FEM.js" below.
                var path = Path.GetFullPath(Path.Combine(fileInfo.Directory!.FullName, jsFemPath));

                if (string.IsNullOrEmpty(targetDir))
                {
                    return path;
                }

                //Convert to Uri
                Uri fullPath = new Uri(targetDir);

                // MakeRelativeUri returns escaped text with "/" separators, so the next step swaps
                // in the platform separator and unescapes it; for example, "../W/Hull.FEM.js"
                // becomes ..\W\Hull.FEM.js.
                Uri fileUri = new Uri(path);

                //Calculate relative path
                var relativePath = Uri.UnescapeDataString(fullPath.MakeRelativeUri(fileUri).ToString().Replace('/', Path.DirectorySeparatorChar));

                return relativePath;
            }
            catch (Exception)
            {
                // On any failure the caller gets the input path with its separators already
                // converted.
                return jsFemPath;
            }
        }

        /// <summary>
        /// Returns the transformed JS FEM file path, ensuring it starts with the workspace folder path.
        /// </summary>
        /// <param name="jsFemPath">File path specified in clean js file</param>
        /// <param name="cleanJsFilePath">Path of the clean js file</param>
        /// <param name="workspaceFolderPath">The folder path in which the clean js file is located</param>
        /// <returns>Path of the FEM file to be written in output file</returns>
        public static string GetTranslatedFilePath(string jsFemPath, string cleanJsFilePath, string workspaceFolderPath)
        {
            var femFilePath = GetFemFilePath(jsFemPath, cleanJsFilePath, workspaceFolderPath);
            // Each separator is doubled, so a\b.FEM.js becomes a\\b.FEM.js; inside a script string
            // literal, a single backslash would be read as an escape.
            return femFilePath.Replace(Path.DirectorySeparatorChar.ToString(), Path.DirectorySeparatorChar + Path.DirectorySeparatorChar.ToString());
        }

        public string CleanJsFilePath
        {
            get;
        }
        public string WorkspaceFolderPath
        {
            get;
        }

        public Dictionary<string, H4ConceptBase> ConceptTranslatorDictionary = new Dictionary<string, H4ConceptBase>();

        /// <summary>
        /// Each concrete H4ConceptBase subclass in this assembly must have a public parameterless
        /// constructor, or Activator.CreateInstance throws and construction fails.
        /// </summary>
        public Translator(string cleanJsFilePath, string workspaceFolderPath)
        {
            this.CleanJsFilePath = cleanJsFilePath;
            this.WorkspaceFolderPath = workspaceFolderPath;

            // Populate the dictionary with all concrete implementations of H4ConceptBase
            var translatorTypes = Assembly.GetExecutingAssembly()
              .GetTypes()
             .Where(myType => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(H4ConceptBase)));

            foreach (var translatorType in translatorTypes)
            {
                var translator = (H4ConceptBase)Activator.CreateInstance(translatorType)!;
                // Dictionary.Add throws on a repeated key, so every translator must report a
                // distinct ConceptType.
                ConceptTranslatorDictionary.Add(translator.ConceptType, translator);
            }
        }

        private TranslationResult TranslateConceptBlock(IEnumerable<ConceptBlock> conceptBlocks)
        {
            //Return Values...........................................
            var sb = new StringBuilder();

            // Creates the fixed set of top-level workspace folders; the concept output appended
            // below is written after these lines.
            sb.AppendLine("Workspace = Reference(\"/Workspace\");");
            sb.AppendLine("Environment = new EnvironmentFolder(Workspace, \"Environment\");");
            sb.AppendLine("Properties = new CompartmentPropertiesFolder(Workspace, \"Properties\");");
            sb.AppendLine("StabilityProperties = new StabilityPropertiesFolder(Workspace, \"StabilityProperties\");");
            sb.AppendLine("Models = new ModelsFolder(Workspace, \"Models\");");
            sb.AppendLine("HydroModels = new HydroModelsFolder(Workspace, \"HydroModels\");");
            sb.AppendLine("Rules = new RulesFolder(Workspace, \"Rules\");");
            sb.AppendLine("Plots = new PlotsFolder(Workspace, \"Plots\");");
            sb.AppendLine("Tables = new TablesFolder(Workspace, \"Tables\");");
            sb.AppendLine("Pictures = new PicturesFolder(Workspace, \"Pictures\");");
            sb.AppendLine("Analyses = new AnalysesFolder(Workspace, \"Analyses\");");
            sb.AppendLine("Reports = new ReportsFolder(Workspace, \"Reports\");");
            sb.AppendLine("ViewSettings = new ViewSettingsFolder(Workspace, \"ViewSettings\");");
            sb.AppendLine("Wizards = new WizardsFolder(Workspace, \"Wizards\");");
            sb.AppendLine("//");

            // Re-references Properties by path and adds the four default property objects under
            // it.
            sb.AppendLine("Properties = Reference(\"/Workspace/Properties\");");
            sb.AppendLine("Contents1 = new Contents(Properties, \"Contents1\");");
            sb.AppendLine("FillingFractions1 = new FillingFractions(Properties, \"FillingFractions1\");");
            sb.AppendLine("Permeabilities1 = new Permeabilities(Properties, \"Permeabilities1\");");
            sb.AppendLine("StructureReductions1 = new StructureReductions(Properties, \"StructureReductions1\");");
            sb.AppendLine("//");

            // Foreach H4 concept block in the Clean JS file, invoke the appropriate concept implementation.
            foreach (var conceptBlock in conceptBlocks)
            {
                var conceptType = conceptBlock.ConceptType;

                // Lookup is by exact, case-sensitive concept type text; each block is translated
                // with this instance's clean file and workspace paths.
                if (ConceptTranslatorDictionary.TryGetValue(conceptType, out var translator))
                {
                    var converterdStr = translator.TranslateConceptBlock(conceptBlock, this.CleanJsFilePath, this.WorkspaceFolderPath);
                    sb.Append(converterdStr);
                }
                else
                {
                    //The concept is not implemented.
                    var unsupported = new StringBuilder();
                    // Blocks with no registered translator are kept as comments, so their original
                    // lines still appear in the output.
                    unsupported.AppendLine("// " + conceptType + " is not supported");
                    foreach (var line in conceptBlock.BlockLines)
                    {
                        unsupported.AppendLine("// " + line);
                    }
                    sb.Append(unsupported);
                }
            }

            //Add ViewSetting... This is hardcoded......
            sb.AppendLine(ConceptBlock.Separator);
            // A separator line comes first, so the view setting forms its own block after the
            // translated concepts.
            sb.AppendLine("// ViewSettings - ViewSetting1");
            sb.AppendLine("ViewSettings = Reference(\"/Workspace/ViewSettings\");");
            sb.AppendLine("ViewSetting1 = new ViewSetting(ViewSettings, \"ViewSetting1\");");
            sb.AppendLine("ViewSetting1.OpenWhenLoaded = true;");
            sb.AppendLine("HydroViewSetting1 = new HydroViewSetting(ViewSetting1, \"HydroViewSetting1\");");

            // Built after the loop so that unit values recorded on the shared Workspace during
            // translation are known, yet placed before the main text in the result.
            var AddToWorkspace = new StringBuilder();
            AddToWorkspace.AppendLine("//");
            AddToWorkspace.AppendLine("Workspace.ShowScientificNotationGreaterThanOrEqualTo = 100000;");
            AddToWorkspace.AppendLine("Workspace.NumberOfDigits = 5;");
            AddToWorkspace.AppendLine("Workspace.ShowScientificNotationLessThan = 0.1;");
            // An empty or null LengthUnit falls back to "m", and an empty MassUnit below falls
            // back to "kg".
            if (string.IsNullOrEmpty(Translator.Workspace.LengthUnit))
            {
                AddToWorkspace.AppendLine("Workspace.LengthUnit = \"m\";");
            }
            else
            {
                AddToWorkspace.AppendLine($"Workspace.LengthUnit = \"{Translator.Workspace.LengthUnit}\";");
            }
            if (string.IsNullOrEmpty(Translator.Workspace.MassUnit))
            {
                AddToWorkspace.AppendLine("Workspace.MassUnit = \"kg\";");
            }
            else
            {
                AddToWorkspace.AppendLine($"Workspace.MassUnit = \"{Translator.Workspace.MassUnit}\";");
            }
            AddToWorkspace.AppendLine("//");

            var limitationInfo = new List<string>();
            // Each section is emitted only when its dictionary has entries; the values are sorted,
            // so the report order does not depend on insertion order.
            if (Translator.Workspace.FeaturesNotSupported.Count > 0)
            {
                limitationInfo.Add("Translation of the following specified features is NOT supported:");
                limitationInfo.Add(string.Empty);           
                limitationInfo.Add("-----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------");
                limitationInfo.Add("Feature                                                                 Note");
                limitationInfo.Add("-----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------");
                limitationInfo.AddRange(Translator.Workspace.FeaturesNotSupported.Values.OrderBy(x => x));
                limitationInfo.Add("-----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------");
                limitationInfo.Add(string.Empty);
                limitationInfo.Add(string.Empty);
            }
            if (Translator.Workspace.FeaturesWithLimitation.Count > 0)
            {
                limitationInfo.Add("Translation of the following specified features has limitations:");
                limitationInfo.Add(string.Empty);
                limitationInfo.Add("-----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------");
                limitationInfo.Add("Feature                                                                 Note");
                limitationInfo.Add("-----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------");
                limitationInfo.AddRange(Translator.Workspace.FeaturesWithLimitation.Values.OrderBy(x => x));
                limitationInfo.Add("-----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------");
            }

            // Both branches build the same result; the unsupported case only adds the note below
            // to LimitationInfo, and the script text is still returned.
            if (Translator.Workspace.IsInputUnitSupported)
            {
                return new TranslationResult
                {
                    HydroD5Scripts = AddToWorkspace.ToString() + sb.ToString(),
                    LimitationInfo = limitationInfo,
                    AreInputUnitsSupported = Translator.Workspace.IsInputUnitSupported,
                    InputUnitsInfo = Translator.Workspace.InputUnitInformation,
                };
            }
            else
            {
                // A blank line separates this note from any feature tables above it.
                limitationInfo.Add(string.Empty);
                limitationInfo.Add("The specified combination of input units for Length,Force and Mass is not supported. The translated js-file is not valid, and reading the file will result in an empty workspace.\r\n" +
                    "Combinations of units supported are: Length,Force,Mass = m,N,kg : m,kN,tonne : mm,N,tonne : ft,lbf,slug : ft,lbf,lb : ft,kipf,kips : in,lbf,lb : in,kipf,kips");
                return new TranslationResult
                {
                    HydroD5Scripts = AddToWorkspace.ToString() + sb.ToString(),
                    LimitationInfo = limitationInfo,
                    AreInputUnitsSupported = Translator.Workspace.IsInputUnitSupported,
                    InputUnitsInfo = Translator.Workspace.InputUnitInformation,
                };
            }
        }


        public TranslationResult Translate()
        {
            try
            {
                // Replacing the static data keeps units and feature notes from an earlier run out
                // of this one; TranslationBuilder is rebuilt next so it refers to the new
                // instance.
                Translator.Workspace = new WorkspaceIntermediateData(); // Reset the Workspace data model.
                TranslationBuilder = new TranslationBuilder(Translator.Workspace);
                
                // Enumerate the file and get the list of concept blocks
                StringBuilder fileLocationInfo = new StringBuilder();
                // ToList forces the lazy reader to run to the end. That fills fileLocationInfo,
                // and it is also where an invalid path raises its ArgumentException inside this
                // try.
                ConceptBlocks = ExtractConceptBlocks(this.CleanJsFilePath, fileLocationInfo).ToList();

                var validationCode = TranslateConceptBlock(ConceptBlocks);

                // Set only after extraction, because the location text is written while the first
                // line is read.
                validationCode.FileLocationInfo = fileLocationInfo.ToString();

                // Clear the list
                ConceptBlocks.Clear();

                return validationCode;
            }
            catch (Exception ex)
            {
                // Clear the list
                ConceptBlocks?.Clear();

                // On failure the result carries only the exception text; scripts and limitation
                // info are left unset.
                return new TranslationResult { ErrorMessage = ex.ToString() };
            }
        }

        /// <summary>
        /// Extracts concept block from given clean js file.
        /// </summary>
        /// <remarks>
        /// Reads the specified clean JavaScript file from HydroD 4.10 and scans for concept blocks.
        /// It accumulates lines until a line containing the concept block separator is encountered.
        /// When a full concept block is detected a new concept block object is created
        /// and returned as an enumeralble concept block.
        /// Lines that contain "//" (e.g., comments) and empty lines are ignored.
        /// </remarks>

        public static IEnumerable<ConceptBlock> ExtractConceptBlocks(string cleanJsFilePath, StringBuilder? fileLocationInfo = null)
        {
            // This method uses yield, so the path check and this exception run at the first
            // MoveNext, not when the method is called.
            if (!IsValidFilePath(cleanJsFilePath))
            {
                throw new ArgumentException("Invalid file path specified", nameof(cleanJsFilePath));
            }

            using (StreamReader reader = new StreamReader(cleanJsFilePath))
            {
                var conceptBlockLines = new List<string>();
                var isFirstLine = true;

                while (!reader.EndOfStream)
                {       
                    var line = reader.ReadLine();

                    // The header line is also passed through the checks below, and it is dropped
                    // there because it contains "//".
                    if (isFirstLine)
                    {
                        if (line != null)
                        {
                            // If the header does not match, Groups[1].Value is an empty string, so
                            // the message shows no version.
                            string hydroDVersion = CleanJsFileRegex.Match(line).Groups[1].Value;
                            fileLocationInfo?.AppendLine(); 
                            fileLocationInfo?.Append("Workspace is created from clean JS file of HydroD " + hydroDVersion + ": " + cleanJsFilePath);
                        }
                        isFirstLine = false;
                    }

                    // A separator line closes the current block and is never itself added to a
                    // block.
                    if (line != null && line.Contains(ConceptBlock.Separator))
                    {
                        // Consecutive separators, or a separator at the very start, produce no
                        // empty blocks.
                        if (conceptBlockLines.Count > 0)
                        {                              
                            yield return new ConceptBlock(conceptBlockLines);
                        }

                        conceptBlockLines = new List<string>();
                        continue;
                    }

                    // Any line containing "//" anywhere, even after code, is dropped, as are lines
                    // that are blank after trimming.
                    if (line != null && !line.Contains("//") && line.Trim().Length > 0) //ignore comments and empty lines
                    {
                        conceptBlockLines.Add(line);
                    }
                }

                // Lines after the last separator still form a final block, so a file without
                // separators yields one block.
                if (conceptBlockLines.Count > 0)
                {
                    yield return new ConceptBlock(conceptBlockLines);
                }
            }
        }
    }
}
