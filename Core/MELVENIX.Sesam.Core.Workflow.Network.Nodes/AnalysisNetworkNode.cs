using System.Threading.Tasks;

using MELVENIX.Sesam.Core.Workflow.Contracts;

namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

public abstract class AnalysisNetworkNode : IAnalysisNetworkNode, INodeInterfaceInfo
{
    /// <summary>
    /// When true, PublishAsync asks the orchestrator to throttle every message this node publishes.
    /// </summary>
    private readonly bool throttleMessagesFromThisNode;

    /// <summary>
    /// One declared input/output pair; Register wires it into the orchestrator, Invoke calls it
    /// directly with an untyped message.
    /// </summary>
    private class NodeInterfaceDefinition : INodeInterface
    {
        public System.Type InputType { get; set; }
        public System.Type OutputType { get; set; }
        public System.Action<IAnalysisNetworkOrchestrator> Register { get; set; }
        public System.Action<object> Invoke { get; set; }
        public System.Func<object, bool> ProcessingCondition { get; set; }
    }

    private readonly List<NodeInterfaceDefinition> interfaces = new();

    /// <summary>
    /// Keyed by input type, so a second condition for the same type replaces the first.
    /// </summary>
    private readonly Dictionary<System.Type, System.Func<object, bool>> inputConditions = new();
    private readonly Dictionary<System.Type, System.Func<object, bool>> processConditions = new();


    /// <summary>
    /// throttleMessagesFromThisNode - Only one message from this node is handled by the subscriber(s). Remaining messages of this type are discarded.
    /// </summary>
    protected AnalysisNetworkNode(bool throttleMessagesFromThisNode = false)
    {
        this.throttleMessagesFromThisNode = throttleMessagesFromThisNode;
    }

    /// <summary>
    /// Once this method returns, the network node can be invoked by the orchestrator using the Invoke method of INodeInterface.
    /// This method is called by the orchestrator before processing starts.
    /// </summary>
    void IAnalysisNetworkNode.DefineInterfaces(IAnalysisNetworkOrchestrator analysisNetworkOrchestrator)
    {
        // Set before the Register calls so PublishAsync and IsCanceled work as soon as the
        // orchestrator can call this node.
        EventPublisher = analysisNetworkOrchestrator;

        foreach (var item in interfaces)
        {
            item.Register(analysisNetworkOrchestrator);
        }

        // Runs only after every interface is registered, so an override may publish straight away.
        OnInterfacesDefined();
    }

    protected virtual void OnInterfacesDefined()
    {
    }

    protected async Task PublishAsync(object message)
    {
        // Throws NullReferenceException if called before DefineInterfaces has set EventPublisher.
        await EventPublisher.PublishAsync(message, throttleMessagesFromThisNode);
    }

    /// <summary>
    /// Declares TIn and TOut as input and output types.
    /// The function is invoked when the network input type is of type TIn.
    /// Type TOut as as output type is published by the network as soon as function has been run.
    /// </summary>
    protected AnalysisNetworkNode DefineFunction<TIn, TOut>(Func<TIn, TOut> function)
    {
        // The input condition is read when Register runs, not here, so DefineInputCondition may be
        // called after this.
        interfaces.Add(new NodeInterfaceDefinition
        {
            InputType = typeof(TIn),
            OutputType = typeof(TOut),
            Register = n => n.AddFunction(function, GetPredicate<TIn>()),
            Invoke = o => function((TIn)o),
        });
        return this;
    }

    /// <summary>
    /// Declares the actions as consumer of TIn.
    /// The function is invoked when the network input type is of type TIn.
    /// Since the action will not publish anything no result will be returned by the network.
    /// </summary>
    protected AnalysisNetworkNode DefineAction<T>(Action<T> action, Func<T, bool>? processingCondition = null)
    {
        // The processingCondition argument takes precedence; otherwise a condition set with
        // ProcessWhen is read when Register runs.
        interfaces.Add(new NodeInterfaceDefinition
        {
            InputType = typeof(T),
            Register = n => n.AddAction(action, GetPredicate<T>(), processingCondition ?? GetPredicate<T>(processConditions)),
            Invoke = o => action((T)o),
        });
        return this;
    }

    /// <summary>
    /// Declares TIn as input and TOut as output.
    /// The multivaluedFunction is invoked when the network input type is TIn.
    /// </summary>
    protected AnalysisNetworkNode DefineMultiValuedFunction<TIn, TOut>(Func<TIn, IEnumerable<TOut>> multiValuedFunction)
    {
        interfaces.Add(new NodeInterfaceDefinition
        {
            InputType = typeof(TIn),
            OutputType = typeof(TOut),
            Register = n => n.AddMultiValuedFunction(multiValuedFunction, GetPredicate<TIn>()),
            Invoke = o => multiValuedFunction((TIn)o),
        });
        return this;
    }

    /// <summary>
    /// Declares an output type with no input; Interfaces leaves it out because its InputType is
    /// null.
    /// </summary>
    protected void DefineOutput<T>()
    {
        interfaces.Add(new NodeInterfaceDefinition
        {
            OutputType = typeof(T),
            Register = n => { },
            Invoke = o => throw new InvalidOperationException("An output interface cannot be invoked.")
        });
    }

    /// <summary>
    /// Used in the definition of actions to define a filter that determines if the action is to be invoked or not.
    ///</summary>
    protected AnalysisNetworkNode ProcessWhen<T>(Func<T, bool> processingCondition)
    {
        // Stored in processConditions and passed to the orchestrator when the action is registered.
        this.processConditions[typeof(T)] = o => processingCondition((T)o);
        return this;
    }

    /// <summary>
    /// Logs information about the progress of the node with the (optional) time.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="timeStamp"></param>
    protected void Log(string message, bool timeStamp = true)
    {
        if (timeStamp)
        {
            Logger.Write($"{DateTime.Now:T}");
        }
        Logger.WriteLine(message, false);
    }


    /// <summary>
    /// Allows interrupt method during a long-running operation
    /// </summary>
    protected bool IsCanceled()
    {
        // Returns false when no orchestrator is set yet.
        return (EventPublisher as IAnalysisNetworkOrchestrator)?.IsCanceled ?? false;
    }


    /// <summary>
    /// Output-only interfaces add a null entry here.
    /// </summary>
    public IEnumerable<Type> Inputs => interfaces.Select(i => i.InputType);

    /// <summary>
    /// The Where test is always true, so output types are null for action interfaces.
    /// </summary>
    public IEnumerable<Type?> Outputs => interfaces.Where(i => i != null).Select(i => i.OutputType);

    public IEnumerable<INodeInterface> Interfaces => interfaces.Where(i => i.InputType != null);

    /// <summary>
    /// Declares a condition that must be true for the declared function to run.
    /// </summary>
    public AnalysisNetworkNode DefineInputCondition<T>(Func<T, bool> inputCondition)
    {
        inputConditions[typeof(T)] = o => inputCondition((T)o);
        return this;
    }

    /// <summary>
    /// Gets the predicate function for the specified input type T, if one is registered for this node
    /// among the input conditions, or among the given conditions (the ProcessWhen ones).
    /// </summary>
    /// <typeparam name="T">The input type for which to retrieve the predicate function.</typeparam>
    /// <returns>A function that takes an instance of type T and returns a Boolean value</returns>
    private Func<T, bool>? GetPredicate<T>(Dictionary<System.Type, System.Func<object, bool>>? conditions = null)
    {
        (conditions ?? inputConditions).TryGetValue(typeof(T), out var condition);
        Func<T, bool>? predicate = null;
        if (condition != null)
        {
            // Wraps the untyped condition; the cast to T happens inside it.
            predicate = inp => condition(inp);
        }
        return predicate;
    }

    private IEventPublisher EventPublisher { get; set; } = null!;
}
