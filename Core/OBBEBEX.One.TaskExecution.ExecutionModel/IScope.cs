using System;
using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a part of execution tree hierarchy which is representing a one execution unit
    /// </summary>
    public interface IScope
        : ITaskController
        , IControlEventCoordination
    {
        /// <summary>
        /// Gets Executable task 
        /// </summary>
        IExecutableTask Task { get; set; }

        /// <summary>
        /// Gets context object
        /// </summary>
        object Context { get; }

        /// <summary>
        /// Gets parent scope
        /// </summary>
        /// <remarks>The value is null for nested root scopes</remarks>
        IScope ParentScope { get; }

        /// <summary>
        /// Gets root scope
        /// </summary>
        IScope RootScope { get; }

        /// <summary>
        /// Gets scope's task state
        /// </summary>
        TaskProgressEventType State { get; set; }

        /// <summary>
        /// Gets scope's status message
        /// </summary>
        string Status { get; set; }

        /// <summary>
        /// Gets scope's custom attachment object
        /// </summary>
        object CurrentState { get; set; }
        
        /// <summary>
        /// Gets or sets scope's progress in 0..1 range
        /// </summary>
        double Progress { get; set; }
        
        /// <summary>
        /// Gets collection of child scopes
        /// </summary>
        IEnumerable<IScope> NestedScopes { get; }

        /// <summary>
        /// Gets chain of scopes
        /// </summary>
        IEnumerable<IScope> ScopeChain { get; }

        /// <summary>
        /// Gets event behavior specification
        /// </summary>
        EventTriggerBehaviour EventBehaviour { get; }

        /// <summary>
        /// Suppresses all events on the root scope
        /// </summary>
        /// <remarks>Even setting the value to true should be executed on the root scope, if set on individual scopes it will effect just on that scope</remarks>
        bool SuppressEvents { get; set; }

        /// <summary>
        /// Creates new nested scope
        /// </summary>
        /// <param name="task">Task associated with</param>
        /// <param name="context">Execution context</param>
        /// <returns>The child scope</returns>
        IScope NestScope(IExecutableTask task, object context);

        /// <summary>
        /// Aggregates progress from nested scopes
        /// </summary>
        void AggregateProgress();

        /// <summary>
        /// Updates the scope
        /// </summary>
        void Update();

        /// <summary>
        /// Posts an event
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="status">Status message. Default is null</param>
        void PostEvent(TaskProgressEventType eventType, string status = null);

        /// <summary>
        /// Posts an event
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="attachment">Object holding custom data</param>
        /// <param name="status">Status message. Default is null</param>
        void PostEvent(TaskProgressEventType eventType, object attachment, string status = null);
    }
}
