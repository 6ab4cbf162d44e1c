/*
 * Keeps a graph from upstream objects to the IUpdatable objects that depend on them, and turns
 * object changes into queued updates. A change first refreshes the changed object's own registered
 * dependencies. It then walks the object's dependents breadth-first and queues them as
 * ChangeNotificationMessage on a NotificationWorker, whose handler runs Update and Validate and
 * then publishes ObjectUpdated. Suspend and Resume nest through a counter. While suspended,
 * attached, detached and changed objects are only recorded in three lists, and
 * ProcessPendingObjects replays them when the count returns to zero or when WaitOnUpdate runs with
 * the worker not active.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Commons.ModelCore;

public class ChangeNotificationService : IChangeNotificationServiceControl, IChangeNotificationService, IDisposable
{
    private readonly IEventAggregator eventAggregator;
    private readonly NotificationWorker<ChangeNotificationMessage> changeNotificationWorker;

    /// <summary>
    /// Queue item for one target; equality and hash come from Target alone, so two messages for the
    /// same target compare equal.
    /// </summary>
    internal class ChangeNotificationMessage : System.IEquatable<ChangeNotificationMessage>, IMergeable<ChangeNotificationMessage>
    {
        public IUpdatable Target { get; }

        public ChangeNotificationMessage(IUpdatable target)
        {
            this.Target = target;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            var other = obj as ChangeNotificationMessage;
            return other != null && this.Target.Equals(other.Target);
        }

        public override int GetHashCode()
        {
            return this.Target.GetHashCode();
        }

        public bool Equals(ChangeNotificationMessage other)
        {
            // A null other passes a null target to the default comparer, which gives false unless
            // this Target is also null.
            return EqualityComparer<IUpdatable>.Default.Equals(this.Target, other?.Target);
        }

        public override string ToString()
        {
            return $"Target : {Target}";
        }

        public void Merge(ChangeNotificationMessage other)
        {
        }
    }

    #region DEBUG helper method

    /// <summary>
    /// The Conditional attribute removes calls to this method outside DEBUG builds. The background
    /// loop polls pendingUpdates once a second, setting inactive when the set has gone empty and
    /// clearing it when the set fills again.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void StartDebugTimeMonitorOfPendingUpdates()
    {
        Task.Run(() =>
        {
            bool inactive = false;
            while (true)
            {
                if (this.pendingUpdates.Any())
                {
                    inactive = false;
                }
                else if (!inactive)
                {
                    inactive = true;
                }

                Thread.Sleep(1000);
            }
        });
    }

    #endregion

    public ChangeNotificationService(IEventAggregator eventAggregator)
    {
        this.eventAggregator = eventAggregator;
        // The invalidation callback calls Invalidate on a target when the worker's queue returns
        // false from Enqueue for it. The last argument is a 20 ms pause after the worker wakes
        // from an empty queue. With a null exception callback, exceptions from the handler are
        // caught by the worker and not reported.
        this.changeNotificationWorker = new NotificationWorker<ChangeNotificationMessage>(HandleChangeNotification, null,
            (ChangeNotificationMessage m) => m.Target.Invalidate(), 20);
        // NotificationWorker already starts itself in its constructor, so this call finds it
        // Active and returns.
        this.Start();
    }

    /// <summary>
    /// Runs on the worker's thread. The finally block validates, announces ObjectUpdated and drops
    /// the target from pendingUpdates even when Update throws or sees cancellation, so
    /// IsUpdateRequested turns false for every handled target.
    /// </summary>
    private void HandleChangeNotification(ChangeNotificationMessage m, CancellationToken ct)
    {
        try
        {
            m.Target.Update(ct);
        }
        finally
        {
            (m.Target as ValidatableObject)?.Validate();
            eventAggregator.Publish(new ObjectUpdated(m.Target));
            this.pendingUpdates.Remove(m.Target);
        }
    }

    void IDisposable.Dispose()
    {
        this.Stop();
    }

    /// <summary>
    /// Read without a lock; Suspend and Resume change the count under the lock on the worker.
    /// </summary>
    public bool IsSuspended => this.suspensionCount > 0;

    public NotificationWorkerState State => this.changeNotificationWorker.State;

    public void RequestUpdate(object changedObject)
    {
        // Outside suspension the object's own dependency edges are refreshed before its dependents
        // are gathered and queued; the object itself, if IUpdatable, is the first item queued. A
        // null object throws ArgumentNullException from UpdateDependencies.
        if (!this.IsSuspended)
        {
            this.UpdateDependencies(changedObject);
            this.EnqueueDependents(changedObject);
        }
        else
        {
            lock (this.pendingObjectsChanged)
            {
                this.pendingObjectsChanged.Add(changedObject);
            }
        }
    }

    /// <summary>
    /// Request update of an object with a reason for the request.
    /// If a propertyName corresponding to the reason for the requested object change is provided,
    /// the service will take into account requests that includes the Ignore override for handling 
    /// requests and the handled reason.
    /// </summary>
    ///  <remarks>   
    ///     Subsequent request to this service that can lead to an overriden Ignore denial of a dependency
    ///     updating before changes have been processed, will not be handled correctly. 
    /// </remarks>
    /// <param name="changedObject">Changed object to process dependencies</param>
    /// <param name="propertyName">Property name corresponding to the reason for request</param>
    public void RequestUpdate(object changedObject, string propertyName)
    {
        if (!this.IsSuspended)
        {
            UpdateDependencies(changedObject);
            EnqueueDependents(changedObject, propertyName);
        }
        else
        {
            // The property name is not stored, so when the object is replayed after Resume, Ignore
            // is asked with a null property name.
            lock (this.pendingObjectsChanged)
            {
                this.pendingObjectsChanged.Add(changedObject);
            }
        }
    }

    /// <summary>
    /// Objects recorded while suspended; each list is guarded by locking the list itself, and code
    /// needing several of them locks attached, then detached, then changed.
    /// </summary>
    private readonly IList<object> pendingObjectsAttached = new List<object>();
    private readonly IList<object> pendingObjectsDetached = new List<object>();
    private readonly IList<object> pendingObjectsChanged = new List<object>();
    /// <summary>
    /// Targets handed to the worker whose handler has not yet finished; read by IsUpdateRequested.
    /// </summary>
    private readonly ThreadSafeHashSet<IUpdatable> pendingUpdates = new ThreadSafeHashSet<IUpdatable>();

    private void EnqueueDependents(object changedObject, string? propertyName = null)
    {
        if (changedObject is null) return;
        // All transitive dependents, in breadth-first order, go to the worker as one batch.
        var dependents = GetUniqueDependentsRecursive(changedObject, propertyName);
        Enqueue(dependents.ToArray());
    }

    /// <summary>
    /// Queues the transitive dependents of several objects one at a time, upstream ones first. The
    /// reverse map holds each dependent's upstream objects. An item with no entry has nothing left
    /// upstream, so it is queued and then removed from every upstream list, and dependents whose
    /// lists empty become eligible. Example: B depends on A and C depends on B, giving {B:[A],
    /// C:[B]}; from [C, B, A] the order is A, B, C.
    /// </summary>
    private void EnqueueDependents(IEnumerable<object> changedObjects)
    {
        var dependents = dependencyGraph.CreateReverse();

        var updatables = changedObjects.SelectMany(o => GetUniqueDependentsRecursive(o)).Distinct().ToList();

        while (updatables.Count > 0)
        {
            var firstLeaf = updatables.FirstOrDefault(u => !dependents.ContainsKey(u));
            // No item is free of upstreams, as with a cycle or an upstream object that is not
            // itself in the list and so is never removed; the rest are queued in their current
            // order.
            if (firstLeaf == null)
            {
                foreach (var u in updatables)
                {
                    Enqueue(u);
                }

                break;
            }

            updatables.Remove(firstLeaf);
            this.Enqueue(firstLeaf);

            // ToArray copies the entries so keys can be removed from the map inside the loop.
            foreach (var kv in dependents.ToArray())
            {
                if (kv.Value is List<object> reverseDependsOn)
                {
                    reverseDependsOn.RemoveAll((dependent) => dependent == (object?)firstLeaf);
                    if (reverseDependsOn.Count == 0)
                    {
                        dependents.Remove(kv.Key);
                    }
                }
            }
        }
    }

    private void Enqueue(params IUpdatable[] dependents)
    {
        var messages = dependents.Select(r => new ChangeNotificationMessage(r)).ToArray();
        foreach (ChangeNotificationMessage message in messages)
        {
            // Targets enter pendingUpdates before the worker can see them, so the handler's Remove
            // cannot run ahead of the Add.
            this.pendingUpdates.Add(message.Target);
        }
        this.changeNotificationWorker.RequestNotifications(messages);
        foreach (ChangeNotificationMessage message in messages)
        {
            // ObjectUpdateRequested is published only after the whole batch has been handed to the
            // worker.
            this.eventAggregator.Publish(new ObjectUpdateRequested(message.Target));
        }
    }


    public void Start() => this.changeNotificationWorker.Start();
    public void Stop() => this.changeNotificationWorker.Stop();
    public Task StopAsync() => this.changeNotificationWorker.StopAsync();
    
    /// <summary>
    /// Nesting depth of Suspend calls; changed only under the lock on the worker.
    /// </summary>
    private int suspensionCount = 0;

    public void Suspend()
    {
        lock (this.changeNotificationWorker)
        {
            // Only the outermost Suspend suspends the worker, which first waits for its queue to
            // empty.
            if (this.suspensionCount == 0)
            {
                this.changeNotificationWorker.Suspend();
            }

            ++this.suspensionCount;
        }
    }

    public void Resume()
    {
        lock (this.changeNotificationWorker)
        {
            this.suspensionCount--;

            // Clamped so an unmatched Resume leaves the count at zero. Such a call still reaches
            // the branch below, where the worker's Resume returns at once unless the worker is
            // suspended, and pending objects are replayed.
            if (this.suspensionCount < 0)
            {
                this.suspensionCount = 0;
            }

            if (this.suspensionCount == 0)
            {
                this.changeNotificationWorker.Resume();
                // Replaying under the worker lock makes a concurrent Suspend wait until the
                // recorded objects have been queued.
                this.ProcessPendingObjects();
            }
        }
    }

    /// <summary>
    /// Holds two maps side by side. dependencies maps an upstream object to the IUpdatable objects
    /// that depend on it, and reverseDependencies maps a dependent back to its upstreams. Keys use
    /// the objects' own Equals and GetHashCode.
    /// </summary>
    public class DependencyGraph
    {
        private readonly Dictionary<object, List<IUpdatable>> dependencies = new Dictionary<object, List<IUpdatable>>();
        private readonly Dictionary<IUpdatable, List<object>> reverseDependencies = new Dictionary<IUpdatable, List<object>>();

        public void RemoveDependencyTarget(IUpdatable downstreamObject)
        {
            // Takes dependencies before reverseDependencies; RegisterDependency and Clear take
            // them one after the other, never in the opposite order.
            lock (dependencies)
            {
                lock (reverseDependencies)
                {
                    if (downstreamObject is null) return;

                    reverseDependencies.TryGetValue(downstreamObject, out List<object>? values);
                    if (values == null) return;

                    foreach (var value in values)
                    {
                        dependencies.TryGetValue(value, out List<IUpdatable>? dependents);
                        // List.Remove drops one occurrence; UpdateDependencies registers each pair
                        // at most once per object, so on that path one is all there is.
                        dependents?.Remove(downstreamObject);
                    }

                    reverseDependencies.Remove(downstreamObject);
                }
            }
        }

        public void RemoveDependencySource(object upstreamObject)
        {
            lock (dependencies)
            {
                if (dependencies.ContainsKey(upstreamObject))
                    dependencies.Remove(upstreamObject);
            }
        }

        public void RegisterDependency(IUpdatable downstreamObject, object upstreamObject)
        {
            lock (dependencies)
            {
                if (!dependencies.TryGetValue(upstreamObject, out List<IUpdatable>? values))
                {
                    values = new List<IUpdatable>();
                    dependencies[upstreamObject] = values;
                }
                // Appends without checking for an existing pair; UpdateDependencies removes old
                // edges and deduplicates before calling. The two locks are taken one at a time, so
                // a reader can see the pair in one map before the other.
                values.Add(downstreamObject);
            }
            lock (reverseDependencies)
            {
                if (!reverseDependencies.TryGetValue(downstreamObject, out List<object>? values))
                {
                    values = new List<object>();
                    reverseDependencies[downstreamObject] = values;
                }
                values.Add(upstreamObject);
            }
        }

        /// <summary>
        /// Iterator: the lock is taken at the first MoveNext and held until the enumeration ends or
        /// is disposed. It yields from the live list, so the graph must not be changed on the same
        /// thread while this is enumerated.
        /// </summary>
        public IEnumerable<IUpdatable> GetDependents(object upstreamObject)
        {
            lock (dependencies)
            {
                if (dependencies.TryGetValue(upstreamObject, out List<IUpdatable>? values))
                {
                    foreach (var value in values)
                        yield return value;
                }
            }
        }

        public IEnumerable<object> GetDependencies(IUpdatable downstreamObject)
        {
            lock (dependencies)
            {
                // Scans every upstream entry, so the cost grows with the size of the graph.
                foreach (var kvp in dependencies.Where(kvp => kvp.Value.Contains(downstreamObject)))
                    yield return kvp.Key;
            }
        }

        /// <summary>
        /// Builds a fresh dependent-to-upstreams map from dependencies alone; the lists are new, so
        /// callers may modify them without touching the graph.
        /// </summary>
        public Dictionary<object, List<object>> CreateReverse()
        {
            var reverse = new Dictionary<object, List<object>>();

            lock (dependencies)
            {
                foreach (var dependency in dependencies)
                {
                    foreach (var upstream in dependency.Value)
                    {
                        if (!reverse.TryGetValue(upstream, out List<object>? values))
                        {
                            values = new List<object>();
                            reverse[upstream] = values;
                        }
                        values.Add(dependency.Key);
                    }
                }
            }

            return reverse;
        }

        public void Clear()
        {
            lock (dependencies)
            {
                dependencies.Clear();
            }
            lock (reverseDependencies)
            {
                reverseDependencies.Clear();
            }
        }
    }

    private readonly DependencyGraph dependencyGraph = new DependencyGraph();

    public bool WaitOnUpdate(int timeoutMilliseconds = -1)
    {
        // While the worker is active, this waits for its queue to drain and returns false on
        // timeout or when called from the worker's own task. Otherwise pending objects are
        // replayed and the queue is processed on the calling thread, where the timeout does not
        // apply.
        if (State == NotificationWorkerState.Active)
        {
            return this.changeNotificationWorker.WaitOnUpdate(timeoutMilliseconds);
        }
        else
        {
            this.ProcessPendingObjects();
            this.changeNotificationWorker.ProcessUpdates();
            return true;
        }
    }

    public bool IsUpdateRequested(IUpdatable obj) => this.pendingUpdates.Contains(obj);

    private void ProcessPendingObjects()
    {
        lock (pendingObjectsAttached)
        {
            lock (pendingObjectsDetached)
            {
                lock (pendingObjectsChanged)
                {
                    // Dependents of detached objects are queued first, while their edges are still
                    // in the graph; UpdateDependencies below removes those edges.
                    this.EnqueueDependents(this.pendingObjectsDetached);

                    object[] changedObjects = this.pendingObjectsAttached
                        .Concat(this.pendingObjectsDetached)
                        .Concat(this.pendingObjectsChanged)
                        .Distinct()
                        .ToArray();

                    // When anything was attached, dependencies are rebuilt for every IUpdatable
                    // under the root of the first attached object only, and the other objects are
                    // not refreshed one by one.
                    if (this.pendingObjectsAttached.Any())
                    {
                        var root = (this.pendingObjectsAttached.FirstOrDefault() as IRelationalObject)?.GetRoot();
                        UpdateAllDependencies(root);
                    }
                    else
                    {
                        foreach (var changedObject in changedObjects)
                        {
                            var isDetached = pendingObjectsDetached.Contains(changedObject);
                            // Detached objects lose their edges as sources; the rest re-register
                            // their current dependencies.
                            UpdateDependencies(changedObject, isDetached);
                        }
                    }

                    this.EnqueueDependents(changedObjects);

                    this.pendingObjectsAttached.Clear();
                    this.pendingObjectsDetached.Clear();
                    this.pendingObjectsChanged.Clear();
                }
            }
        }
    }

    public void WorkspaceObjectAttached(object workspaceObject, bool suppressUpdate = false)
    {
        if (workspaceObject == null) return;
        // A root is found only for IRelationalObject; for other objects root is null and no
        // dependencies are rebuilt.
        var root = (workspaceObject as IRelationalObject)?.GetRoot();

        if (!this.IsSuspended)
        {
            // The whole tree under the root is re-registered, not only the attached object;
            // RequestUpdate then refreshes the object's own edges again and queues its dependents.
            UpdateAllDependencies(root);

            if (!suppressUpdate)
            {
                RequestUpdate(workspaceObject);
            }
        }
        else
        {
            lock (this.pendingObjectsAttached)
            {
                this.pendingObjectsAttached.Add(workspaceObject);
            }
        }
    }

    private void UpdateAllDependencies(IRelationalObject? root)
    {
        if (root is null) return;

        foreach (var descendant in root.GetDescendants())
        {
            if (descendant is IUpdatable updatable)
                UpdateDependencies(updatable);
        }
    }

    public void WorkspaceObjectDetached(object workspaceObject, bool suppressUpdates = false)
    {
        if (workspaceObject == null) return;

        if (!this.IsSuspended)
        {
            
            if (!suppressUpdates)
            {
                // Dependents are queued before the edges are removed, because after
                // UpdateDependencies with isDetached the walk would find only the object itself.
                EnqueueDependents(workspaceObject);
            }

            UpdateDependencies(workspaceObject, isDetached: true);
        }
        else
        {
            lock (pendingObjectsAttached)
            {
                lock (this.pendingObjectsDetached)
                {
                    this.pendingObjectsDetached.Add(workspaceObject);
                    // An object attached and detached within one suspension is replayed only as
                    // detached; the locks follow the same order as ProcessPendingObjects.
                    if (this.pendingObjectsAttached.Contains(workspaceObject))
                        this.pendingObjectsAttached.Remove(workspaceObject);
                }
            }
        }
    }

    public void Clear()
    {
        // Empties only the graph; recorded objects, pendingUpdates and the worker queue stay as
        // they are.
        this.dependencyGraph.Clear();
    }

    void UpdateDependencies(object changedObject, bool isDetached = false)
    {
        if (changedObject is null) throw new ArgumentNullException(nameof(changedObject));

        // Update updatable object
        var changedUpdatable = changedObject as IUpdatable;
        // Drops every edge where the object is the dependent; for an object that is not
        // IUpdatable, changedUpdatable is null and the graph returns without change.
        this.dependencyGraph.RemoveDependencyTarget(changedUpdatable);
        
        if (isDetached)
        {
            // No longer have dependency from upstream objects
            this.dependencyGraph.RemoveDependencySource(changedObject);
            return;
        }

        if (changedUpdatable != null)
        {
            // Skips nulls and repeats, so GetDependencies returning [A, null, A, B] registers A
            // and B once each.
            var uniqueDependencies = new HashSet<object>();
            foreach (var dependency in changedUpdatable.GetDependencies())
            {
                if(dependency != null)
                    if(uniqueDependencies.Add(dependency))
                        this.dependencyGraph.RegisterDependency(changedUpdatable, dependency);
            }
        }
    }

    // i) returns all recursive dependent and
    // ii) eliminates multiple instances of a same object from the dependency list
    // this guarantees that we process downstream computations once for their
    // respecitve upstreams. so if B and C depends on A... and D depends on B and C
    // we should only update D once
    IEnumerable<IUpdatable> GetUniqueDependentsRecursive(object source, string? propertyName = null)
    {
        // Reversing, taking Distinct and reversing back keeps each item at the position of its
        // last occurrence.
        return GetDependentsRecursive(source, propertyName).Reverse().Distinct().Reverse();
    }

    IEnumerable<IUpdatable> GetDependentsRecursive(object source, string? propertyName)
    {
        // Breadth-first walk from source. Ignore is always asked about the original source and
        // property name, not the immediate upstream, and a dependent that declines is skipped only
        // on that edge. The source itself is yielded first when it is IUpdatable. Example: B and C
        // depend on A, and D depends on both; the walk yields A, B, C, D, and the second queued D
        // is skipped as visited.
        var queue = new Queue<object>();
        queue.Enqueue(source);

        var visited = new HashSet<object>();

        while (queue.Count > 0)
        {
            var next = queue.Dequeue();
            if (!visited.Contains(next))
            {
                // A null source is marked visited without asking the graph for dependents.
                if (next is not null)
                {
                    var dependents = this.dependencyGraph.GetDependents(next);
                    // These dependents are fully read before the yield below, so the graph lock is
                    // released before the caller resumes.
                    foreach (var dependent in dependents)
                    {
                        if (!dependent.Ignore(source, propertyName))
                        {
                            queue.Enqueue(dependent);
                        }
                    }
                }

                visited.Add(next);

                if (next is IUpdatable updatable)
                {
                    yield return updatable;
                }
            }
        }
    }
}
