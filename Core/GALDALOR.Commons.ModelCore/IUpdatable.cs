using System.Collections.Generic;
using System.Threading;

namespace GALDALOR.Commons.ModelCore
{

    /// <summary>
    /// The IUpdatable defines updatable operations for an update scheduler.
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// Invalidates dependent values.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Update an item.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        void Update(CancellationToken cancellationToken);

        /// <summary>
        /// Gets the dependencies.
        /// </summary>
        IEnumerable<object> GetDependencies();

        /// <summary>
        /// Ignores update operation when a certain criterion is met.
        /// </summary>
        /// <param name="upstreamDependency">The upstream dependency.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>True if the update operation is ignore, false otherwise.</returns>
        bool Ignore(object upstreamDependency, string propertyName);
    }
}
