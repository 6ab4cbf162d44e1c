namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.Diagnostics;
    using MELVENIX.Sesam.Core.Sestra;
    using MELVENIX.Sesam.Core.Workflow.Contracts;
    using MELVENIX.Sesam.Core.Workflow.Network;
    using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
    using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

    /// <summary>
    /// Abstract base mapping node that owns the shared displacement-source factory and
    /// optional throttling configuration for all displacement reconstruction nodes.
    /// </summary>
    /// <typeparam name="T">The workflow input type for the concrete reconstruction node.</typeparam>
    public abstract class ReconstructionNode<T> : MappingNode<T>, IDisposable
        where T : ReconstructionInput
    {
        private readonly IDisplacementSourceFactory displacementSourceFactory;
        private readonly bool throttleMessages;
        private IPostProcessingPipeline? pipeline;
        private IDisplacementConstructor? reconstructor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReconstructionNode{T}"/> class.
        /// </summary>
        /// <param name="displacementSourceFactory">Factory used to create or adapt a displacement source for each simulation case.</param>
        /// <param name="throttleMessages">True to throttle published result messages for large workloads; otherwise, false.</param>
        protected ReconstructionNode(IDisplacementSourceFactory displacementSourceFactory, bool throttleMessages = false)
        {
            this.displacementSourceFactory = displacementSourceFactory;
            this.throttleMessages = throttleMessages;
        }

        /// <summary>
        /// Gets the factory used to construct or adapt the displacement source for each simulation case.
        /// </summary>
        protected IDisplacementSourceFactory DisplacementSourceFactory => this.displacementSourceFactory;

        /// <summary>
        /// Gets the post-processing pipeline used to publish completion notifications and other post-run actions.
        /// </summary>
        protected IPostProcessingPipeline? Pipeline => this.pipeline;

        /// <inheritdoc />
        public void Dispose()
        {
            (this.reconstructor as IDisposable)?.Dispose();
            // Dispose only releases the reconstructor; the pipeline is kept for the node's
            // lifetime.
            this.reconstructor = null;
        }

        /// <inheritdoc />
        protected override void Map(IAnalysisNetworkOrchestrator networkOrchestrator, T input)
        {
            this.ValidateInput(input);

            // The pipeline is created on the first map call and reused afterwards, so later calls
            // keep the first throttle setting.
            this.pipeline ??= new PostProcessingPipeline(networkOrchestrator, this.throttleMessages);

            // A reconstructor left from an earlier run is replaced here without being disposed.
            this.reconstructor = this.GetReconstructor(input);

            Logger.WriteLine($"{DateTime.Now:T} Starting construction.", false);

            Stopwatch watch = Stopwatch.StartNew();
            this.reconstructor.RunConstructor(input);
            watch.Stop();

            Logger.WriteLine($"{DateTime.Now:T} Reconstruction completed.", false);
            Console.WriteLine($"{input.GetSelectedElementsExternal().Length} elements reconstructed in {watch.Elapsed}.");

            // Completion is published only after reconstruction returns; an exception in the run
            // means no completion message.
            this.pipeline.Push(new ReconstructionCompletedMessage());
        }

        /// <summary>
        /// Creates the concrete <see cref="IDisplacementConstructor"/> for the supplied orchestrator input.
        /// </summary>
        /// <param name="input">The workflow input for the current reconstruction run.</param>
        /// <returns>The constructor that will reconstruct displacement results for the input.</returns>
        protected abstract IDisplacementConstructor GetReconstructor(T input);

        /// <summary>
        /// Validates the workflow input before reconstruction starts. Derived types can override this
        /// to enforce additional requirements specific to their run mode.
        /// </summary>
        /// <param name="input">The workflow input to validate.</param>
        protected virtual void ValidateInput(T input)
        {
        }

        private class PostProcessingPipeline : IPostProcessingPipeline
        {
            private readonly IAnalysisNetworkOrchestrator networkOrchestrator;
            private readonly bool throttleMessages;

            public PostProcessingPipeline(IAnalysisNetworkOrchestrator networkOrchestrator, bool throttleMessages = false)
            {
                this.networkOrchestrator = networkOrchestrator;
                this.throttleMessages = throttleMessages;
            }

            public void Push(object input)
            {
                // Blocks until the publish has finished, so the completion is sent before the map
                // call returns.
                this.networkOrchestrator.PublishAsync(input, this.throttleMessages).GetAwaiter().GetResult();
            }
        }
    }
}
