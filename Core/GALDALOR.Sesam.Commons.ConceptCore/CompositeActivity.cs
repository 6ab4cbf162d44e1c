using System;
using System.Linq;
using System.Collections.Generic;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;
using GALDALOR.Commons.ModelCore;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using System.Collections;
using System.Runtime.Serialization;
using MELVENIX.One.Workflow.CommandModel.Attributes;
using System.Threading.Tasks;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// The CompositeActivity is used for collecting sequential or parallel sequences.
    /// </summary>
    public abstract class CompositeActivity : CompositeExecutableConcept, IExecutableByCommand
    {
        /// <summary>
        /// An enum representing all keys that are used to get a localized text.
        /// </summary>
        internal enum LocalizationKeys
        {
            /// <summary>
            /// Key for executing a command.
            /// </summary>
            ExecuteCommand
        }

        /// <summary>
        /// Registers all translations and actions for the concept.
        /// </summary>
        static CompositeActivity()
        {
            // Registered once per type; the action is offered only while CanExecute returns true.
            ConceptAction.Register<CompositeActivity>(LocalizationKeys.ExecuteCommand,
                x => x.ExecuteAsync(),
                x => x.CanExecute());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeActivity"/> class.
        /// </summary>
        protected CompositeActivity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeActivity"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="name">The name.</param>
        protected CompositeActivity(CompositeConcept parent, string name)
            : base(parent, name)
        {
        }

        /// <summary>
        /// Stores whether child activities with up to date results should be skipped
        /// </summary>
        private bool skipUpToDateActivities;

        /// <summary>
        /// Determines whether the child activities are executed in parallel.
        /// </summary>
        /// <returns>True if the child activities run in parallel; otherwise false.</returns>
        public abstract bool IsParallel();

        /// <summary>
        /// If are results up to date should be tested on each child activity
        /// </summary>
        [Scriptable]
        public bool SkipUpToDateActivities
        {
            get => this.skipUpToDateActivities;
            // Changing this flag invalidates results, since it changes which children a run
            // covers.
            set => this.SetValue(ref this.skipUpToDateActivities, value, PropertyChangedFlags.ResultInvalidChange);
        }

        /// <inheritdoc />
        public override bool CanExecute()
        {
            if (!base.CanExecute())
            {
                return false;
            }

            if (!GetExecutableChildren().Any())
            {
                return false;
            }

            if (SkipUpToDateActivities)
            {
                // With skipping on, only children whose results are stale must be runnable;
                // up-to-date children are ignored even if they could not execute now.
                var activitiesWithOutdatedResults = GetChildren()
                    .Cast<ICompositeExecutablePart>()
                    .Where(c => !c.AreResultsUpToDate)
                    .ToList();
                // Everything is already current, so there is nothing to run and execution is
                // refused.
                if (!activitiesWithOutdatedResults.Any())
                {
                    return false;
                }
                // Cast to IExecutable throws if a composite part does not also implement
                // IExecutable.
                return activitiesWithOutdatedResults.Cast<IExecutable>().All(x => x.CanExecute());
            }

            // Every child is cast, so a child that is neither executable nor composite part makes
            // this throw instead of returning false.
            return GetChildren().Cast<IExecutable>().All(x => x.CanExecute());

        }

        /// <summary>
        /// Gets the command to be executed.
        /// </summary>
        /// <returns>An executable command containing the task and input</returns>
        /// <exception cref="Exception">Incomplete execution model for an executable child concept</exception>
        public virtual IExecutableCommand GetCommand()
        {
            const bool throwException = true;

            // All children must offer a command to take the pure command path; a single child
            // without one sends the whole composite through the task-wrapping branches below.
            bool containsExecutableTask = Children.All(c => c is IExecutableByCommand);
            if (containsExecutableTask)
            {
                var commands = new List<IExecutableCommand>();
                foreach (var child in Children)
                {
                    var concept = child as IExecutable;
                    var cpart = child as ICompositeExecutablePart;
                    // A child that offers a command but is not both IExecutable and
                    // ICompositeExecutablePart is left out of the composite command rather than
                    // failing it.
                    if (concept == null || cpart == null)
                    {
                        continue;
                    }

                    // Skipped children get no command, so they are neither run nor handed a
                    // completion result.
                    if (SkipUpToDateActivities && cpart.AreResultsUpToDate)
                    {
                        continue;
                    }

                    var childCommand = (child as IExecutableByCommand).GetCommand();
                    var context = new ExecutableConceptCommand {Concept = cpart, ConceptCommand = childCommand};
                    commands.Add(context);
                }

                // FetchInput asks the composite command to pull input from each child command,
                // which ExecutableConceptCommand supplies as an ExecutableConceptContext pairing
                // the child concept with its own input.
                return new CompositeExecutableCommand(commands.ToArray())
                {
                    RunSequentially = !IsParallel(), FetchInput = true,
                    MaxDegreeOfParallelism = TaskExecutionService.NumberOfProcessors
                };
            }

            //else fetch execution models and wrap in command (commandId will be empty)
            IExecutableTask task = null;
            object contextTasks = null;

            // No child offers a command, so the whole model comes from GetExecutionModel and is
            // wrapped; the wrapper has an empty CommandId.
            bool containsAnyExecutableCommands = Children.Any(c => c is IExecutableByCommand);
            if (!containsAnyExecutableCommands)
            {
                GetExecutionModel(out task, out contextTasks);
                return new ExecutableTaskWrapperCommand(task, contextTasks);
            }

            // Special case: Activity contains both executable by command and executable child, so execution model is
            // gathered from the concepts executable child.
            var contexts = new List<ExecutableConceptContext>();
            var tasks = new List<IExecutableTask>();

            foreach (var child in Children)
            {
                var concept = child as IExecutable;
                var cpart = child as ICompositeExecutablePart;
                // The same skip rule as the other paths, so the three ways of building work agree
                // on which children run.
                if (cpart == null || concept == null || (SkipUpToDateActivities && cpart.AreResultsUpToDate))
                {
                    continue;
                }

                object executionContext;
                IExecutableTask containedTask;
                // In the mixed case a command child is unpacked into its task and input, so both
                // kinds of children end up as plain tasks in one CompositeExecutableTask.
                if (child is IExecutableByCommand)
                {
                    var cmd = (child as IExecutableByCommand).GetCommand();
                    containedTask = cmd.GetExecutableTask();
                    executionContext = cmd.GetTaskInput();
                }
                else
                {
                    cpart.GetExecutionModel(out containedTask, out executionContext);
                    if ((executionContext == null || containedTask == null) &&
                        throwException)
                    {
                        // Only children without a command reach this check, so throwException
                        // being constant makes every incomplete model an error; unlike
                        // GetExecutionModel, there is no silent skip here.
                        throw new Exception("Incomplete execution model for executable concept "
                                            + ((IConcept)concept).Name);
                    }
                }

                contexts.Add(new ExecutableConceptContext {Concept = cpart, ExecutionContext = executionContext});
                // The composite task receives ExecutableConceptContext items; the adapter strips
                // each one back to the raw context the child task expects.
                var containedTaskWrapper = new DataAdapterTask
                {
                    SubTask = containedTask, InputConverter = o => ((ExecutableConceptContext)o).ExecutionContext
                };
                tasks.Add(containedTaskWrapper);
            }

            // Context list order matches task order one to one, because both lists are appended
            // together for each included child.
            contextTasks = contexts;
            task = new CompositeExecutableTask(tasks.ToArray())
            {
                RunSequentially = !IsParallel(), MaxDegreeOfParallelism = TaskExecutionService.NumberOfProcessors
            };

            return new ExecutableTaskWrapperCommand(task, contextTasks);
        }

        /// <summary>
        /// Used in composite execution model. Null for now.
        /// </summary>
        public object GetCommandInput()
        {
            // Always null; callers get input through the command's GetTaskInput instead.
            return null;
        }

        /// <inheritdoc />
        public override void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true)
        {
            task = null;
            context = null;

            var contexts = new List<ExecutableConceptContext>();
            var tasks = new List<IExecutableTask>();

            foreach (var child in Children)
            {
                var concept = child as IExecutable;
                var cpart = child as ICompositeExecutablePart;
                // Parts lacking either interface and, when skipping, children already up to date
                // never get a task or a context entry.
                if (cpart == null || concept == null || (this.SkipUpToDateActivities
                                                         && cpart.AreResultsUpToDate))
                {
                    continue;
                }

                cpart.GetExecutionModel(out var containedTask, out var executionContext, throwException);
                // When throwException is false an incomplete child is dropped, and the rest still
                // run; an empty composite task results if all are dropped.
                if (executionContext == null || containedTask == null)
                {
                    if (throwException)
                    {
                        throw new Exception("Incomplete execution model for executable concept "
                                            + ((IConcept)concept).Name);
                    }

                    continue;
                }

                contexts.Add(new ExecutableConceptContext
                {
                    Concept = cpart,
                    ExecutionContext = executionContext
                });
                var containedTaskWrapper = new DataAdapterTask
                {
                    SubTask = containedTask,
                    InputConverter = o => ((ExecutableConceptContext)o).ExecutionContext
                };
                tasks.Add(containedTaskWrapper);
            }

            // Set even when empty; ExecutionCompleted needs an enumerable and throws on null.
            context = contexts;
            task = new CompositeExecutableTask(tasks.ToArray())
            {
                RunSequentially = !IsParallel(), MaxDegreeOfParallelism = TaskExecutionService.NumberOfProcessors
            };
        }

        /// <inheritdoc />
        protected override void ExecutionCompleted(object context)
        {
            // The context must be the list built by GetExecutionModel or an equivalent enumerable;
            // anything else is rejected after the base handling has already run.
            base.ExecutionCompleted(context);
            var contextList = context as IEnumerable;
            if (contextList == null)
            {
                throw new ArgumentException(nameof(context));
            }

            foreach (var contextObj in contextList)
            {
                var execContext = contextObj as ExecutableConceptContext;
                // Items that are not ExecutableConceptContext are ignored, and each child receives
                // only its own execution context.
                execContext?.Concept.HandleExecutionCompleted(execContext.ExecutionContext);
            }
        }

        /// <inheritdoc />
        protected override long ComputeInputHashCode()
        {
            // XOR makes the hash independent of child order; two children with equal input hashes
            // cancel out, for example 5 ^ 5 gives 0, and no executable children yields 0.
            long childrenHash = 0;
            var executableChildren = GetChildren().Where(p => p is IExecutable).Cast<IExecutable>();
            foreach (var child in executableChildren)
            {
                childrenHash ^= child.GetInputHashCode();
            }

            return childrenHash;
        }

        /// <inheritdoc />
        protected override bool GetAreResultsUpToDate()
        {
            // Children that are not composite parts are not considered, so a composite with none
            // counts as up to date.
            return GetChildren().Where(p => p is ICompositeExecutablePart).Cast<ICompositeExecutablePart>()
                .All(c => c.AreResultsUpToDate);
        }

        private IEnumerable<IExecutable> GetExecutableChildren()
        {
            return GetChildren().Where(c => c is IExecutable).Cast<IExecutable>();
        }

        /// <inheritdoc />
        protected override IEnumerable<object> GetDependencies()
        {
            // Dependencies are the executable children themselves, so a change in any of them
            // reaches this activity.
            foreach (var child in GetExecutableChildren())
            {
                yield return child;
            }
        }

        /// <summary>
        /// Class for composite execution context
        /// </summary>
        public class ExecutableConceptContext
        {
            /// <summary>
            /// Gets or sets the concept.
            /// </summary>
            /// <value>
            /// The concept.
            /// </value>
            public ICompositeExecutablePart Concept { get; set; }
            /// <summary>
            /// Gets or sets the execution context.
            /// </summary>
            /// <value>
            /// The execution context.
            /// </value>
            public object ExecutionContext { get; set; }
        }

        /// <summary>
        /// Holds child concept and child command
        /// </summary>
        [ParameterizedObject]
        public class ExecutableConceptCommand : WorkerCommand
        {
            /// <summary>
            /// Gets or sets the concept.
            /// </summary>
            /// <value>
            /// The concept.
            /// </value>
            public ICompositeExecutablePart Concept { get; init; }

            /// <summary>
            /// Gets or sets the command.
            /// </summary>
            /// <value>
            /// The command.
            /// </value>
            [DataMember]
            public IExecutableCommand ConceptCommand { get; init; }


            /// <inheritdoc />
            public override IExecutableTask GetExecutableTask()
            {
                // The child command's task is wrapped because the composite passes an
                // ExecutableConceptContext, not the child's own input.
                return new DataAdapterTask
                {
                    SubTask = this.ConceptCommand.GetExecutableTask(),
                    InputConverter = o => ((ExecutableConceptContext)o).ExecutionContext
                };
            }

            /// <inheritdoc />
            public override object GetTaskInput(object parentInput = null)
            {
                // The concept travels with the input so the completion result can be routed back
                // to the right child.
                return new ExecutableConceptContext {Concept = this.Concept, ExecutionContext = this.ConceptCommand.GetTaskInput()};
            }

            /// <inheritdoc />
            public override object GetTaskResult(object executionContext = null)
            {
                var contextExecutableConcept = executionContext as ExecutableConceptContext;
                // A context of another type yields null, which is then passed on to the child
                // command as its execution context.
                return ConceptCommand.GetTaskResult(contextExecutableConcept?.ExecutionContext);
            }

            /// <inheritdoc />
            public override IEnumerable<ParameterDefinition> GetParameters()
            {
                var parameters = base.GetParameters().ToList();

                // The child command's parameters are exposed as this command's own, so parameter
                // assignment reaches the child through AssignParameterValues.
                if (ConceptCommand is IParameterizedObject pObj)
                {
                    parameters.AddRange(pObj.GetParameters());
                }

                return parameters;
            }

            /// <inheritdoc />
            public override void AssignParameterValues(IParameterContext parameterContext)
            {
                if (ConceptCommand is IParameterizedObject pObj)
                {
                    pObj.AssignParameterValues(parameterContext);
                }
            }
        }


        /// <summary>
        /// Wraps an execution command into a execution model so command pattern can be used also for existing
        /// concepts that don't have a command. This works as long as child concepts of composite activity implements
        /// GetExecutionModel.
        /// </summary>
        /// <seealso cref="IExecutableCommand" />
        public class ExecutableTaskWrapperCommand: IExecutableCommand
        {
            private IExecutableTask task;
            private object context;

            /// <summary>
            /// Initializes a new instance of the <see cref="ExecutableTaskWrapperCommand"/> class.
            /// AS long as the executable concept does not have a command implementation we wrap
            /// the execution model.
            /// </summary>
            /// <param name="task">The task.</param>
            /// <param name="context">The context.</param>
            public ExecutableTaskWrapperCommand(IExecutableTask task, object context)
            {
                this.task = task;
                this.context = context;
            }

            /// <summary>
            /// Gets the executable task.
            /// </summary>
            /// <returns>
            /// IExecutableTask that the command should execute
            /// </returns>
            public IExecutableTask GetExecutableTask()
            {
                return this.task;
            }

            /// <summary>
            /// Gets the task input.
            /// </summary>
            /// <param name="parentInput">The parent input.</param>
            /// <returns>
            /// Object passed to the task as input
            /// </returns>
            public object GetTaskInput(object parentInput = null)
            {
                // A supplied parent input takes precedence over the context captured at
                // construction.
                return parentInput ?? this.context;
            }

            /// <summary>
            /// Validates this instance.
            /// </summary>
            /// <returns>
            /// An awaitable task
            /// </returns>
            public Task Validate()
            {
                return Task.CompletedTask;
            }

            /// <summary>
            /// Gets the task result.
            /// </summary>
            /// <param name="executionContext">The execution context.</param>
            /// <returns>
            /// Object to be returned from the task
            /// </returns>
            public object GetTaskResult(object executionContext = null)
            {
                // The wrapper yields no result; completion data flows through the context list
                // instead.
                return null;
            }

            /// <summary> Not relevant for this wrapper to have Id</summary>
            public string CommandId { get => string.Empty; }
        }
    }
}
