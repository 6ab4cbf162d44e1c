/*
 * Hosts an embedded CPython interpreter through Python.NET as the application's scripting service.
 * The constructor finds a Python home, either from preferences or by searching the system, and
 * loads its shared library. It starts the engine unless it is already running, creates one global
 * scope and runs Setup. Setup imports a transformer module written to the temp folder and executes
 * bundled helper scripts. Execute rewrites X.None enum accesses, passes the code through the
 * transformer's wrap_creations and runs the result in that global scope, where a
 * PythonScriptingContext keeps the variables. When initialization did not happen, Execute throws
 * while the other members return early or give empty results.
 */
using MELVENIX.Sigma.ApplicationCore.PythonHelpers.Scripting;
using OBBEBEX.Sigma.Scripting;
using OBBEBEX.Sigma.Scripting.Core;
using GALDALOR.Commons.ModelCore;
using Python.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Process = System.Diagnostics.Process;
using Trace = System.Diagnostics.Trace;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.ApplicationCore
{
    // Converts statements like PSPM.None to getattr(PSPM, "None").
    // The regex pattern will match any statement like X.None where X is a dotted
    // path of words, such as A.B.PSPM. String literals and comments are matched
    // first and kept as they are.
    public static partial class PythonScriptingServiceExtensions
    {
        /// <summary>
        /// Each regex match is a double-quoted literal, a single-quoted literal, a comment, or a
        /// dotted path followed by .None; only the last kind fills group 1. The rewrite is needed
        /// because None is a Python keyword, so X.None can't be written as attribute access.
        /// Example: `x = A.B.PSPM.None # PSPM.None` becomes `x = getattr(A.B.PSPM, "None") #
        /// PSPM.None`, because the comment is consumed as one match first.
        /// </summary>
        public static string ReplaceDotNetEnumNone(this string code)
        {
            return DotnetEnumRegex().Replace(code,
                                             match =>
                                             {
                                                 // Group 1 fails for literals and comments, which are
                                                 // returned unchanged.
                                                 if (!match.Groups[1].Success)
                                                     return match.Value;
                                                 // The greedy path backtracks to leave ".None" for
                                                 // the literal part of the pattern, so for
                                                 // A.B.PSPM.None the group holds A.B.PSPM.
                                                 string enumName = match.Groups[1].Value;

                                                 return $"getattr({enumName}, \"None\")";
                                             });
        }

        /// <summary>
        /// A string literal or a comment is matched as a whole before any X.None inside it, so
        /// text such as "a X.None" is left as it is; only group 1 (the enum path) is rewritten.
        /// </summary>
        [GeneratedRegex(@"""(?:\\.|[^""\\])*""|'(?:\\.|[^'\\])*'|#.*|\b(\w+(?:\.\w+)*)\.None\b")]
        private static partial Regex DotnetEnumRegex();
    }

    public class PythonScriptingService : IScriptingService, IScriptingServiceConfig, IDisposable
    {
        /// <summary>
        /// The transformer module name, path and temp folder are static, so every instance in the
        /// process shares one script file.
        /// </summary>
        private static readonly string TransformerScript;
        private static readonly string TempScriptPath;
        private static readonly string TempPath;

        private static readonly string PyUnitConversionFunction;

        /// <summary>
        /// Concept Python scripts to load. When not in scripted mode the
        /// "InternalPythonScripts" list is loaded as well.
        /// </summary>
        private static readonly IReadOnlyList<string> PythonScripts;

        /// <summary>
        /// Concept Python scripts to load only when not in scripted mode.
        /// </summary>
        private static readonly IReadOnlyList<string> InternalPythonScripts;

        private readonly IList<object> globalObjects = new List<object>();
        private readonly IList<Type> globalTypes = new List<Type>();
        private readonly IList<Type> knownTypes = new List<Type>();
        private readonly IScriptableQuantityProvider quantityProvider;
        private readonly IList<string> namespaces = new List<string>();
        /// <summary>
        /// Taken from the session's scripted mode. When it is true, clr is not imported and the
        /// internal scripts are not run.
        /// </summary>
        private readonly bool externallyInitialized;

        /// <summary>
        /// The imported transformer module, held as dynamic so that wrap_creations is called
        /// late-bound on each Execute.
        /// </summary>
        private dynamic transformer;

        private PythonScriptingContext scriptingContext;
        private PyModule globalScope;
        private string pythonHome;
        /// <summary>
        /// Set only after the engine and scope exist. Nearly every public member checks it first.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// True only when this instance called PythonEngine.Initialize; Dispose shuts the engine
        /// down only in that case.
        /// </summary>
        private bool shutDownPython;

        /// <summary>
        /// Runs once per process. It writes WrapObjectCreation.py into the temp folder under a
        /// random module name so that Setup can import it from sys.path.
        /// </summary>
        static PythonScriptingService()
        {
            PyUnitConversionFunction = ScriptLoader.LoadScript("UnitConversion.py", "Scripting.PythonScripts");

            PythonScripts = new List<string>
            {
                "_services.py",
                "FindConcept.py",
                "ResultsDirectory.py",
                "Rename.py",
                "DeleteConcept.py",
                "Default.py",
                "ExpandoWrapper.py",
                "CloseWorkspace.py",
                "Copy.py",
                "Paste.py",
                "SaveWorkspace.py",
                "DeferredReference.py",
            }.AsReadOnly();

            InternalPythonScripts = new List<string>
            {
                "Redirect.py",
            }.AsReadOnly();

            TempPath = Path.GetTempPath();

            // GetRandomFileName returns an 8.3-style name, which leaves eleven letters and digits
            // once the dot is removed, so five characters are always available. The result is a
            // valid Python module name, e.g. transformer_script_k3f9a.
            TransformerScript = "transformer_script_" +
                                Path.GetRandomFileName().Replace(".", string.Empty).Substring(0, 5);

            TempScriptPath = Path.Combine(TempPath, TransformerScript + ".py");

            File.WriteAllText(TempScriptPath, ScriptLoader.LoadScript("WrapObjectCreation.py", "Scripting.PythonScripts"));
        }

        /// <summary>
        /// When no usable Python home is found, the constructor returns with initialized left
        /// false. The service then exists but cannot execute code.
        /// </summary>
        public PythonScriptingService(IScriptableQuantityProvider quantityProvider, IPreferencesService preferencesService, ISessionInfo sessionInfo)
        {
            this.quantityProvider = quantityProvider;
            externallyInitialized = sessionInfo.ScriptedMode;


            var path = preferencesService.Get(PythonPreferenceKeys.PythonHome, string.Empty);

            // Is the current path invalid/not initialized?
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path) || string.IsNullOrEmpty(FindPythonDll(path)))
            {
                path = FindPythonHomeDirectory();

                // Can't find it - nothing more to do
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    return;
                }

                // A home found by searching is saved back to preferences, so later runs take the
                // first branch.
                preferencesService.Set(PythonPreferenceKeys.PythonHome, path);
            }

            InitializePython(path);
        }

        public IContext Context => scriptingContext;

        public IEnumerable<string> Namespaces => namespaces;

        public IEnumerable<Type> GlobalTypes => globalTypes;
        public IEnumerable<object> GlobalObjects => globalObjects;
        public IEnumerable<Type> KnownTypes => knownTypes;

        public static IEnumerable<string> FindPythonDlls()
        {
            if (!OperatingSystem.IsWindows())
            {
                // Outside Windows, the known shared-library folders are scanned for
                // libpython3*.so.
                return SharedLibraryFolders().SelectMany(d => Directory.EnumerateFiles(d, "libpython3*.so")).ToList();
            }

            // On Windows, `where python.exe` prints one path per line. The folder of each line is
            // searched for a versioned pythonXY.dll, and the unversioned python3.dll is dropped.
            // Example: a line ending in \Python312\python.exe yields python312.dll from that
            // folder.
            var psi = new ProcessStartInfo("where", "python.exe")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using var process = new Process();
            process.StartInfo = psi;
            try
            {
                process.Start();
                var result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                var paths = new List<string>();
                var lines = result.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    var d = Path.GetDirectoryName(line);
                    if (d is not null)
                    {
                        var pythonDlls = Directory.EnumerateFiles(d, "python*.dll")
                            .Where(py => !py.EndsWith("python3.dll"));
                        paths.AddRange(pythonDlls);
                    }
                }

                return paths;
            }
            catch
            {
                // Any exception, including a failure to start `where`, discards paths already
                // gathered and yields an empty list instead of an error.
                return [];
            }
        }

        public static string FindPythonHomeDirectory()
        {
            if (!OperatingSystem.IsWindows())
            {
                // Outside Windows the home is the folder of the system's Python shared library.
                return SharedLibraryFolders().FirstOrDefault(d => Directory.EnumerateFiles(d, "libpython3*.so").Any()) ?? string.Empty;
            }

            using var process = new Process();
            var psi = new ProcessStartInfo("where", "python.exe")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            process.StartInfo = psi;
            try
            {
                process.Start();
                var result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Only the first interpreter that `where` reports is used. Its folder becomes the
                // home, and empty output gives an empty string.
                var path = result.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                return string.IsNullOrEmpty(path) ? string.Empty : Path.GetDirectoryName(path);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>The folders that hold shared libraries on Linux (the Debian multiarch folder first).</summary>
        private static IEnumerable<string> SharedLibraryFolders() =>
            new[] { $"/usr/lib/{RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant().Replace("x64", "x86_64").Replace("arm64", "aarch64")}-linux-gnu", "/usr/lib", "/usr/local/lib" }
                .Where(Directory.Exists);

        private static string FindPythonDll(string path)
        {
            if (!OperatingSystem.IsWindows())
            {
                // Among several matches, the greatest name in descending order wins, e.g.
                // libpython3.11.so ahead of libpython3.10.so. No match gives an empty string.
                return Directory.EnumerateFiles(path, "libpython3*.so").OrderByDescending(f => f).FirstOrDefault() ?? string.Empty;
            }

            // On Windows this is the first versioned pythonXY.dll in the folder, skipping
            // python3.dll.
            return Directory.EnumerateFiles(path, "python*.dll")
                .Where(py => !py.EndsWith("python3.dll")).FirstOrDefault() ?? string.Empty;
        }

        private string FindPythonDll()
        {
            // Reads the pythonHome field, so InitializePython must set that field before calling
            // this overload.
            return FindPythonDll(pythonHome);
        }

        public void Dispose()
        {
            // The engine is shut down only when this instance started it and it is still running.
            // Variables are cleared and the context disposed first, while Python is still up.
            if (initialized && shutDownPython && PythonEngine.IsInitialized)
            {
                try
                {
                    scriptingContext?.UnbindAllVariables();
                    scriptingContext?.Dispose();
                    scriptingContext = null;
                    globalScope = null;
                    PythonEngine.Shutdown();
                }
                catch
                {
                    // If we can not shut down the python engine, then just continue
                    // There is no way to recover from this error, so just let the project continue
                }
            }

            // Reset even when another owner keeps Python running, so after Dispose this instance's
            // members return early and Execute throws.
            initialized = false;

            try
            {
                // Delete the temporary transformer script file
                if (File.Exists(TempScriptPath))
                {
                    File.Delete(TempScriptPath);
                }
            }
            catch (Exception)
            {
                Trace.WriteLine($"Could not delete temporary transformer script file {TempScriptPath}.");
            }
        }

        public void AddGlobalObject(object globalObject)
        {
            if (!initialized)
            {
                return;
            }
            // Objects are only recorded here and are not bound into the Python scope by this
            // method.
            globalObjects.Add(globalObject);
        }

        public void AddGlobalType(Type type)
        {
            if (!initialized)
            {
                return;
            }
            // The type is recorded once, but the import runs on every call. Example:
            // System.Text.StringBuilder gives "from System.Text import StringBuilder".
            if (!globalTypes.Contains(type))
            {
                globalTypes.Add(type);
            }

            var typeNamespace = type.Namespace;
            var command = $"from {typeNamespace} import {type.Name}";
            Execute(command);
        }

        public void AddKnownType(Type type)
        {
            if (!initialized)
            {
                return;
            }
            // Kept apart from globalTypes but handled the same way. UnbindAllVariables replays
            // both lists.
            if (!knownTypes.Contains(type))
            {
                knownTypes.Add(type);
            }

            var typeNamespace = type.Namespace;
            var command = $"from {typeNamespace} import {type.Name}";
            Execute(command);
        }

        public void AddNamespace(string name)
        {
            if (!initialized)
            {
                return;
            }
            // A namespace already recorded returns at once, so its star import runs only the first
            // time.
            if (namespaces.Contains(name))
            {
                return;
            }

            namespaces.Add(name);
            var command = $"from {name} import *";
            Execute(command);
        }

        public void BindVariable(string variableName, object value)
        {
            if (!initialized)
            {
                return;
            }

            // The context wraps globalScope, so the bound name becomes a module global visible to
            // code run by Execute.
            scriptingContext.BindVariable(variableName, value);
        }

        public void BindWrappedVariable(string variableName, object value, string wrapperClassName)
        {
            if (!initialized)
            {
                return;
            }

            scriptingContext.BindWrappedVariable(variableName, value, wrapperClassName);
        }

        public void UnbindVariable(string variableName)
        {
            if (!initialized)
            {
                return;
            }
            scriptingContext.UnbindVariable(variableName);
        }

        public void UnbindAllVariables()
        {
            if (!initialized)
            {
                return;
            }

            // Clearing the scope also removes clr, star-imported names, imported types and helper
            // definitions.
            scriptingContext.UnbindAllVariables();

            // Clearing the scope also removes clr, star-imported names, imported types and helper
            // definitions, so clr, namespaces, types and Setup are re-run to restore them.
            if (!externallyInitialized)
            {
                using (Py.GIL())
                {
                    globalScope.Import("clr");
                }
            }

            // The replay order matters: clr first, then namespaces, then types, then Setup, so
            // that helper scripts run with the same names available as at start-up.
            foreach (var ns in namespaces)
            {
                var command = $"from {ns} import *";
                Execute(command);
            }

            foreach (var type in globalTypes.Concat(knownTypes))
            {
                Execute($"from {type.Namespace} import {type.Name}");
            }

            Setup();
        }

        public IEnumerable<string> GetAllVariables()
        {
            return initialized ? scriptingContext.GetAllVariables() : [];
        }

        /// <summary>
        /// Always returns null when it succeeds. Results have to be read back with GetValue after
        /// the code stores them in a variable.
        /// </summary>
        public object Execute(string command, Func<string, int, bool> beforeStatementExecute = null,
            Func<string, int, Exception, bool> onStatementExecuted = null)
        {
            if (!initialized)
            {
                throw new InvalidOperationException("PythonScriptingService is not properly initialized. Check that Python version 3.10 or later is installed and that the Python installation directory is in the PATH environment variable.");
            }

            // Replace NONE enums with a valid Python function
            string pythonCommand = command.ReplaceDotNetEnumNone();

            using (Py.GIL())
            {
                try
                {
                    // The dynamic call returns a Python object that the cast turns into a CLR
                    // string. The module's globals dictionary is passed so that assignments
                    // persist between calls.
                    PythonEngine.Exec((string)transformer.wrap_creations(pythonCommand),
                        globalScope.Variables());

                    return null;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public object GetValue(string variableName)
        {
            return initialized ? scriptingContext.GetValue(variableName) : null;
        }

        public T GetValue<T>(string variableName)
        {
            // The result is cast directly. A missing name gives null, which throws when T is a
            // value type, and a value of another type throws InvalidCastException.
            return initialized ? (T) scriptingContext.GetValue(variableName) : default;
        }

        public bool HasVariable(string variableName)
        {
            return initialized && scriptingContext.HasVariable(variableName);
        }

        public void RegisterExtensionMethod<T>(string methodName, Expression<T> expression)
        {
        }

        /// <summary>
        /// The steps must run in this order: PythonDLL is set before Initialize, and
        /// BeginAllowThreads then releases the lock held by the initializing thread so that later
        /// Py.GIL() calls from any thread can take it.
        /// </summary>
        private void InitializePython(string pythonHomeDirectory)
        {
            pythonHome = pythonHomeDirectory;

            // Only initialize the PythonEngine if it has not been initialized
            if (!PythonEngine.IsInitialized)
            {
                // A missing library leaves initialized false and returns without throwing.
                var dll = FindPythonDll();
                if (!File.Exists(dll))
                {
                    Console.WriteLine("Python not found. The PythonScriptingService could not be initialized.");
                    return;
                }

                Runtime.PythonDLL = dll;

                PythonEngine.Initialize();
                PythonEngine.BeginAllowThreads();
                shutDownPython = true;
            }
            else
            {
                // Another owner already started the engine, so no library is looked up and this
                // instance never shuts it down.
                shutDownPython = false;
            }

            try
            {
                // Create the scope to put our variables into
                using (Py.GIL())
                {
                    globalScope = Py.CreateScope();
                }
                scriptingContext = new PythonScriptingContext(globalScope);

                if (!externallyInitialized)
                {
                    using (Py.GIL())
                    {
                        globalScope.Import("clr");
                    }
                }
                // Set before Setup because Setup calls Execute, which throws while this is false.
                initialized = true;

                Setup();
            }
            catch (Exception e)
            {
                Console.WriteLine($@"Error when initializing PythonScriptingService: {e.Message}");
                // On failure the partly built state is released through Dispose and the exception
                // is rethrown to the constructor's caller.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Runs at start-up and again after UnbindAllVariables. The temp folder must be on sys.path
        /// before the transformer import, and the transformer must exist before the first Execute.
        /// </summary>
        private void Setup()
        {
            using (Py.GIL())
            {
                dynamic sys = Py.Import("sys");

                sys.path.append(TempPath);

                transformer = Py.Import(TransformerScript);

                // Runs through PythonEngine.Exec directly, so this import skips the enum rewrite
                // and the transformer.
                PythonEngine.Exec(
                    "from GALDALOR.Sesam.Commons.ConceptCore import ConceptExistsException",
                    globalScope.Variables());
            }

            if (quantityProvider != null)
            {
                // Bound before the unit-conversion script runs, so the name is present in the
                // scope when that script executes.
                BindVariable("__quantity_provider__", quantityProvider);
                Execute(PyUnitConversionFunction);
            }

            Execute("from GALDALOR.Commons.ModelCore import Reference");

            foreach (var script in PythonScripts)
            {
                Execute(ScriptLoader.LoadScript(script, "Scripting.PythonScripts"));
            }

            // Scripted mode stops here, leaving out the internal scripts.
            if (externallyInitialized)
            {
                return;
            }

            foreach (var script in InternalPythonScripts)
            {
                Execute(ScriptLoader.LoadInternalScript(script, "Scripting.InternalPythonScripts"));
            }
        }
    }
}
