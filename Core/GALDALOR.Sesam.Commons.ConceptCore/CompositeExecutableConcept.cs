/*
 * Runs a composite concept as one task, either synchronously through Execute or on the task
 * execution service through ExecuteAsync. Task and context come from the command when the concept
 * implements IExecutableByCommand, and otherwise from the abstract GetExecutionModel. Both paths
 * check for running activities and the licence, call ExecutionStarting before the task runs, and
 * finish in HandleExecutionCompleted, which sets Executed, stores ExecutionModelHashCode and
 * requests an update. Freshness is judged by comparing a cached hash (input XOR results) with the
 * hash stored at the last completion. Invalidate clears that cache and Update recomputes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Implements a task that has child concepts to construct it.
    /// </summary>
    public abstract class CompositeExecutableConcept : CompositeConcept, IExecutable, ICompositeExecutablePart
    {
        #region Private fields

        /// <summary>
        /// JSON bytes of the results last written by SerializeResults or read by
        /// DeserializeResults; ComputeResultsHashCode hashes them, and null counts as 0.
        /// </summary>
        private byte[] resultsContent;
        /// <summary>
        /// Cached hash of the current model; null means stale, filled lazily by
        /// GetAreResultsUpToDate or eagerly by Update, cleared by Invalidate.
        /// </summary>
        private long? currentHashCode;
        private bool executed;
        /// <summary>
        /// Hash taken when the last execution completed; AreResultsUpToDate compares
        /// currentHashCode against it.
        /// </summary>
        private long? executionModelHashCode;

        /// <summary>
        /// Keys for TraceLocalizedLine and GetLocalizedString; some calls look them up under
        /// typeof(ExecutableConcept), others under typeof(CompositeExecutableConcept).
        /// </summary>
        internal enum LocalizationKeys
        {
            #region Execution event messages

            ExecutionStartedFormatString,
            SameActivityRunningMessage,
            ExecutionCompletedFormatString,
            ExecutionFaultedFormatString,
            ExecutionAbortedFormatString,
            ExecutionFaultedMessage

            #endregion Execution event messages
        }
        #endregion private fields

        protected CompositeExecutableConcept()
        {
            this.executed = false;
        }

        protected CompositeExecutableConcept(CompositeConcept parent, string name)
            : base(parent, name)
        {
            this.executed = false;
        }

        /// <summary>
        /// Flag to indicate if concept has been executed.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool AreResultsUpToDate => GetAreResultsUpToDate();

        /// <summary>
        /// Gets or sets model hash code obtained on last execution
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public long? ExecutionModelHashCode
        {
            get => executionModelHashCode;
            set
            {
                // AreResultsUpToDate is computed rather than stored, so when SetValue reports a
                // change to the stored hash, its notification is raised here so readers fetch it
                // again.
                if (SetValue(ref executionModelHashCode, value, PropertyChangedFlags.None))
                {
                    RaisePropertyChanged(nameof(AreResultsUpToDate));
                }
            }
        }

        /// <summary>
        /// Gets or sets model executed
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool Executed
        {
            get => executed;
            set
            {
                if (SetValue(ref executed, value, PropertyChangedFlags.None))
                {
                    // The notification for Executed is raised only when SetValue reports that the
                    // value actually changed.
                    RaisePropertyChanged(nameof(Executed));
                }
            }
        }

        /// <summary>
        /// Determines if the type of concept can be added to this instance.
        /// </summary>
        /// <param name="childType">The type of object to determine if it can be added.</param>
        /// <param name="throwException">if set to <c>true</c> and the concept type cannot be added, an exception is thrown.</param>
        /// <param name="includeMultiplicityCheck">Flag indicating whether to validate adding to multiple parents</param>
        /// <returns>
        ///   <c>true</c> if the type of object to add is allowed; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanAdd(Type childType, bool throwException = false, bool includeMultiplicityCheck = true)
        {
            // GetType() gives the runtime subclass, so the attribute must sit on the concrete
            // concept type, not on this base class.
            bool allowFolder = GetType().GetCustomAttribute<AllowSubFolderAttribute>() != null;
            // IsSubclassOf excludes the type itself, so a child whose type is exactly Folder or
            // exactly CompositeExecutableConcept fails, while derived types pass if the base check
            // also allows them.
            bool canAdd = base.CanAdd(childType, throwException, includeMultiplicityCheck) && (childType.IsSubclassOf(typeof(ExecutableConcept)) || childType.IsSubclassOf(typeof(CompositeExecutableConcept)) || (childType.IsSubclassOf(typeof(Folder)) && allowFolder));

            if (!canAdd && throwException)
            {
                // Only reached when throwException is true; otherwise the false result is returned
                // quietly.
                throw new Exception("Can not add type " + childType.Name + " to a CompositeTask");
            }

            return canAdd;
        }

        #region IExecutable Members
        /// <summary>
        /// Determines if execution of this task is in progress.
        /// </summary>
        /// <returns><c>true</c> if a an activity is found that is running (pending, queued or inprogress) that is owned by thie object, <c>false</c> otherwise.</returns>
        public bool IsInActiveStatus()
        {
            // Without an execution service no activity can be running, so the concept reports as
            // not active.
            if (TaskExecutionService is null)
            {
                return false;
            }

            // Matches only activities owned by this exact instance (reference comparison) whose
            // status is NotStarted or Executing; finished or other statuses do not block.
            return TaskExecutionService.GetActivities().ToList().Exists(x => x.Owner == this && (x.Status == ActivityStatus.NotStarted || x.Status == ActivityStatus.Executing));
        }

        /// <summary>
        /// Determines if execution of this instance can proceed.
        /// </summary>
        /// <returns><c>true</c> if this instance can execute, <c>false</c> otherwise.</returns>
        public virtual bool CanExecute()
        {
            // Don't execute if "Execution in progress" or "Update in progress"
            if (IsInActiveStatus() || IsUpdatePending())
            {
                // An update in progress also blocks execution here, whereas Execute waits for it
                // instead of refusing.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the calling thread and returns true only when the task finished without
        /// throwing; refusal or any exception gives false.
        /// </summary>
        public virtual bool Execute()
        {
            // Don't attempt to execute if "Execution in progress"
            if (IsInActiveStatus())
            {
                this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.SameActivityRunningMessage, Name);
                return false;
            }

            if (!ValidateExecutionLicence())
            {
                return false;
            }

            // Execution starts only after pending updates, and later dependent results, have
            // settled.
            WaitForUpdate();
            // The undo scope for the Execute call is begun and completed at once, before any
            // execution work starts.
            using (UndoTransactionScope transactionScope = BeginInvokeMethodUndoScope(null, this, nameof(Execute)))
            {
                transactionScope.Complete();
            }

            WaitForDependenciesToUpdate();
            try
            {
                IExecutableTask task;
                object context;
                // Command concepts take the task and its input from the command; the rest use
                // GetExecutionModel with throwException left at true, so a model problem becomes
                // an exception caught below.
                if (this is IExecutableByCommand cmdExecutable)
                {
                    var command = cmdExecutable.GetCommand();
                    task = command.GetExecutableTask();
                    context = command.GetTaskInput();
                }
                else
                {
                    GetExecutionModel(out task, out context);
                }

                var scope = new Scope(task, context);
                // ExecutionStarting may delete the output files, so it must run before the task
                // writes anything.
                ExecutionStarting(context);

                task.Execute(scope, context);

                // Reached only when task.Execute returns normally; the completion handler then
                // stores the execution hash.
                HandleExecutionCompleted(context);
                return true;
            }
            catch (Exception e)
            {
                // Any failure, from model building, ExecutionStarting or the task, is traced;
                // ExecutionFaulted is not called on this synchronous path.
                TraceException(e);
                return false;
            }
        }

        /// <summary>
        /// Explicit interface member that routes to the virtual ComputeInputHashCode, so overrides
        /// also change what callers of IExecutable see.
        /// </summary>
        long IExecutable.GetInputHashCode()
        {
            return ComputeInputHashCode();
        }

        /// <summary>
        /// Executes an asynchronous operation on a seperate thread.
        /// </summary>
        /// <returns>An IActivity that represents the asynchronous operation.</returns>
        public virtual IActivity ExecuteAsync()
        {
            // Checked before CanExecute, which repeats the check, so that a message is traced when
            // the same activity is already running.
            if (IsInActiveStatus())
            {
                this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.SameActivityRunningMessage, Name);
                return null;
            }

            if (!ValidateExecutionLicence())
            {
                return null;
            }

            // Unlike Execute, a pending update causes refusal (null) rather than a wait.
            if (!CanExecute())
            {
                return null;
            }

            using (UndoTransactionScope transactionScope = BeginInvokeMethodUndoScope(null, this, nameof(Execute)))
            {
                transactionScope.Complete();
            }

            try
            {
                if (this is IExecutableByCommand cmdExecutable)
                {
                    IExecutableCommand command = cmdExecutable.GetCommand();
                    // On this path ExecutionStarting receives the command object itself as its
                    // context, and the service gets GetCommandInput rather than the task input
                    // used by Execute.
                    ExecutionStarting(command);

                    // The private handlers are passed as callbacks, so completion, fault and abort
                    // are handled when the service reports them, not before this method returns.
                    return TaskExecutionService.ExecuteCommand(this, command, cmdExecutable.GetCommandInput(), HandleExecutionCompleted, HandleExecutionFaulted, HandleExecutionAborted);
                }
                else
                {
                    IExecutableTask task;
                    object context;
                    GetExecutionModel(out task, out context);
                    ExecutionStarting(context);
                    return TaskExecutionService.ExecuteTask(this, task, context, HandleExecutionCompleted, HandleExecutionFaulted, HandleExecutionAborted);
                }
            }
            catch (Exception e)
            {
                TraceException(e);
                // A null result means nothing was queued: the concept was busy, had no licence,
                // could not execute, or setup threw.
                return null;
            }
        }
        #endregion IExecutable Members

        #region ICompositeExecutablePart members

        /// <summary>
        /// Exposes GetExecutionModel and the private completion handler through
        /// ICompositeExecutablePart.
        /// </summary>
        void ICompositeExecutablePart.GetExecutionModel(out IExecutableTask task, out object context, bool throwException)
        {
            GetExecutionModel(out task, out context, throwException);
        }

        void ICompositeExecutablePart.HandleExecutionCompleted(object context)
        {
            HandleExecutionCompleted(context);
        }

        #endregion ICompositeExecutablePart members

        protected abstract void UpdateCore(CancellationToken ct);

        protected virtual bool GetAreResultsUpToDate()
        {
            currentHashCode ??= ComputeExecutionModelHashCode();
            // The comparison is between nullable longs: before any completed execution the stored
            // hash is null, so the result is false even when a hash was computed.
            return currentHashCode == ExecutionModelHashCode;
        }

        protected override void Invalidate()
        {
            // Only clears the cache; no change notification is raised, and the next read of
            // AreResultsUpToDate recomputes the hash.
            this.currentHashCode = null;
        }

        /// <summary>
        /// Sealed so subclasses hook in through UpdateCore, which always runs after the base update
        /// and before validation and rehashing.
        /// </summary>
        protected sealed override void Update(CancellationToken ct)
        {
            base.Update(ct);
            UpdateCore(ct);

            // A detached concept skips validation and keeps its old cached hash.
            if (!this.IsDetached())
            {
                Validate();
                currentHashCode = ComputeExecutionModelHashCode();
                RaisePropertyChanged(nameof(AreResultsUpToDate));
            }
        }

        /// <summary>
        /// Implementations must honour throwException, because ComputeInputHashCode passes false
        /// and uses only the context.
        /// </summary>
        public abstract void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true);

        /// <summary>
        /// Gets if the any executable content of the should be cleaned up befere executing. This implementation returns true, but inheriting concepts may return false to prevent clean up.
        /// </summary>
        /// <returns>True if the output directory should be cleaned before execution</returns>
        protected virtual bool IsDeleteFilesBeforeExecution()
        {
            return true;
        }

        protected virtual void ExecutionStarting(object context)
        {
            if (IsDeleteFilesBeforeExecution())
            {
                // Every file matching "*.*" is removed before the start is traced, unless a
                // subclass returns false from IsDeleteFilesBeforeExecution.
                DeleteFiles("*.*");
            }

            this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionStartedFormatString, Name);
        }

        protected virtual void ExecutionCompleted(object context)
        {
            this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionCompletedFormatString, Name);
        }

        protected virtual void ExecutionFaulted(FaultedEventArgs args)
        {
            args.DisplayableMessage = this.GetLocalizedString(LocalizationKeys.ExecutionFaultedMessage);
            // Only one level is unwrapped: the inner exception's message if there is one,
            // otherwise the exception's own message.
            var e = args.Exception.InnerException ?? args.Exception;
            this.TraceLocalizedLine(typeof(CompositeExecutableConcept), LocalizationKeys.ExecutionFaultedFormatString, Name, e.Message);
        }

        protected virtual void ExecutionAborted()
        {
            this.TraceLocalizedLine(typeof(CompositeExecutableConcept), LocalizationKeys.ExecutionAbortedFormatString, Name);
        }

        /// <summary>
        /// XOR combination, e.g. input 6 and results 3 give 6 ^ 3 = 5; equal input and result
        /// hashes give 0, and swapping the two values gives the same hash.
        /// </summary>
        protected long ComputeExecutionModelHashCode()
        {
            var inputHashCode = ComputeInputHashCode();
            var resultHashCode = ComputeResultsHashCode();

            // Combine input and results for hash code
            return inputHashCode ^ resultHashCode;
        }

        protected virtual long ComputeResultsHashCode()
        {
            // With no results saved or loaded, the model hash equals the input hash alone.
            return resultsContent is null ? 0 : CalculateHashCodeOfByteArray(resultsContent);
        }

        private static long CalculateHashCodeOfByteArray(byte[] bytes)
        {
            // The bytes are read as ASCII text and hashed through the GetHashCode(true) overload,
            // whose Long value is returned.
            return bytes is null ? 0 : Encoding.ASCII.GetString(bytes).GetHashCode(true).Long;
        }

        protected virtual long ComputeInputHashCode()
        {
            // Command concepts hash the JSON form of their command; others hash the context, and a
            // null context gives 0.
            if (this is IExecutableByCommand executableCommands)
            {
                var command = executableCommands.GetCommand();
                return GetCommandHashCode(command);
            }
            
            GetExecutionModel(out _, out var context, false);

            return context is null ? 0 : ComputeContextHashCode(context);
        }

        protected virtual long ComputeContextHashCode(object context)
        {
            // Default uses the context's own GetHashCode widened to long; subclasses can override
            // it to hash the context's contents.
            return context.GetHashCode();
        }

        protected virtual long GetCommandHashCode(IExecutableCommand command)
        {
            return CalculateHashCodeOfByteArray(SerializeInput(command));
        }

        /// <summary>
        /// ExecutionCompleted runs first, so results an override writes through SerializeResults
        /// are already in resultsContent when the stored hash is taken below.
        /// </summary>
        private void HandleExecutionCompleted(object context)
        {
            ExecutionCompleted(context);
            this.Executed = true;

            // ReSharper disable once PossibleInvalidOperationException
            this.ExecutionModelHashCode = ComputeExecutionModelHashCode();

            // currentHashCode is not refreshed here; the requested update recomputes it through
            // Update.
            RequestUpdate();
        }

        private void HandleExecutionFaulted(FaultedEventArgs args)
        {
            ExecutionFaulted(args);
        }

        private void HandleExecutionAborted()
        {
            ExecutionAborted();
        }

        protected void SerializeResults(object results, string resultsFilePath)
        {
            var resultsMemStream = new MemoryStream();
            SaveJson(results, resultsMemStream);
            resultsMemStream.Flush();
            // resultsContent is replaced before the file is written, so the results hash follows
            // the new results even if the write then fails.
            this.resultsContent = resultsMemStream.ToArray();

            // WriteAllBytes overwrites any existing file at resultsFilePath.
            File.WriteAllBytes(resultsFilePath, resultsContent);
        }

        protected byte[] SerializeInput(object input)
        {
            using (var memStream = new MemoryStream())
            {
                SaveJson(input, memStream);
                memStream.Flush();
                // Returns the JSON bytes that GetCommandHashCode hashes.
                return memStream.ToArray();
            }
        }

        protected T DeserializeResults<T>(string resultsFilePath) where T : class
        {
            if (!File.Exists(resultsFilePath))
            {
                // A missing file returns null and leaves resultsContent unchanged.
                return default;
            }

            T ret = default;
            try
            {

                // resultsContent is replaced before parsing, so a file that fails to parse still
                // changes the results hash while null is returned.
                resultsContent = File.ReadAllBytes(resultsFilePath);
                using (var resultsMemStream = new MemoryStream(resultsContent))
                {
                    ret = this.LoadJson<T>(resultsMemStream);
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            return ret;
        }

        protected override void OnAttachedOverride()
        {
            // Runs on attach; the default LoadResultsFromFile has an empty body.
            LoadResultsFromFile();
        }

        public virtual IEnumerable<FileConceptInfo> GetInputFiles()
        {
            // Gathers input files only from direct children that implement IInputFileProvider,
            // dropping duplicates by FileConceptInfo equality.
            return GetChildren().Where(c => c is IInputFileProvider).Cast<IInputFileProvider>().SelectMany(s => s.GetInputFiles()).Distinct();
        }

        public bool HasLicenceToExecute()
        {
            var licence = GetWorkspace()?.GetLicenceService();

            // With no workspace or no licence service, execution is treated as unlicensed.
            if (licence is null)
            {
                return false;
            }

            return licence.HasExecuteLicence(this);
        }

        private void WaitForDependenciesToUpdate()
        {
            this.WaitForResultsToUpdate();
        }

        protected bool ValidateExecutionLicence()
        {
            if (!HasLicenceToExecute())
            {
                // The missing-licence message comes from ExecutableConcept's keys, not from this
                // class's LocalizationKeys.
                this.TraceLocalizedLine(typeof(ExecutableConcept), ExecutableConcept.LocalizationKeys.ExecutionLicenceMissing, Name);
                return false;
            }

            return true;
        }

        public virtual bool ShouldCleanOutputDirectory() => true;
        protected virtual void LoadResultsFromFile()
        {
        }
    }
}
