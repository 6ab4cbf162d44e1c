using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Represents a scoped suspension of "unnecessary rendering traffic". (will queue new rendering requests, and finally publish pending requests). Use with using() as mentioned in the summary.
    /// </summary>
    /// The class depends on IRenderingService.
    /// <example>
    /// This example shows how to create a render suspension scope with "using".
    ///
    /// void MyMethod(IRenderingService renderingService)
    /// {
    ///    using (new RenderingSuspensionScope(renderingService))
    ///    {
    ///       DoSomething();
    ///       DoSomethingElse();
    ///    }
    /// }
    /// </example>
    public class RenderingSuspensionScope : IDisposable
    {
        private readonly IRenderingService renderingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderingSuspensionScope"/> class.
        /// <remarks>
        ///   Remember it is a good idea to call in combination with using(), to get more automatic cleanup
        /// </remarks>
        /// </summary>
        public RenderingSuspensionScope(IRenderingService renderingService)
        {
            this.renderingService = renderingService;

            // A null service gives a scope that does nothing, so callers need not check.
            if (this.renderingService != null)
            {
                this.renderingService.BeginSuspend();
            }
        }

        /// <summary>
        /// Ends the suspension. No cancelling, don't thrown away any pending render requests.
        /// </summary>
        public void Dispose()
        {
            if (this.renderingService != null)
            {
                // Pending requests are always published, never cancelled; Dispose called twice
                // would decrement the count twice.
                this.renderingService.EndSuspend();
            }
        }
    }
}
