/*
 * Runs a message-driven dataflow network. Each node is handed the network through
 * DefineInterfaces, and handlers are registered as typed declarations through AddFunction,
 * AddAction and AddMultiValuedFunction. Messages posted to one shared queue are dispatched by
 * their exact runtime type to every matching declaration, and non-null outputs go back into the
 * same queue. Define registers the nodes, then starts degreeOfParallelism polling workers and a
 * timer that runs CheckCompletion. Actions whose processing condition rejects their input are
 * parked and retried after each later message finishes. Once Complete closes input and the queue
 * drains, a CompletionMessage is posted; workers stop when either cancellation token is cancelled,
 * and AwaitNetworkCompletion then returns the result or throws the collected exceptions.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network
{
    using Commands;
    using Contracts;
    using Nodes;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class AnalysisNetwork : IAnalysisNetwork, IAnalysisNetworkOrchestrator, IEventPublisher, IAnalysisNetworkNode, IProvideWorkProgressInfo, IDisposable
    {
        /// <summary>
        /// Shared work queue for every posted message and every non-null output; with more than one
        /// worker, messages are dequeued in FIFO order but may finish out of order.
        /// </summary>
        private readonly ConcurrentQueue<object> messages = new ConcurrentQueue<object>();
        private readonly ConcurrentQueue<object> processedMessages = new ConcurrentQueue<object>();
        private readonly ConcurrentQueue<object> unprocessedMessages = new ConcurrentQueue<object>();
        /// <summary>
        /// Token from the constructor; it stops the workers just as the internal source does, and
        /// it is the only token NetworkNodeInterfaceDeclaration.Invoke checks.
        /// </summary>
        private readonly CancellationToken externalCancellationToken;

        // A parked action has fired but its ProcessingCondition is not yet satisfied; the message that
        // triggered it has been consumed, so the action is replayed after each subsequent message completes.
        private readonly ConcurrentQueue<PendingAction> pendingActions = new ConcurrentQueue<PendingAction>();

        // Sentinel returned by NetworkNodeInterfaceDeclaration.Invoke when a registered action's
        // (non-native) ProcessingCondition rejects the delivered input. Lets call sites keep
        // input-aware conditions distinct from node-type dispatch: a non-matching action parks
        // the input instead of being skipped.
        private static readonly object ParkSentinel = new object();
        /// <summary>
        /// Number of worker loops StartMessageProcessing starts, and the count exitedWorkers must
        /// reach before the final exit step runs.
        /// </summary>
        private readonly int degreeOfParallelism;
        /// <summary>
        /// Disposables collected from IContainDisposables messages in PostInternal;
        /// DisposeDisposables disposes and empties them on Close, on Dispose or on the last
        /// worker's exit.
        /// </summary>
        private readonly ConcurrentBag<IDisposable> disposables = new ConcurrentBag<IDisposable>();
        /// <summary>
        /// Internal cancellation, triggered by Cancel and so by Terminate and Fail; it ends the
        /// worker loops and wakes posters blocked in ThrottleCheck.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Declarations keyed by the exact input type given at registration; lookups use
        /// message.GetType(), so a message of a derived type does not reach declarations registered
        /// for its base type. Several declarations for one type run in registration order.
        /// </summary>
        private readonly Dictionary<Type, List<NetworkNodeInterfaceDeclaration>> nodeInterfaceTable = new Dictionary<Type, List<NetworkNodeInterfaceDeclaration>>();
        /// <summary>
        /// Signalled and never reset, either by the last exiting worker or by Fail;
        /// AwaitNetworkCompletion waits on it and ExecutionHasTerminated polls it.
        /// </summary>
        private readonly ManualResetEvent terminationEvent = new ManualResetEvent(false);
        private readonly object failureLock = new object();

        private readonly List<IAnalysisNetworkNode> networkNodes = new List<IAnalysisNetworkNode>();

        private readonly Timer completionCheckTimer;

        /// <summary>
        /// Messages that have been dequeued and are still being dispatched, keyed by the message
        /// itself; CheckCompletion and UpdateNetworkState read its count.
        /// </summary>
        private ConcurrentDictionary<object, object> activeMessages = new ConcurrentDictionary<object, object>();

        /// <summary>
        /// Null until SetMessageQueueThrottling is called; while it is set posters pass straight
        /// through, and while it is reset they block in ThrottleCheck.
        /// </summary>
        private ManualResetEventSlim messageQueueThrottle;

        /// <summary>
        /// Value handed to IAnalysisNetworkOrchestrator.Terminate and returned by
        /// AwaitNetworkCompletion; it stays null if the run ends any other way.
        /// </summary>
        private object completionResult;

        /// <summary>
        /// Set by Complete and never cleared: PostMessageAsync then throws, ThrottleCheck stops
        /// blocking, and CheckCompletion may treat the queue as drained.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// One slot per worker, indexed by workerId; a worker marks itself Processing before each
        /// dequeue attempt and Idle only when it finds the queue empty.
        /// </summary>
        private MessageProcessorStatus[] messageProcessorStatus;

        private WorkStatus workStatus;

        private string statusMessage;

        private int startThrottlingLimit, endThrottlingLimit;

        /// <summary>
        /// Incremented by every PostExecutionEvent call, including the ones from Terminate and
        /// Fail, and reported as CompletedWork.
        /// </summary>
        private long numberOfProcessedMessages;

        private AnalysisNetworkState networkState;

        // Guards against posting the system-level CompletionMessage more than once. It is
        // posted through PostInternal as a wake/cleanup probe when the closed queue drains.
        private bool completionMessagePosted;

        // Serializes CheckCompletion. The completion timer can invoke CheckCompletion while a
        // previous check is still running; this gate makes the drain-check safe and ensures the
        // completion message is posted only once even if several checks race.
        private int checkCompletionGate;

        // Counts worker loops that have reached their normal exit path.
        private int exitedWorkers;

        public AnalysisNetwork(int degreeOfParallelism = 1, CancellationToken cancellationToken = default)
        {
            // Zero or a negative value would start no workers, so it is rejected.
            if (degreeOfParallelism <= 0)
            {
                throw new ArgumentException("Degree of parallelism must be > 0", nameof(degreeOfParallelism));
            }

            this.cancellationTokenSource = new CancellationTokenSource();
            this.degreeOfParallelism = degreeOfParallelism;
            this.externalCancellationToken = cancellationToken;
            this.messageProcessorStatus = new MessageProcessorStatus[degreeOfParallelism];

            for (int i = 0; i < this.degreeOfParallelism; i++)
            {
                this.messageProcessorStatus[i] = MessageProcessorStatus.Idle;
            }

            // The completion timer drives termination detection; it is started once message
            // processing begins.
            this.completionCheckTimer = new Timer(
                _ =>
                {
                    // Runs on a thread-pool thread every QueuePollingPeriod; checkCompletionGate
                    // drops overlapping calls.
                    CheckCompletion();
                },
                null,
                Timeout.Infinite,
                Timeout.Infinite);

            this.Exceptions = new List<Exception>();
            this.workStatus = WorkStatus.Unknown;
            this.networkState = AnalysisNetworkState.Idle;
        }

        public event EventHandler<ExecutionEventArgs> ExecutionEvent;
        public event EventHandler<AnalysisNetworkState> NetworkStateChanged;

        /// <summary>
        /// Serves both as each worker's idle delay and as the CheckCompletion timer interval; a
        /// change after Define affects only the worker delays, because StartMessageProcessing reads
        /// the timer period once.
        /// </summary>
        public TimeSpan QueuePollingPeriod { get; set; } = TimeSpan.FromSeconds(0.1);
        public List<Exception> Exceptions { get; }
        /// <summary>
        /// True only when throttling is configured and the gate is currently reset.
        /// </summary>
        public bool IsThrottled => this.messageQueueThrottle != null && !this.messageQueueThrottle.IsSet;
        public int MessageQueueSize => this.messages.Count;
        public bool IsCanceled => this.externalCancellationToken.IsCancellationRequested || this.cancellationTokenSource.IsCancellationRequested;
        public AnalysisNetworkState NetworkState => this.networkState;

        /// <summary>
        /// Example: with 100 and 50, posters block once 100 or more messages are queued and resume
        /// when workers drain the queue below 50. Equal limits are accepted.
        /// </summary>
        public void SetMessageQueueThrottling(int startThrottlingAt, int endThrottlingAt)
        {
            if (startThrottlingAt < 1)
            {
                throw new ArgumentException("The maximum number of messages in the queue must be positive", nameof(startThrottlingAt));
            }

            if (endThrottlingAt > startThrottlingAt)
            {
                throw new ArgumentException("The limit for ending message throttling must be lower than the limit for starting throttling.");
            }

            if (endThrottlingAt < 1)
            {
                throw new ArgumentException("The limit for ending message throttling must be positive.");
            }

            // The gate is created in the set state so posting continues until the start limit is
            // actually reached; later calls only change the limits.
            if (this.messageQueueThrottle == null)
            {
                this.messageQueueThrottle = new ManualResetEventSlim(true);
            }

            this.startThrottlingLimit = startThrottlingAt;
            this.endThrottlingLimit = endThrottlingAt;
        }

        public static TerminationNode TerminateWhen()
        {
            return new TerminationNode();
        }

        /// <summary>
        /// Accepts any input type, whatever declarations are registered.
        /// </summary>
        public bool Takes(Type inputType)
        {
            return true;
        }

        /// <summary>
        /// The factory receives a fresh TerminationNode, and the node it returns registers its
        /// interfaces directly on this network.
        /// </summary>
        public void TerminateWhen(Func<TerminationNode, TerminationNode> terminationConditionFactory)
        {
            terminationConditionFactory(new TerminationNode()).DefineInterfaces(this);
        }

        /// <summary>
        /// Only the internal source is cancelled; each worker notices at its next outer-loop check,
        /// after its inner loop finds the queue empty.
        /// </summary>
        public void Cancel()
        {
            this.cancellationTokenSource.Cancel();
            this.workStatus = WorkStatus.Cancelled;
        }

        /// <summary>
        /// Closes input, disposes the collected disposables, then every node that implements
        /// IDisposable, then the throttle gate.
        /// </summary>
        public void Dispose()
        {
            this.Complete();
            this.DisposeDisposables();

            foreach (var node in this.networkNodes)
            {
                if (node is IDisposable disposableNode)
                {
                    disposableNode.Dispose();
                }
            }

            this.messageQueueThrottle?.Dispose();
        }

        /// <summary>
        /// Does what Dispose does but leaves the nodes and the throttle gate alive.
        /// </summary>
        public void Close()
        {
            this.Complete();
            this.DisposeDisposables();
        }

        public void AddActivity(IAnalysisNetworkNode work)
        {
            this.networkNodes.Add(work);
        }

        public void AddActivities(IEnumerable<IAnalysisNetworkNode> activities)
        {
            this.networkNodes.AddRange(activities);
        }

        /// <summary>
        /// The optional termination activity is added before InitializeNodes so that its interfaces
        /// get defined, and all declarations are registered before the workers start reading
        /// nodeInterfaceTable. Messages posted before Define stay queued until the workers start.
        /// </summary>
        public async Task Define(IEnumerable<IAnalysisNetworkNode> nodes, bool autoTerminate = false)
        {
            // Awaiting an already completed task does not yield, so the whole method runs
            // synchronously on the caller.
            await Task.CompletedTask.ConfigureAwait(false);

            this.workStatus = WorkStatus.Starting;

            if (autoTerminate)
            {
                this.AddActivity(new NetworkTerminationActivity<CompletionMessage>());
            }

            this.InitializeNodes(nodes);
            this.StartMessageProcessing();

            this.workStatus = WorkStatus.Running;
        }

        public async Task Define(params IAnalysisNetworkNode[] nodes)
        {
            await this.Define(nodes, autoTerminate: false);
        }

        /// <summary>
        /// DefineInterfaces runs over every node held, including nodes added earlier through
        /// AddActivity or AddActivities, not only the nodes passed in.
        /// </summary>
        public void InitializeNodes(IEnumerable<IAnalysisNetworkNode> nodes)
        {
            this.AddActivities(nodes);

            foreach (IAnalysisNetworkNode network in this.networkNodes)
            {
                network.DefineInterfaces(this);
            }
        }

        private void StartMessageProcessing()
        {
            for (int i = 0; i < this.degreeOfParallelism; i++)
            {
                // ProcessMessages is async void, so each call runs on the calling thread until its
                // first real await, the polling delay after the queue is empty. Worker 0 may
                // therefore dispatch everything already queued before the next worker starts or
                // Define returns.
                this.ProcessMessages(i);
            }

            // The timer starts only here, so CheckCompletion never runs before the workers exist.
            this.completionCheckTimer.Change(this.QueuePollingPeriod, this.QueuePollingPeriod);
        }

        /// <summary>
        /// A non-null return is posted as one new message; a null return, or a Condition that
        /// returns false, posts nothing. Both delegates receive the input cast to TIn.
        /// </summary>
        public void AddFunction<TIn, TOut>(Func<TIn, TOut> function, Func<TIn, bool> condition = null)
        {
            Func<object, bool> boxedCondition = null;
            if (condition != null)
            {
                boxedCondition = input => condition((TIn)input);
            }

            var interfaceDeclaration = new NetworkNodeInterfaceDeclaration(this.externalCancellationToken)
            {
                InputType = typeof(TIn),
                OutputType = typeof(TOut),
                FunctionWrapper = o => function((TIn)o),
                Condition = boxedCondition
            };

            if (!this.nodeInterfaceTable.TryGetValue(typeof(TIn), out List<NetworkNodeInterfaceDeclaration> inputTypes))
            {
                inputTypes = this.nodeInterfaceTable[typeof(TIn)] = new List<NetworkNodeInterfaceDeclaration>();
            }

            inputTypes.Add(interfaceDeclaration);
        }

        /// <summary>
        /// The condition decides whether the action sees the input at all. The processingCondition
        /// decides whether the action runs now or is parked and retried in ReplayPendingActions
        /// until it returns true.
        /// </summary>
        public void AddAction<TIn>(Action<TIn> action, Func<TIn, bool> condition = null, Func<TIn, bool> processingCondition = null)
        {
            Func<object, bool> boxedCondition = null;
            if (condition != null)
            {
                boxedCondition = input => condition((TIn)input);
            }

            Func<object, bool> boxedProcessingCondition = null;
            if (processingCondition != null)
            {
                boxedProcessingCondition = input => processingCondition((TIn)input);
            }

            var interfaceDeclaration = new NetworkNodeInterfaceDeclaration(this.externalCancellationToken)
            {
                InputType = typeof(TIn),
                ActionWrapper = o => action((TIn)o),
                Condition = boxedCondition,
                ProcessingCondition = boxedProcessingCondition
            };

            if (!this.nodeInterfaceTable.TryGetValue(typeof(TIn), out List<NetworkNodeInterfaceDeclaration> inputTypes))
            {
                inputTypes = this.nodeInterfaceTable[typeof(TIn)] = new List<NetworkNodeInterfaceDeclaration>();
            }

            inputTypes.Add(interfaceDeclaration);
        }

        /// <summary>
        /// Each element of the returned sequence is posted as its own message; a null sequence
        /// posts nothing.
        /// </summary>
        public void AddMultiValuedFunction<TIn, TOut>(Func<TIn, IEnumerable<TOut>> multiValuedFunction, Func<TIn, bool> condition = null)
        {
            Func<object, bool> boxedCondition = null;
            if (condition != null)
            {
                boxedCondition = input => condition((TIn)input);
            }

            var interfaceDeclaration = new NetworkNodeInterfaceDeclaration(this.externalCancellationToken)
            {
                InputType = typeof(TIn),
                OutputType = typeof(TOut),
                MultiValuedFunctionWrapper = o =>
                {
                    var output = multiValuedFunction((TIn)o);
                    // Cast<object> is lazy, so the function's sequence is enumerated later, inside
                    // PostMessage on the worker, where its exceptions are caught like those of the
                    // function itself.
                    return output == null ? null : output.Cast<object>();
                },
                Condition = boxedCondition
            };

            if (!this.nodeInterfaceTable.TryGetValue(typeof(TIn), out List<NetworkNodeInterfaceDeclaration> inputTypes))
            {
                inputTypes = this.nodeInterfaceTable[typeof(TIn)] = new List<NetworkNodeInterfaceDeclaration>();
            }

            inputTypes.Add(interfaceDeclaration);
        }

        /// <summary>
        /// Unlike PostMessageAsync, this ignores isClosed, and throttling applies only when
        /// throttle is true.
        /// </summary>
        async Task IEventPublisher.PublishAsync(object message, bool throttle)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            if (throttle)
            {
                this.ThrottleCheck();
            }

            this.PostInternal(message);
        }

        void IAnalysisNetworkOrchestrator.Terminate(object output)
        {
            // Stored before Terminate so that AwaitNetworkCompletion can return it once the
            // workers have exited.
            this.completionResult = output;
            this.Terminate();
        }

        /// <summary>
        /// Cancels the internal source so the workers stop, then reports Completed with an empty
        /// status message through one execution event, replacing the Cancelled status that Cancel
        /// set.
        /// </summary>
        public void Terminate()
        {
            this.Cancel();
            this.workStatus = WorkStatus.Completed;
            this.statusMessage = string.Empty;
            this.PostExecutionEvent();
        }

        public async Task PostMessageAsync(object input)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            // The closed check comes before throttling, so a closed network rejects input instead
            // of blocking.
            if (this.isClosed)
            {
                throw new InvalidOperationException("Network is closed for input. A message of type " + input.GetType().ToString() + " cannot be posted.");
            }

            this.ThrottleCheck();
            this.PostInternal(input);
        }

        /// <summary>
        /// Only closes input; running workers continue, and CheckCompletion detects completion
        /// later.
        /// </summary>
        public void Complete()
        {
            this.isClosed = true;
        }

        public async Task CompleteAsync()
        {
            await Task.CompletedTask.ConfigureAwait(false);
            this.Complete();
        }

        /// <summary>
        /// Awaits each IResultNode in networkNodes order; nodes that are not result nodes add
        /// nothing.
        /// </summary>
        public async Task<IEnumerable<object>> GetResultsAsync()
        {
            var results = new List<object>();

            foreach (IAnalysisNetworkNode node in this.networkNodes)
            {
                if (node is IResultNode resultNode)
                {
                    var result = await resultNode.GetResultAsync();
                    results.Add(result);
                }
            }

            return results;
        }

        public async Task<object> AwaitNetworkCompletionAsync(TimeSpan period)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            return this.AwaitNetworkCompletion(period);
        }

        /// <summary>
        /// The result of the wait is ignored, so after a timeout the method still returns
        /// completionResult, possibly null. If any exceptions were recorded, it throws all of them
        /// together in an AggregateException instead.
        /// </summary>
        public object AwaitNetworkCompletion(TimeSpan period)
        {
            this.terminationEvent.WaitOne(period);

            if (this.Exceptions.Any())
            {
                throw new AggregateException("Exception while executing network. See enclosed exceptions for details", this.Exceptions.ToArray());
            }

            return this.completionResult;
        }

        /// <summary>
        /// Cooperating work nodes report their own progress, and this network aggregates.
        /// </summary>
        public WorkProgressInfo GetWorkProgress()
        {
            // After termination the progress is always 1; the status is Cancelled when the
            // external token was cancelled, otherwise workStatus.
            if (this.ExecutionHasTerminated())
            {
                return new WorkProgressInfo
                {
                    Message = "Terminated",
                    Progress = 1,
                    Status = this.externalCancellationToken.IsCancellationRequested ? WorkStatus.Cancelled : this.workStatus
                };
            }

            // Display estimate: average the work progress of all nodes that cooperate.
            double progress = 0;
            if (this.workStatus.IsTerminal())
            {
                progress = 1;
            }
            else
            {
                // Example: two providers reporting 0.5 and 1.0 give 0.75; with no providers the
                // result stays 0.
                int providerCount = 0;
                foreach (IAnalysisNetworkNode node in this.networkNodes)
                {
                    if (node is IProvideWorkProgressInfo provider)
                    {
                        providerCount++;
                        WorkProgressInfo providerInfo = provider.GetWorkProgress();
                        progress += providerInfo.Progress;
                    }
                }

                if (providerCount > 0)
                {
                    progress /= providerCount;
                }
            }

            return new WorkProgressInfo
            {
                Progress = progress,
                Status = this.workStatus,
                Message = this.statusMessage
            };
        }

        /// <summary>
        /// The network acts only as an orchestrator, so defining it into another orchestrator
        /// throws.
        /// </summary>
        void IAnalysisNetworkNode.DefineInterfaces(IAnalysisNetworkOrchestrator dataFlowOrchestrator)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns without waiting on a closed or cancelled network. Otherwise it updates the gate
        /// first, so a poster can reset the gate itself and then block until a worker drains the
        /// queue below endThrottlingLimit.
        /// </summary>
        private void ThrottleCheck()
        {
            if (this.isClosed || this.cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            try
            {
                this.ControlMessageThrottling();
                // Cancelling the internal source wakes a blocked poster through the
                // OperationCanceledException caught below, after which the caller still posts its
                // message.
                this.messageQueueThrottle?.Wait(this.cancellationTokenSource.Token);
            }
            catch (OperationCanceledException) 
            { 

            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Every post goes through here, including function outputs and CompletionMessage; it does
        /// no closed or throttle check of its own.
        /// </summary>
        private void PostInternal(object input)
        {
            this.messages.Enqueue(input);
            this.UpdateNetworkState();

            switch (input)
            {
                case IContainDisposables disposables:
                {
                    // Each disposable is registered once, as checked with Contains, and is
                    // disposed later by DisposeDisposables rather than when the message is
                    // processed.
                    var enumerable = disposables.GetDisposables();
                    if (enumerable != null)
                    {
                        foreach (var disposable in enumerable)
                        {
                            if (!this.disposables.Contains(disposable))
                            {
                                this.disposables.Add(disposable);
                            }
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Processing while anything is queued or being dispatched, otherwise Idle; called after
        /// each post and whenever a worker finds the queue empty.
        /// </summary>
        private void UpdateNetworkState()
        {
            var newState = this.MessageQueueSize > 0 || this.activeMessages.Count > 0
                ? AnalysisNetworkState.Processing
                : AnalysisNetworkState.Idle;

            // Only publish when the state actually changes.
            if (newState != this.networkState)
            {
                // Handlers run while the lock on the messages queue is held, so notifications are
                // raised one at a time.
                lock (this.messages)
                {
                    this.networkState = newState;
                    this.NetworkStateChanged?.Invoke(this, newState);
                }
            }
        }

        /// <summary>
        /// Worker loop: drains the queue, dispatches each message to the declarations for its exact
        /// type, posts outputs, parks rejected actions and replays parked ones, then sleeps for
        /// QueuePollingPeriod and repeats until either token is cancelled.
        /// </summary>
        private async void ProcessMessages(int workerId)
        {
            while (!this.externalCancellationToken.IsCancellationRequested && !this.cancellationTokenSource.IsCancellationRequested)
            {
                while (true)
                {
                    // Processing is set before TryDequeue so that CheckCompletion still sees the
                    // worker as busy between the dequeue and the activeMessages insert.
                    this.messageProcessorStatus[workerId] = MessageProcessorStatus.Processing;
                    if (!this.messages.TryDequeue(out var message))
                    {
                        this.messageProcessorStatus[workerId] = MessageProcessorStatus.Idle;
                        break;
                    }

                    this.activeMessages[message] = message;

                    var inputMessageType = message.GetType();
                    if (this.nodeInterfaceTable.TryGetValue(inputMessageType, out List<NetworkNodeInterfaceDeclaration> nodeDefinitions))
                    {
                        foreach (NetworkNodeInterfaceDeclaration nodeDefinition in nodeDefinitions)
                        {
                            try
                            {
                                // Null means there is nothing to post: the condition was false,
                                // the action ran, the output was null, or the external token was
                                // cancelled.
                                object output = nodeDefinition.Invoke(message);

                                if (output == null)
                                {
                                    continue;
                                }

                                if (ReferenceEquals(output, ParkSentinel))
                                {
                                    // The action did not run; PendingAction keeps the message
                                    // while dispatch continues with the remaining declarations.
                                    this.pendingActions.Enqueue(new PendingAction(nodeDefinition, message));
                                    continue;
                                }

                                this.PostMessage(nodeDefinition, output);
                            }
                            catch (OperationCanceledException) when (this.IsCanceled)
                            {
                                // This break leaves only the declaration loop; the message is
                                // still removed from activeMessages and replay still runs.
                                break;
                            }
                            catch (Exception ex)
                            {
                                // Closing first makes PostMessageAsync reject further input before
                                // the failure is recorded.
                                await this.CompleteAsync();

                                this.Fail(ex);
                                // This worker returns without reaching the exit counter; Fail has
                                // already set terminationEvent, so waiters are released.
                                return;
                            }
                        }
                    }

                    // The message is no longer active once its declarations have run; any parked
                    // use of it lives on only in pendingActions.
                    this.activeMessages.TryRemove(message, out _);

                    try
                    {
                        // Replay is tried after every message, so a parked action waits for
                        // whichever later message changes the state its ProcessingCondition reads.
                        this.ReplayPendingActions();
                    }
                    catch (OperationCanceledException) when (this.IsCanceled)
                    {
                        // Leaves the inner loop; after the delay, the outer loop sees the
                        // cancellation and exits.
                        break;
                    }
                    catch (Exception ex)
                    {
                        await this.CompleteAsync();

                        this.Fail(ex);
                        return;
                    }

                    // One execution event per dequeued message, whether or not any declaration
                    // matched.
                    this.PostExecutionEvent();

                    // Called after each message so that blocked posters are released as soon as
                    // the backlog falls below endThrottlingLimit.
                    this.ControlMessageThrottling();
                }

                this.UpdateNetworkState();

                // Between empty polls a new message can wait up to QueuePollingPeriod before an
                // idle worker picks it up.
                await Task.Delay(this.QueuePollingPeriod);
            }

            // Each worker runs this on exit; only the last worker to exit sets terminationEvent
            // and runs the disposal step.
            await this.CompleteAsync();
            // With three workers, the first two exits see 1 and 2 and return; the third sees 3 and
            // performs the final step.
            if (Interlocked.Increment(ref this.exitedWorkers) < this.degreeOfParallelism)
            {
                return;
            }

            this.terminationEvent.Set();

            this.DisposeDisposables();
        }

        private void ControlMessageThrottling()
        {
            // Message throttling only engages when a throttling limit has been configured.
            if (this.messageQueueThrottle == null)
            {
                return;
            }

            // Hysteresis: engage at startThrottlingLimit so producers pause once the backlog gets
            // large; release only once the backlog drains below the smaller endThrottlingLimit.
            if (!this.messageQueueThrottle.IsSet && this.messages.Count < this.endThrottlingLimit)
            {
                // Example with limits 100 and 50: the gate is reset when a check sees 100 queued,
                // stays reset at 60, and is set again at 49.
                this.messageQueueThrottle.Set();
            }
            else if (this.messageQueueThrottle.IsSet && this.messages.Count >= this.startThrottlingLimit)
            {
                this.messageQueueThrottle.Reset();
            }
        }

        private void ReplayPendingActions()
        {
            // Example: three actions are parked; the first fires and the other two are
            // re-enqueued. The loop stops after three dequeues, so neither is retried until the
            // next message completes.
            int pendingCount = this.pendingActions.Count;
            if (pendingCount == 0)
            {
                return;
            }

            // One pass over the actions snapshotted at loop-iteration start. Actions that fire (and enqueue
            // downstream work) during this pass are not revisited until the next replay site.
            for (int i = 0; i < pendingCount; i++)
            {
                if (!this.pendingActions.TryDequeue(out var pending))
                {
                    break;
                }

                if (this.externalCancellationToken.IsCancellationRequested || this.cancellationTokenSource.IsCancellationRequested)
                {
                    break;
                }

                // A null ProcessingCondition is native and always ready; only a user-supplied predicate can gate replay.
                var ready = pending.Node.ProcessingCondition?.Invoke(pending.Input) ?? true;
                if (ready)
                {
                    // The action runs directly, without Condition or the cancellation check in
                    // Invoke. If it throws, the exception propagates to ProcessMessages, which
                    // fails the network, and the dequeued entry is not put back.
                    pending.Node.ActionWrapper(pending.Input);
                }
                else
                {
                    // Still not ready: keep it parked for a future message.
                    this.pendingActions.Enqueue(pending);
                }
            }
        }

        /// <summary>
        /// Copying and clearing under the lock gives concurrent callers of this method disjoint
        /// sets, so no disposable is disposed twice by it; disposal itself happens outside the
        /// lock.
        /// </summary>
        private void DisposeDisposables()
        {
            List<IDisposable> list;
            lock (this.disposables)
            {
                list = this.disposables.ToList();
                this.disposables.Clear();
            }

            foreach (var t in list)
            {
                t.Dispose();
            }
        }

        /// <summary>
        /// Records the exception and ends the run at once: cancels, releases
        /// AwaitNetworkCompletion, which then throws the collected exceptions, and reports Failed
        /// with the exception message. The lock keeps these updates together when several workers
        /// fail.
        /// </summary>
        private void Fail(Exception e)
        {
            lock (this.failureLock)
            {
                this.Exceptions.Add(e);
                this.Cancel();
                this.terminationEvent.Set();
                this.workStatus = WorkStatus.Failed;
                this.statusMessage = e.Message;
            }

            this.PostExecutionEvent();
        }

        // Completion detection. Once the closed queue has drained - no message is queued or being
        // dispatched, every processor is idle and no parked actions remain - the completion
        // message is posted.
        private void CheckCompletion()
        {
            if (Interlocked.CompareExchange(ref this.checkCompletionGate, 1, 0) != 0)
            {
                return;
            }

            try
            {
                // Once the completion message has been posted or the run is cancelled, there is
                // nothing left to detect.
                if (this.completionMessagePosted || this.IsCanceled)
                {
                    return;
                }

                // The ExecutionHasTerminated term stops a run that has already ended from posting
                // a completion message.
                var isDrained = this.isClosed
                    && this.messages.Count == 0
                    && this.activeMessages.Count == 0
                    && this.messageProcessorStatus.All(ps => ps == MessageProcessorStatus.Idle)
                    && !this.ExecutionHasTerminated();

                if (!isDrained)
                {
                    return;
                }

                // Once the network has shut down, parked actions can no longer be replayed by
                // future messages. If any remain parked, the network is stuck waiting for input
                // that will never arrive: a true deadlock. Treat that as a failure rather than
                // terminating early, which would leave downstream work unfinished.
                if (!this.pendingActions.IsEmpty)
                {
                    var parked = this.pendingActions.Count;
                    this.Complete();
                    this.Fail(new InvalidOperationException(
                        $"Network deadlock: {parked} action(s) parked with processing conditions that cannot be satisfied. " +
                        "No further messages will be produced to unblock them."));
                    return;
                }

                // The flag is set before posting. CompletionMessage is dispatched like any other
                // message, so it only has an effect when a declaration is registered for it, as
                // Define arranges when autoTerminate is true. PostInternal is used because
                // PostMessageAsync rejects posts to a closed network.
                this.completionMessagePosted = true;
                this.PostInternal(new CompletionMessage());
            }
            finally
            {
                Volatile.Write(ref this.checkCompletionGate, 0);
            }
        }

        /// <summary>
        /// Non-blocking probe of terminationEvent.
        /// </summary>
        private bool ExecutionHasTerminated()
        {
            return this.terminationEvent.WaitOne(0);
        }

        /// <summary>
        /// RemainingWork is the queue length at the moment of the call.
        /// </summary>
        private void PostExecutionEvent()
        {
            Interlocked.Increment(ref this.numberOfProcessedMessages);

            this.ExecutionEvent?.Invoke(
                this,
                new ExecutionEventArgs
                {
                    WorkStatus = this.workStatus,
                    Message = this.statusMessage,
                    RemainingWork = this.messages.Count,
                    CompletedWork = this.numberOfProcessedMessages,
                });
        }

        /// <summary>
        /// Only multi-valued declarations are expanded; a plain function that returns an
        /// IEnumerable is still posted as a single message.
        /// </summary>
        private void PostMessage(NetworkNodeInterfaceDeclaration nodeDefinition, object input)
        {
            if (nodeDefinition.MultiValuedFunctionWrapper != null)
            {
                if (input is not IEnumerable<object> objectEnumerable)
                {
                    return;
                }

                foreach (var t in objectEnumerable)
                {
                    this.PostInternal(t);
                }

                return;
            }

            // The output of a single-valued function is posted as one message.
            this.PostInternal(input);
        }

        // A registered action that has fired but is still waiting on its ProcessingCondition to become
        // satisfied. Holds the node (for its action wrapper and condition) and the consumed input message.
        private readonly struct PendingAction
        {
            public PendingAction(NetworkNodeInterfaceDeclaration node, object input)
            {
                this.Node = node;
                this.Input = input;
            }

            public NetworkNodeInterfaceDeclaration Node { get; }

            public object Input { get; }
        }

        /// <summary>
        /// One registered handler: InputType, exactly one of the three wrappers set by AddFunction,
        /// AddAction or AddMultiValuedFunction, and optional conditions.
        /// </summary>
        private class NetworkNodeInterfaceDeclaration
        {
            private readonly CancellationToken cancellationToken;

            internal NetworkNodeInterfaceDeclaration(CancellationToken ct)
            {
                this.cancellationToken = ct;
            }

            public Type InputType { get; set; }
            public Type OutputType { get; set; }

            public Func<object, bool> Condition { get; set; }
            public Func<object, bool> ProcessingCondition { get; set; }

            public Func<object, object> FunctionWrapper { get; set; }
            public Action<object> ActionWrapper { get; set; }
            public Func<object, IEnumerable<object>> MultiValuedFunctionWrapper { get; set; }

            // Returns the produced output, ParkSentinel when processing must wait for a later
            // condition to become satisfiable, or null when there is nothing to publish. The
            // caller must branch on ParkSentinel; conflating it with node-type dispatch (null)
            // would discard input-aware actions whose condition is not yet satisfied.
            public object Invoke(object input)
            {
                // Only the external token is checked here; once it is cancelled, every declaration
                // reports nothing to post.
                if (this.cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                if (this.Condition != null && !this.Condition(input))
                {
                    return null;
                }

                // Wrappers are tried in the order function, action, multi-valued; each Add method
                // sets just one, so at most one branch applies.
                if (this.FunctionWrapper is not null)
                {
                    return this.FunctionWrapper(input);
                }

                if (this.ActionWrapper is not null)
                {
                    // A null ProcessingCondition means the action runs immediately.
                    var isProcessable = this.ProcessingCondition?.Invoke(input) ?? true;

                    if (isProcessable)
                    {
                        this.ActionWrapper(input);
                    }
                    else
                    {
                        return ParkSentinel;
                    }

                    return null;
                }

                // Returns the lazily cast sequence, or null when the function returned null or no
                // wrapper is set.
                return this.MultiValuedFunctionWrapper?.Invoke(input);
            }
        }

        private enum MessageProcessorStatus
        {
            Idle,
            Processing,
        }
    }
}
