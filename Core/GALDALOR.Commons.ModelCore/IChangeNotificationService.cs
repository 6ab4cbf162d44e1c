namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// The change notification service.
    /// This service is responsible for processing change notifications for the specified IDs.
    /// </summary>
    public interface IChangeNotificationService
    {
        /// <summary>
        /// Requests update for the specified item identified by its ID.
        /// This method checks recursively for all downstream dependencies.
        /// </summary>
        void RequestUpdate(object changedObject);

        /// <summary>
        /// Requests update for the specified item identified by its ID and property name.
        /// This method checks recursively the downstream dependencies for the exact property name.
        /// </summary>
        void RequestUpdate(object changedObject, string propertyName);

        /// <summary>
        /// Waits for items to be processed.
        /// </summary>
        /// <param name="timeoutMilliseconds">The timeout in milliseconds. Use negative value for infinite timeout.</param>
        /// <returns>True if all items where processed within the given timeout.</returns>
        bool WaitOnUpdate(int timeoutMilliseconds = -1);

        /// <summary>
        /// Checks whether there are any items identified by the given ID in the queue.
        /// </summary>
        /// <param name="obj">The object to check.</param>
        /// <returns>True if the object is queued for evaluation.</returns>
        bool IsUpdateRequested(IUpdatable obj);

        /// <summary>
        /// Attach data dependencies to a workspace root object and signal the calculation scheduler that properties have changed.
        /// </summary>
        /// <param name="workspaceObject">The workspace root object</param>
        /// <param name="suppressUpdate">Indicates whether to suppress an update request of the attached objectand its dependent objects.</param>
        void WorkspaceObjectAttached(object workspaceObject, bool suppressUpdate = false);

        /// <summary>
        /// Detach data dependencies from a workspace root object and signal the calculation scheduler that properties have changed.
        /// </summary>
        /// <param name="workspaceObject">The workspace root object</param>
        /// <param name="suppressUpdate">Indicates whether to suppress an update request of dependents of the detached object.</param>
        void WorkspaceObjectDetached(object workspaceObject, bool suppressUpdate = false);

        /// <summary>
        /// Clears this this service.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// The change notification service. Use this interface for controlling the state of notification processing since some operation
    /// may not be aware of the state of the service.
    /// </summary>
    public interface IChangeNotificationServiceControl : IChangeNotificationService
    {
        /// <summary>
        /// Gets the state of the service.
        /// </summary>
        NotificationWorkerState State { get; }

        /// <summary>
        /// Suspends the change notification processing.
        /// </summary>
        void Suspend();

        /// <summary>
        /// Resumes the change notification processing and processes remaining notifications.
        /// </summary>
        void Resume();
    }
}
