/*
 * Carries the result of an element displacement run: the number of time steps, the model info and
 * a displacement source. The source is either passed in directly or created by a factory the first
 * time it is read.
 */
using System;

namespace MELVENIX.Sesam.Core.Sestra.Messages
{
    public class ElementDisplacementCompletedMessage
    {
        private readonly Func<IDisplacementResultSource> displacementSourceFactory;

        private IDisplacementResultSource displacementSource;

        public ElementDisplacementCompletedMessage(IDisplacementResultSource displacementSource)
        {
            this.displacementSource = displacementSource;
        }

        public ElementDisplacementCompletedMessage(Func<IDisplacementResultSource> displacementSourceFactory)
        {
            this.displacementSourceFactory = displacementSourceFactory;
        }

        public int NumberOfTimeSteps { get; set; }

        public IFiniteElementModelInfo ModelInfo { get; set; }

        /// <summary>
        /// The factory is called only while no source is cached, and its result is then reused. If
        /// the source was passed in, the factory field stays null and is never used.
        /// </summary>
        public IDisplacementResultSource DisplacementResultSource =>
            displacementSource ??= displacementSourceFactory?.Invoke()!;
    }
}
