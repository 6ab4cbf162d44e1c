/*
 * Presents one scripting service that can switch between a JavaScript engine and an optional
 * Python engine. The constructor always builds the JavaScript service and tries to build the
 * Python one, recording success in ScriptingCapabilities and continuing without Python when that
 * fails. Setup calls such as namespaces, types, global objects and variable bindings are sent to
 * every engine that exists, while execution and variable queries go only to the active one.
 * Switching language through ScriptingLanguage copies configuration from the previous engine into
 * the new one and reinitialises auto-completion.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Commons.ModelCore;
using OBBEBEX.Sigma.Scripting;
using OBBEBEX.Sigma.Scripting.Core;
using GALDALOR.Commons.Scripting.AutoCompletion;

namespace OBBEBEX.Sigma.ApplicationCore
{
    public class ScriptingServiceProxy : IScriptingService, IScriptingServiceConfig, IScriptingLanguageSelector, IDisposable
    {
        private readonly IAutoCompletionProvider autoCompletionProvider;
        /// <summary>
        /// Always created, so it serves as the fallback whenever Python is unavailable.
        /// </summary>
        private readonly GALDALOR.Sesam.Commons.ApplicationCore.ScriptingService javaScriptService;
        /// <summary>
        /// Stays null when construction fails; every use goes through a null check.
        /// </summary>
        private readonly PythonScriptingService pythonScriptingService;
        private IScriptingService currentScriptingService;
        private IScriptingServiceConfig currentScriptingConfig;
        private ScriptingLanguage scriptingLanguage;

        public ScriptingServiceProxy(IScriptableQuantityProvider quantityProvider, IPreferencesService preferencesService, IAutoCompletionProvider autoCompletionProvider, ISessionInfo sessionInfo, ScriptingCapabilities scriptingCapabilities)
        {
            this.autoCompletionProvider = autoCompletionProvider;
            javaScriptService = new GALDALOR.Sesam.Commons.ApplicationCore.ScriptingService(quantityProvider);
            // On success, SupportsPython is set on the capabilities object passed in, so
            // constructing this proxy updates that shared object as a side effect.
            try
            {
                pythonScriptingService = new PythonScriptingService(quantityProvider, preferencesService, sessionInfo);
                scriptingCapabilities.SupportsPython = true;
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine("An error occurred during Python scripting service initialization. Exception chain:");
                
                // Walks the InnerException chain, indenting each level by two more spaces: an
                // outer error with one inner cause writes the outer message at column 0 and the
                // inner one after two spaces.
                var innerException = exception;
                var i = 0;
                while (innerException != null)
                {
                    System.Diagnostics.Trace.WriteLine($"{new string(' ', i * 2)}{innerException.Message}");
                    innerException = innerException.InnerException;
                    i++;
                }
            }
            // Engine selection starts on JavaScript whether or not Python started.
            currentScriptingConfig = javaScriptService;
            currentScriptingService = javaScriptService;
            scriptingLanguage = ScriptingLanguage.JavaScript;
        }

        public IContext Context => currentScriptingConfig?.Context;

        public IEnumerable<string> Namespaces => currentScriptingConfig?.Namespaces;
        public IEnumerable<Type> GlobalTypes => currentScriptingConfig?.GlobalTypes;
        public IEnumerable<object> GlobalObjects => currentScriptingConfig?.GlobalObjects;
        public IEnumerable<Type> KnownTypes => currentScriptingConfig?.KnownTypes;

        public ScriptingLanguage ScriptingLanguage
        {
            get { return scriptingLanguage; }
            set
            {
                var oldScriptingService = currentScriptingService;
                // Asking for Python when it failed to start selects the JavaScript service, yet
                // scriptingLanguage still stores Python, so the getter reports the requested
                // language rather than the engine in use.
                var newScriptingService = (value == ScriptingLanguage.Python && pythonScriptingService != null) ? (IScriptingService) pythonScriptingService : javaScriptService;
                currentScriptingService = newScriptingService;
                currentScriptingConfig = (IScriptingServiceConfig) newScriptingService;
                scriptingLanguage = value;

                // Namespaces, known types and global types of the previous engine are re-added to
                // the new one; when the same engine is kept, they are added to it again.
                if (oldScriptingService is IScriptingServiceConfig oldScriptingReference)
                {
                    oldScriptingReference.Namespaces.ForEach(ns => { currentScriptingService.AddNamespace(ns); });
                    oldScriptingReference.KnownTypes.ForEach(t => { currentScriptingService.AddKnownType(t); });
                    oldScriptingReference.GlobalTypes.ForEach(t => { currentScriptingService.AddGlobalType(t); });
                    
                    // Only copy global objects when service instance is replaced.
                    // Otherwise, copied objects will be disposed.
                    if (currentScriptingService != oldScriptingService)
                    {
                        oldScriptingReference.GlobalObjects.ForEach(o => { currentScriptingService.AddGlobalObject(o); });
                    }
                }

                // Auto-completion is re-seeded from the now-active engine's configuration after
                // every assignment, including one that keeps the same engine.
                if (currentScriptingService is IScriptingServiceConfig scriptingService)
                {
                    autoCompletionProvider?.Initialize(scriptingService.Context, scriptingService.Namespaces, scriptingService.GlobalTypes, scriptingService.GlobalObjects, scriptingService.KnownTypes);
                }
            }
        }

        /// <summary>
        /// Each Add and Bind method below goes to both engines rather than only the active one, so
        /// after a language switch the other engine already holds the same globals and variables.
        /// </summary>
        public void AddGlobalObject(object globalObject)
        {
            pythonScriptingService?.AddGlobalObject(globalObject);
            javaScriptService?.AddGlobalObject(globalObject);
        }

        public void AddGlobalType(Type type)
        {
            pythonScriptingService?.AddGlobalType(type);
            javaScriptService?.AddGlobalType(type);
        }

        public void AddKnownType(Type type)
        {
            pythonScriptingService?.AddKnownType(type);
            javaScriptService?.AddKnownType(type);
        }

        public void AddNamespace(string ns)
        {
            pythonScriptingService?.AddNamespace(ns);
            javaScriptService?.AddNamespace(ns);
        }

        public void BindVariable(string variableName, object value)
        {
            pythonScriptingService?.BindVariable(variableName, value);
            javaScriptService?.BindVariable(variableName, value);
        }

        public void BindWrappedVariable(string variableName, object value, string wrapperClassName)
        {
            pythonScriptingService?.BindWrappedVariable(variableName, value, wrapperClassName);
            javaScriptService?.BindWrappedVariable(variableName, value, wrapperClassName);
        }

        public void UnbindVariable(string variableName)
        {
            pythonScriptingService?.UnbindVariable(variableName);
            javaScriptService?.UnbindVariable(variableName);
        }

        public void UnbindAllVariables()
        {
            pythonScriptingService?.UnbindAllVariables();
            javaScriptService?.UnbindAllVariables();
        }

        /// <summary>
        /// From here on, queries and execution reach only the active engine; the other engine's
        /// variables are not consulted.
        /// </summary>
        public IEnumerable<string> GetAllVariables() => currentScriptingService?.GetAllVariables();

        public object Execute(string command, Func<string, int, bool> beforeStatementExecute = null, Func<string, int, Exception, bool> onStatementExecuted = null)
            => currentScriptingService?.Execute(command, beforeStatementExecute, onStatementExecuted);

        public object GetValue(string variableName) => currentScriptingService?.GetValue(variableName);

        public T GetValue<T>(string variableName) => currentScriptingService != null ? currentScriptingService.GetValue<T>(variableName) : default(T);
        
        public bool HasVariable(string variableName) => currentScriptingService?.HasVariable(variableName) ?? false;

        /// <summary>
        /// Extension methods are registered with the active engine only, unlike the Add methods,
        /// and the language setter does not copy them, so one registered before a switch is not
        /// available on the other engine.
        /// </summary>
        public void RegisterExtensionMethod<T>(string methodName, Expression<T> expression)
            => currentScriptingService?.RegisterExtensionMethod<T>(methodName, expression);

        #region IDisposable

        /// <summary>
        /// Only the Python engine is disposed here; the JavaScript service is not touched.
        /// </summary>
        public void Dispose()
        {
            pythonScriptingService?.Dispose();
        }

        #endregion
    }
}
