/*
 * Runs script files against the current workspace, and forwards direct script calls to a wrapped
 * executor. ExecuteScriptFromFile first resolves the path, then turns a supported HydroD 4 clean
 * js-file into a translated file saved next to the workspace file. It then rewrites deprecated
 * concept names in the script text and runs the script through the workspace service, not the
 * wrapped executor. Afterwards it validates every validatable object in the workspace. RunScript
 * and LogScriptReference hand their arguments unchanged to the executor given to the constructor.
 */
namespace GALDALOR.Sesam.WorkspaceAdapters
{
    using System;
    using System.IO;
    using System.Linq;
    using GALDALOR.Commons.ModelCore;
    using GALDALOR.HydroD.HydroD4JsTranslate;
    using GALDALOR.Sesam.Commons.ApplicationCore;
    using GALDALOR.Sesam.Commons.ConceptCore;

    public class FileBasedScriptExecutorProxy : IWorkspaceScriptExecutor
    {
        private IWorkspaceScriptExecutor _workspaceScriptExecutor;

        public FileBasedScriptExecutorProxy(IWorkspaceScriptExecutor workspaceScriptExecutor)
        {
            _workspaceScriptExecutor = workspaceScriptExecutor;
        }

        /// <summary>
        /// A relative path is tried against the process's current directory first, then against the
        /// workspace startup directory; a null path ends in ArgumentNullException at the bottom.
        /// </summary>
        public void ExecuteScriptFromFile(IWorkspaceService workspaceService, string filePath, bool undoTransaction = true)
        {
            if (filePath != null)
            {
                if (!File.Exists(filePath))
                {
                    // If filePath is already rooted, Path.Combine returns it unchanged, so this
                    // retry only matters for relative paths.
                    filePath = Path.Combine(workspaceService.GetCurrentWorkspace().StartupDirectory, filePath);
                    if (!File.Exists(filePath))
                    {
                        throw new InvalidOperationException(filePath + " doesn't exist.");
                    }
                }
                else
                {
                    // The path exists as given, so it is made absolute against the current
                    // directory; later the script's directory is taken from this path.
                    filePath = PathUtilities.GetAbsolutePath(Directory.GetCurrentDirectory(), filePath);
                }

                // Starts as the resolved file and is replaced by the translated file only when one
                // is written, so the later read and startup directory follow whichever file
                // actually runs.
                string effectiveFilePath = filePath;
                if (Translator.IsSupportedHydroD4CleanJsFile(filePath))
                {
                    // The translated file goes in the directory of the workspace file, not beside
                    // the source script.
                    string translationTargetDir = Path.GetDirectoryName(workspaceService.GetCurrentWorkspace().GetFileName());
                    var hydroD4Translator = new Translator(filePath, translationTargetDir);
                    TranslationResult translationResult = hydroD4Translator.Translate();
                    // Example: "model.js" becomes "model_translated.js", overwriting any earlier
                    // translation of the same name.
                    string translatedFileName = Path.GetFileNameWithoutExtension(filePath) + "_translated.js";

                    // Path.GetDirectoryName returns null when the workspace file name carries no
                    // directory, and then no translated file is written or traced.
                    if (translationTargetDir != null)
                    {
                        string translatedFilePath = Path.Combine(translationTargetDir, translatedFileName);

                        // The cast throws InvalidCastException if the workspace service does not
                        // also implement ILocalizable.
                        ILocalizable trace = (ILocalizable)workspaceService;
                        trace.TraceLine(translationResult.FileLocationInfo);
                        trace.TraceLine("Translated file: " + translatedFilePath);

                        if (translationResult.LimitationInfo != null && translationResult.LimitationInfo.Count > 0)
                        {
                            trace.TraceLine("");
                            trace.TraceLine("");
                            foreach (string limitationMessage in translationResult.LimitationInfo)
                            {
                                trace.TraceLine(limitationMessage);
                            }
                        }

                        using (var writer = new StreamWriter(translatedFilePath))
                        {
                            writer.Write(translationResult.HydroD5Scripts);

                            // Limitation messages are appended inside a block comment so the
                            // translated file stays valid script while still recording what was
                            // not carried over.
                            if (translationResult.LimitationInfo != null && translationResult.LimitationInfo.Count > 0)
                            {
                                writer.WriteLine();
                                writer.WriteLine("/*");
                                writer.WriteLine("Summary of commands found on HydroD 4 js-file which is not supported or has limitations when translating to new version of HydroD: ");
                                writer.WriteLine("");
                                foreach (string limitationMessage in translationResult.LimitationInfo)
                                {
                                    writer.WriteLine(limitationMessage);
                                }

                                writer.WriteLine("*/");
                            }
                            else
                            {
                                writer.WriteLine();
                                writer.WriteLine("// All commands on HydroD 4 js-file successfully translated.");
                                trace.TraceLine("All commands on HydroD 4 js-file successfully translated.");
                            }
                        }

                        effectiveFilePath = translatedFilePath;
                    }

                    // The units check comes after the translated file is written, so that file and
                    // the trace output exist even when this throws.
                    if (!translationResult.AreInputUnitsSupported)
                    {
                        throw new InvalidOperationException("The HydroD 4 clean js-file is not supported.");
                    }
                }
                else if (Translator.IsNotSupportedHydroD4CleanJsFile(filePath))
                {
                    throw new InvalidOperationException("The HydroD 4 clean js-file is not supported. The file must be created from version 4.10 or later.");
                }

                string scriptCode = File.ReadAllText(effectiveFilePath);

                // Runs on every script, translated or not; the callback traces each deprecated
                // name and its replacement as it is rewritten.
                if (Translator.ContainsDeprecatedConcepts(scriptCode))
                {
                    ILocalizable trace = (ILocalizable)workspaceService;
                    scriptCode = Translator.TranslateDeprecatedConcepts(
                        scriptCode,
                        (deprecatedName, replacementName) =>
                        {
                            trace.TraceLine(deprecatedName + " is deprecated. Concept is changed to " + replacementName + ".");
                        });
                }


                // Checked only after translation, so a non-scriptable workspace still gets a
                // translated file written before failing.
                if (!(workspaceService.GetCurrentWorkspace() is IScriptableObject))
                {
                    throw new InvalidOperationException("Current workspace is not scriptable.");
                }

                try
                {
                    // While the script runs, the workspace startup directory is set to the
                    // script's own directory for the duration of the call.
                    using (new WorkspaceService.SettingStartupDirectoryScope(workspaceService.GetCurrentWorkspace(), Path.GetDirectoryName(effectiveFilePath)))
                    {
                        workspaceService.ExecuteScript(scriptCode, new ScriptExecutionOptions { SupportUndo = undoTransaction });
                    }
                }
                finally
                {
                    IWorkspace workspace = workspaceService.GetCurrentWorkspace();
                    if (workspace != null)
                    {
                        // ToArray takes a snapshot so that validation changing the object tree
                        // cannot disturb the enumeration.
                        foreach (ValidatableObject validatableObject in workspace.GetDescendants(true).OfType<ValidatableObject>().ToArray())
                        {
                            validatableObject.Validate();
                        }
                    }
                }

                return;
            }

            throw new ArgumentNullException("filePath");
        }

        public object RunScript(string commands, ScriptExecutionOptions options)
        {
            return _workspaceScriptExecutor.RunScript(commands, options);
        }

        public void LogScriptReference(string statement)
        {
            _workspaceScriptExecutor.LogScriptReference(statement);
        }
    }
}
