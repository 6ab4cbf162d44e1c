using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// DelegateCommand with generic type parameter. The generic type
    /// provides CanExecute and Execute with typed parameters.
    /// </summary>
    /// <typeparam name="T">Type of the command parameter.</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;
        private bool isAutomaticRequeryDisabled;
        /// <summary>
        /// Handlers are held as weak references, so subscribers are not kept alive by this command;
        /// the list is created on first subscription.
        /// </summary>
        private List<WeakReference> canExecuteChangedHandlers;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand{T}"/> class.
        /// </summary>
        /// <param name="executeMethod">The execute action.</param>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand{T}"/> class.
        /// </summary>
        /// <param name="executeMethod">The execute action.</param>
        /// <param name="canExecuteMethod">The can execute function.</param>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : this(executeMethod, canExecuteMethod, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand{T}"/> class.
        /// </summary>
        /// <param name="executeMethod">The execute action.</param>
        /// <param name="canExecuteMethod">The can execute function.</param>
        /// <param name="isAutomaticRequeryDisabled">Disables the automatic query for the CanExecute.</param>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod, bool isAutomaticRequeryDisabled)
        {
            // An execute action is required; the predicate may be null.
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
            this.isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
        }

        /// <summary>
        /// Determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">
        /// Command parameter.
        /// </param>
        /// <returns> True if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(T parameter)
        {
            // A null predicate means the command is always executable.
            return this.canExecuteMethod == null || this.canExecuteMethod(parameter);
        }

        /// <summary>
        /// Executes the command and invokes the executeMethod.
        /// </summary>
        /// <param name="parameter">
        /// Command parameter.
        /// </param>
        public void Execute(T parameter)
        {
            this.executeMethod?.Invoke(parameter);
        }

        /// <summary>
        /// Raises the canExecuteChanged event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }

        /// <summary>
        /// Raises the canExecuteChanged event.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            CommandManagerHelper.CallWeakReferenceHandlers(this.canExecuteChangedHandlers);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the automatic requery is disabled or not.
        /// </summary>
        public bool IsAutomaticRequeryDisabled
        {
            get
            {
                return this.isAutomaticRequeryDisabled;
            }

            set
            {
                // Handlers are moved only on a real change, so setting the same value twice never
                // registers them twice with RequerySuggested.
                if (this.isAutomaticRequeryDisabled != value)
                {
                    if (value)
                    {
                        CommandManagerHelper.RemoveHandlersFromRequerySuggested(this.canExecuteChangedHandlers);
                    }
                    else
                    {
                        CommandManagerHelper.AddHandlersToRequerySuggested(this.canExecuteChangedHandlers);
                    }

                    this.isAutomaticRequeryDisabled = value;
                }
            }
        }

        #region Events

        /// <summary>
        /// Occurs when [can execute changed].
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // While automatic requery is on, the CommandManager also raises the handler on its
                // own requery passes. Every handler is kept in the local list as well, so
                // RaiseCanExecuteChanged reaches it either way and the setter can move it later.
                if (!this.isAutomaticRequeryDisabled)
                {
                    CommandManager.RequerySuggested += value;
                }

                CommandManagerHelper.AddWeakReferenceHandler(ref this.canExecuteChangedHandlers, value, 2);
            }

            remove
            {
                // Removal follows the current flag, matching where the setter last placed the
                // handlers.
                if (!this.isAutomaticRequeryDisabled)
                {
                    CommandManager.RequerySuggested -= value;
                }

                CommandManagerHelper.RemoveWeakReferenceHandler(this.canExecuteChangedHandlers, value);
            }
        }
        #endregion

        #region ICommand Members

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        /// Parameter to use when determining if this command can execute.
        /// If the ICommand implementation is DelegateCommand{T}, the parameter will be cast to T. If the parameter is null, no cast occurs.
        /// </param>
        /// <returns>True if this command can be executed; otherwise, false.</returns>
        bool ICommand.CanExecute(object parameter)
        {
            // A null argument cannot become a value-type T. So DelegateCommand<int> bound without
            // a parameter reports enabled only when it has no predicate, and the predicate is not
            // called.
            if (parameter == null &&
                typeof(T).IsValueType)
            {
                return (this.canExecuteMethod == null);
            }
            T param = default(T);
            // Instances assignable to T are cast directly. Anything else goes through
            // Convert.ChangeType with the current culture, so the string "3" becomes 3 for an int
            // command, and decimal separators follow the UI culture.
            if (parameter != null &&
                typeof(T).IsAssignableFrom(parameter.GetType()))
            {
                param = (T)parameter;
            }
            else
            {
                param = (T)Convert.ChangeType(parameter, typeof(T), CultureInfo.CurrentCulture);
            }

            return this.CanExecute(param);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command to in the current implementation.
        /// If the ICommand implementation is DelegateCommand{T}, the parameter will be cast to T. If the parameter is null, no cast occurs.
        /// </param>
        void ICommand.Execute(object parameter)
        {
            // This uses the same conversion rule as ICommand.CanExecute.
            T param = default(T);
            if (parameter != null &&
                typeof(T).IsAssignableFrom(parameter.GetType()))
            {
                param = (T)parameter;
            }
            else if (parameter != null)
            {
                param = (T)Convert.ChangeType(parameter, typeof(T), CultureInfo.CurrentCulture);
            }

            this.Execute(param);
        }
        #endregion
    }
}
