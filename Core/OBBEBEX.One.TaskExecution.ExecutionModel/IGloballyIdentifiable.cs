using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies an object as globally identifiable
    /// </summary>
    /// <remarks>That allows to distinguish one object from another accross the different machines</remarks>
    public interface IGloballyIdentifiable
    {
        /// <summary>
        /// Gets object global identifier
        /// </summary>
        Guid Oid { get; }
    }
}
