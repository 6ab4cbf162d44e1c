using System;
using System.Diagnostics;
using System.Linq.Expressions;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore {
    /// <summary>
    /// Extension class for concept classes.
    /// </summary>
    public abstract class ConceptExtension : IExtension {
        /// <summary>
        /// Base for extensions that register model types for scripting.
        /// </summary>
        readonly IScriptingService scriptingService;
        readonly IScriptBuilder scriptBuilder;
        IExtensionContainer? extensionContainer;

        /// <summary>
        /// Extensions should be retrieved via IoC for services
        /// with dependencies of its own (other than the default service locator)
        /// </summary>
        protected ConceptExtension(IScriptingService scriptingService,
            IScriptBuilder scriptBuilder) {
            this.scriptingService = scriptingService;
            this.scriptBuilder = scriptBuilder;
        }

        /// <summary>
        /// Compiled out of non-DEBUG builds, and the body is empty.
        /// </summary>
        [Conditional("DEBUG")]
        protected void VerifyScriptBuilder()
        {
        }

        /// <summary>
        /// Registers the type with script builder.
        /// </summary>
        /// <typeparam name="T">The model type</typeparam>
        /// <param name="newInstanceExpression">The expression for construction of the model</param>
        protected void RegisterType<T>(Expression<Func<T, T>> newInstanceExpression) {
            // Registers the type with both services, so scripts can construct it and the scripting
            // service knows it.
            scriptBuilder.RegisterType(newInstanceExpression);
            scriptingService.AddKnownType(typeof(T));
        }

        /// <inheritdoc />
        public virtual IExtensionContainer GetExtensionContainer() {
            // The container is created lazily once per extension from the current service
            // container, which must implement IContainerAdapter.
            if (extensionContainer == null) {
                var containerAdapter = (IContainerAdapter)ServiceContainer.Current;
                extensionContainer = containerAdapter.CreateExtensionContainer();
            }

            return extensionContainer;
        }
    }
}
