/*
 * Base for model objects whose property changes are recorded through the undo service from
 * GetUndoRedoService, which is null unless a subclass overrides it. SetValueWithDependencies
 * assigns a field inside an undo transaction, raises the change and runs an optional callback, so
 * actions recorded by handlers or the callback are grouped with the property change.
 * OnPropertyChanged records a PropertyChangeUndoRedoAction, with a script command when the
 * property is scriptable and journaling is active, before passing the event on. Nothing is
 * recorded while the service is undoing or redoing.
 */
using System;
using System.Collections.Generic;

using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public abstract class UndoableObject : ValidatableObject, IUndoableObject
    {
        #region Public Methods and Operators

        /// <summary>
        /// Disposing the returned scope without calling Complete cancels the transaction.
        /// </summary>
        public UndoTransactionScope BeginUndoScope(string command = null, Dictionary<string, object> oldVariableBindings = null)
        {

            return new UndoTransactionScope(this.GetUndoRedoService(), command, oldVariableBindings);
        }

        #endregion

        #region Explicit Interface Methods

        IUndoRedoService IUndoableObject.GetUndoRedoService()
        {
            return this.GetUndoRedoService();
        }

        #endregion

        #region Methods

        protected virtual IUndoRedoService GetUndoRedoService()
        {
            return null;
        }

        /// <summary>Every property is recorded, unless a derived class says otherwise.</summary>
        public virtual bool IsPropertyUndoable(string propertyName)
        {
            return true;
        }

        protected bool SetValueWithDependencies<T>(
            ref T field, 
            T value, 
            string propertyName, 
            PropertyChangedFlags flags = PropertyChangedFlags.None, 
            Action<T, T> onValueChanged = null)
        {
            // Values that are equal by object.Equals change nothing and return false.
            if (object.Equals(field, value))
            {
                return false;
            }

            IUndoRedoService undoRedoService = this.GetUndoRedoService();
            // Without a service, or while undoing or redoing, the value goes through SetValue with
            // no transaction, and onValueChanged is not called.
            if (undoRedoService == null || undoRedoService.IsInUndoScope || undoRedoService.IsInRedoScope)
            {
                return this.SetValue(ref field, value, propertyName, flags);
            }

            using (UndoTransactionScope scope = this.BeginUndoScope())
            {
                T oldValue = field;
                field = value;

                PropertyChangedEventArgsEx args = new PropertyChangedEventArgsEx(propertyName, oldValue, value, flags);

                // The override below records the change into the transaction opened above.
                this.OnPropertyChanged(args);

                if (onValueChanged != null)
                {
                    onValueChanged(oldValue, value);
                }

                scope.Complete();
            }

            return true;
        }

        /// <summary>
        /// Raises the PropertyChanged event with the provided arguments.
        /// </summary>
        /// <param name="e">
        /// Arguments of the PropertyChanged event being raised.
        /// </param>
        protected override void OnPropertyChanged(PropertyChangedEventArgsEx e)
        {
            IUndoRedoService undoRedoService = this.GetUndoRedoService();
            if (undoRedoService != null && !undoRedoService.IsInUndoScope && !undoRedoService.IsInRedoScope)
            {
                string command = string.Empty;
                var scriptableObject = this as IScriptableObject;
                // When no command is built, the action gets this empty dictionary as its bindings.
                Dictionary<string, object> variableBindings = new Dictionary<string, object>();
                var journalService = scriptableObject != null ? scriptableObject.GetJournalService() : null;

                if (scriptableObject != null && scriptableObject.IsPropertyScriptable(e.PropertyName) && journalService != null && !journalService.IsSuspended)
                {
                    var scriptBuilder = scriptableObject.GetScriptBuilder();
                    var scriptingService = scriptableObject.GetScriptingService();
                    if (scriptBuilder != null && scriptingService != null)
                    {
                        // The new value is included so a reference to it is emitted alongside the
                        // object's own.
                        Dictionary<string, object> variables = ScriptingUtilities.GetReferenceNames(new object[] { scriptableObject, e.NewValue });
                        Dictionary<string, object> trimmedVariables = scriptingService.RemoveReferencesInContext(variables);

                        command = scriptBuilder.BuildReferenceStatements(trimmedVariables) + scriptBuilder.ChangeProperty(scriptableObject, e.PropertyName, e.NewValue, variables);
                        variableBindings = scriptingService.BindVariables(variables);
                    }
                }

                undoRedoService.AddUndoRedoAction(
                    new PropertyChangeUndoRedoAction(
                        this,
                        e.PropertyName,
                        e.OldValue,
                        e.NewValue,
                        command,
                        variableBindings));
            }

            // The base event is raised after the action is added, whether or not anything was
            // recorded.
            base.OnPropertyChanged(e);
        }

        protected UndoSuspensionScope SuspendUndo()
        {
            // A null service yields a scope that does nothing.
            return new UndoSuspensionScope(this.GetUndoRedoService());
        }

        #endregion
    }
}
