using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using System.Threading;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Base for concepts that run a task or command and track whether the stored results still
    /// match the current inputs, by comparing a hash taken at last completion with a freshly
    /// computed one.
    /// </summary>
    public abstract class ExecutableConcept : Concept, IExecutable, ICompositeExecutablePart {
        internal enum LocalizationKeys {
            ExecutionStartedFormatString,
            SameActivityRunningMessage,
            ExecutionCompletedFormatString,
            ExecutionFaultedFormatString,
            ExecutionAbortedFormatString,
            ExecutionFaultedMessage,
            ExecutionLicenceMissing
        }

        byte[] resultsContent;
        /// <summary>
        /// Hash saved when execution last completed; null until then, so results never count as up
        /// to date before a first run.
        /// </summary>
        long? executionModelHashCode;
        /// <summary>
        /// Cached hash of current inputs and results; cleared by Invalidate and recomputed lazily
        /// or on Update.
        /// </summary>
        long? currentHashCode;
        bool executed;
        Stopwatch executionTimeStopwatch;

        protected ExecutableConcept() {
            executed = false;
        }

        protected ExecutableConcept(CompositeConcept parent, string name) : base(parent, name) {
            executed = false;
        }

        /// <summary>
        /// The AreResultsUpToDate property is used to indicate if the output of a concept
        /// is up to date with the input
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool AreResultsUpToDate {
            get {
                if (currentHashCode == null) {
                    currentHashCode = ComputeExecutionModelHashCode();
                }

                // A null stored hash never equals the computed value, so a never-run concept
                // reports false.
                return  currentHashCode == ExecutionModelHashCode;
            }
        }

        /// <summary>
        /// The execution model has code is used to determine if the concept is up to date ot not
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.Browsable(false)]
        public long? ExecutionModelHashCode {
            get {
                return executionModelHashCode;
            }
            set {
                if (SetValue(ref executionModelHashCode, value)) {
                    RaisePropertyChanged(nameof(AreResultsUpToDate));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets if the concept is executed or not
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.Browsable(false)]
        public bool Executed {
            get {
                return executed;
            }
            set {
                if (SetValue(ref executed, value, PropertyChangedFlags.Refresh)) {
                    RaisePropertyChanged(nameof(Executed));
                }
            }
        }

        /// <summary>
        /// Checks is the concept can be executed
        /// </summary>
        /// <returns>True if the concept can be executed</returns>
        public virtual bool CanExecute() {
            if (IsInActiveStatus() || IsUpdatePending()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if an activity with the specified Owner is running or pending
        /// </summary>
        /// <returns><c>true</c> if the activity with the specified Owner is running or pending; otherwise, <c>false</c>.</returns>
        public bool IsInActiveStatus() {
            if (TaskExecutionService == null) {
                return false;
            }

            // ToList takes a snapshot so the scan works on a fixed copy of the activity list.
            // Suspended counts as active because the activity has not finished yet.
            return TaskExecutionService.GetActivities().ToList().Exists(x => x.Owner == this && (x.Status == ActivityStatus.Executing || x.Status == ActivityStatus.NotStarted || x.Status == ActivityStatus.Suspended));
        }

        /// <summary>
        /// Checks is the licence for running license is availble or not
        /// </summary>
        /// <returns>True if the licence is is available</returns>
        public bool HasLicenceToExecute() {
            // A missing workspace or licence service counts as no licence, since null == true is
            // false.
            return GetWorkspace()?.GetLicenceService()?.HasExecuteLicence(this) == true;
        }

        /// <summary>
        /// True if the output directory should be deleted before execution starts
        /// </summary>
        public virtual bool ShouldCleanOutputDirectory() {
            return true;
        }

        /// <summary>
        /// Executes the concept, cannot be executed without appkication context
        /// </summary>
        public virtual bool Execute() {
            if (IsInActiveStatus()) {
                this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.SameActivityRunningMessage, Name);
                return false;
            }

            if (!ValidateExecutionLicence()) {
                return false;
            }

            // Pending model updates are applied first so the task and hash are built from current
            // inputs.
            WaitForUpdate();
            
            // The scope is completed at once, so it only records the call with the undo service
            // and wraps no changes.
            using (var scope = BeginInvokeMethodUndoScope(null, this, nameof(Execute))) {
                scope.Complete();
            }

            // Wait for settings to be updated before using them
            WaitForDependenciesToUpdate();
               
            try {
                IExecutableTask task;
                object context;
                
                // Command-based concepts take their task and input from the command; all others
                // supply them through GetExecutionModel.
                if (this is IExecutableByCommand command) {
                    var executableCommand = command.GetCommand();
                    task = executableCommand.GetExecutableTask();
                    context = executableCommand.GetTaskInput(null);
                } else {
                    GetExecutionModel(out task, out context);
                }

                // Started before ExecutionStarting so the logged time includes file deletion.
                executionTimeStopwatch = Stopwatch.StartNew();
                var scope = new Scope(task, context);

                ExecutionStarting(context);
                // Runs synchronously on the calling thread; the faulted and aborted handlers are
                // not called on this path, and an exception is only traced.
                task.Execute(scope, context);
                HandleExecutionCompleted(context);
                return true;
            } catch (Exception exception) {
                TraceException(exception);
                return false;
            }
        }

        long IExecutable.GetInputHashCode() {
            return ComputeInputHashCode();
        }

        /// <summary>
        /// Execute the activity asynchronously
        /// </summary>
        /// <returns>The IActivity instance representing the scheduled activity</returns>
        public virtual IActivity ExecuteAsync() {
            if (IsInActiveStatus()) {
                this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.SameActivityRunningMessage, Name);
                return null;
            }

            if (!ValidateExecutionLicence()) {
                return null;
            }

            // Unlike Execute, this path also refuses while a model update is pending, not only
            // while an activity runs.
            if (!CanExecute()) {
                return null;
            }

            using (var scope = BeginInvokeMethodUndoScope(null, this, nameof(Execute))) {
                scope.Complete();
            }

            // Started before the job is queued, so the logged time includes time spent waiting in
            // the queue.
            executionTimeStopwatch = Stopwatch.StartNew();

            try {
                if (this is IExecutableByCommand command) {
                    var executableCommand = command.GetCommand();
                    ExecutionStarting(executableCommand);

                    // Completion, fault and abort callbacks come from the task service; the stored
                    // hash is only updated on success.
                    return TaskExecutionService.ExecuteCommand(this,
                        executableCommand,
                        completedAction: HandleExecutionCompleted,
                        faultedAction: HandleExecutionFaulted,
                        abortedAction: HandleExecutionAborted);
                }


                GetExecutionModel(out var task, out var context);
                ExecutionStarting(context);

                return TaskExecutionService.ExecuteTask(this,
                    task,
                    context: context,    
                    completedAction: HandleExecutionCompleted,
                    faultedAction: HandleExecutionFaulted,
                    abortedAction: HandleExecutionAborted);
            } catch (Exception exception) {
                TraceException(exception);
                return null;
            }
        }

        protected bool ValidateExecutionLicence() {
            if (!HasLicenceToExecute()) {
                this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionLicenceMissing, Name);
                return false;
            }
            return true;
        }

        void ICompositeExecutablePart.GetExecutionModel(out IExecutableTask task, out object context, bool throwException) {
           GetExecutionModel(out task, out context, throwException);
        }

        void ICompositeExecutablePart.HandleExecutionCompleted(object context) {
            HandleExecutionCompleted(context);
        }

        protected override void Invalidate() {
                // Only the cached current hash is dropped; the stored hash stays, so
                // AreResultsUpToDate recomputes and compares on next read.
                currentHashCode = null;
        }

        /// <summary>
        /// Internal call to be overwritten by concrete concepts
        /// </summary>
        protected abstract void UpdateCore(CancellationToken ct);

        /// <summary>
        /// Provides the task to execute and its input context
        /// </summary>
        protected abstract void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true);

        /// <summary>
        /// Sealed so the current hash is always refreshed after the subclass update. Detached
        /// concepts skip validation and hashing.
        /// </summary>
        protected sealed override void Update(CancellationToken ct) {
            base.Update(ct);

            UpdateCore(ct);

            if (!this.IsDetached()) {
                Validate();
                currentHashCode = ComputeExecutionModelHashCode();
                RaisePropertyChanged(nameof(AreResultsUpToDate));
            }
        }

        protected virtual bool IsDeleteFilesBeforeExecution() {
            return true;
        }

        protected virtual void ExecutionStarting(object context) {
            if (IsDeleteFilesBeforeExecution()) {
                DeleteFiles("*.*");
            }

            this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionStartedFormatString, Name);
        }

        protected virtual void ExecutionCompleted(object context) {
            LogExecutionTime(TelemetryExecutionResult.Completed);
            this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionCompletedFormatString, Name);
        }

        protected virtual void ExecutionFaulted(FaultedEventArgs args) {
            args.DisplayableMessage = this.GetLocalizedString(LocalizationKeys.ExecutionFaultedMessage);
            // Prefers the inner exception message, since the outer exception may only wrap the
            // real cause.
            string errorDetail = (args.Exception.InnerException ?? args.Exception).Message;
            LogExecutionTime(TelemetryExecutionResult.Failed, errorDetail);
            
            this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionFaultedFormatString, Name, errorDetail);
        }

        protected virtual void ExecutionAborted() {
            LogExecutionTime(TelemetryExecutionResult.Aborted);
            this.TraceLocalizedLine(typeof(ExecutableConcept), LocalizationKeys.ExecutionAbortedFormatString, Name);
        }

        protected void LogExecutionTime(TelemetryExecutionResult executionResult, string errorMessage = null) {
            // If the stopwatch was never started or is already stopped, the result is logged
            // with a zero duration. Stopping it here means a second call logs no time.
            if (executionTimeStopwatch is not { IsRunning: true }) {
                TelemetryLogger?.LogConceptExecuted(GetType().Name, executionResult, 0);
                return;
            }
            executionTimeStopwatch.Stop();
            // Truncated to whole seconds; 1.9 s is logged as 1.
            TelemetryLogger?.LogConceptExecuted(GetType().Name, executionResult, (int)executionTimeStopwatch.Elapsed.TotalSeconds, errorMessage);
        }

        protected long ComputeExecutionModelHashCode() {
            long inputHashCode = ComputeInputHashCode();
            long resultsHashCode = ComputeResultsHashCode();

            // XOR of the two hashes; if both are zero, for example with no results and a null
            // context, the combined hash is zero.
            return inputHashCode ^ resultsHashCode;
        }

        /// <summary>
        /// Computes the hash code of the all the resutls generated by the concept
        /// </summary>
        /// <returns></returns>
        protected virtual long ComputeResultsHashCode() {
            // A null result buffer hashes to 0, until results are saved or loaded.
            return CalculateHashCodeOfByteArray(resultsContent);
        }

        /// <summary>
        /// Computes the hash code of the all the inputs to the concept
        /// </summary>
        /// <returns></returns>
        protected virtual long ComputeInputHashCode() {            
            if (this is IExecutableByCommand command) {
                IExecutableCommand executableCommand = command.GetCommand();
                return GetCommandHashCode(executableCommand);
            }

            // throwException is false so hashing an incomplete model does not throw; a null
            // context gives 0.
            GetExecutionModel(out _, out var context, false);
            
            if (context == null) {
                return 0;
            }

            return ComputeContextHashCode(context);
        }

        protected virtual long ComputeContextHashCode(object context) {
            // The default is the object hash; a context without value-based hashing gives a new
            // hash per instance, so results would seem out of date.
            return context.GetHashCode();
        }

        protected virtual long GetCommandHashCode(IExecutableCommand command) {
            return CalculateHashCodeOfByteArray(SerializeInput(command));
        }

        private static long CalculateHashCodeOfByteArray(byte[] bytes) {
            if (bytes == null) {
                return 0;
            }
            // ASCII decoding maps non-ASCII bytes to the same character, so inputs that differ
            // only in those bytes hash alike.
            return Encoding.ASCII.GetString(bytes).GetHashCode(true).Long;
        }

        private void HandleExecutionCompleted(object context) {
            ExecutionCompleted(context);
            Executed = true;
            // When execution is completed, the concept is updated
            ExecutionModelHashCode = ComputeExecutionModelHashCode();
            RequestUpdate();
        }
       
        private void HandleExecutionFaulted(FaultedEventArgs args) {
            ExecutionFaulted(args);
        }

        private void HandleExecutionAborted() {
            ExecutionAborted();
        }

        /// <summary>
        /// Serializes the results to be used for hash computation
        /// </summary>
        /// <param name="results">Results to be serialized</param>
        /// <param name="resultsFilePath">Results file path to save to</param>
        protected void SerializeResults(object results, string resultsFilePath) {
            MemoryStream memoryStream = new MemoryStream();
            SaveJson(results, memoryStream);

            memoryStream.Flush();
            // Kept in memory so ComputeResultsHashCode reflects these results without reading the
            // file again.
            resultsContent = memoryStream.ToArray();

            File.WriteAllBytes(resultsFilePath, resultsContent);
        }

        /// <summary>
        /// Serializes the inputs to be used for hash computation
        /// </summary>
        /// <param name="input">Input to be deserialized</param>
        /// <returns>Inputs as byte array</returns>
        protected byte[] SerializeInput(object input) {
            using (MemoryStream memoryStream = new MemoryStream()) {
                SaveJson(input, memoryStream);

                memoryStream.Flush();
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes results from a JSON file if it exists
        /// </summary>
        /// <typeparam name="T">The type of results to deserialize</typeparam>
        /// <param name="resultsFilePath">Path to the results JSON file</param>
        /// <returns>Deserialized results or null if file doesn't exist or deserialization fails</returns>
        protected T DeserializeResults<T>(string resultsFilePath) where T : class {
            if (!File.Exists(resultsFilePath)) {
                return null;
            }

            T results = null;

            try {
                // The raw bytes are kept even if JSON parsing then fails, so the results hash
                // still follows the file content.
                resultsContent = File.ReadAllBytes(resultsFilePath);

                using (var memoryStream = new MemoryStream(resultsContent)) {
                    results = this.LoadJson<T>(memoryStream);
                }
            } catch (Exception ex) {
                TraceException(ex);
            }

            return results;
        }

        protected override void OnAttachedOverride() {
            // Results are restored on attach so up-to-date checks after opening a workspace can
            // use persisted results.
            LoadResultsFromFile();
        }

        /// <summary>
        /// Loads results from file if they exist
        /// Consumers can override this method to implement concept-specific file loading logic
        /// </summary>
        protected virtual void LoadResultsFromFile() {
        }

        private void WaitForDependenciesToUpdate() {
            WaitForResultsToUpdate();
        }
    }
}
