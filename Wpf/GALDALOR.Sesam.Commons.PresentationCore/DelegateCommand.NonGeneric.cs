/*
 * An ICommand that runs a parameterless action and ignores the command parameter.
 * CanExecuteChanged subscribers are added to CommandManager.RequerySuggested while automatic
 * requery is on, and are also kept as weak references in a list that RaiseCanExecuteChanged calls.
 * Toggling IsAutomaticRequeryDisabled moves the list's live handlers on or off RequerySuggested.
 * Dispose takes them off and drops the list, and CommandManagerHelper holds the list logic the
 * command shares.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// DelegateCommand without a parameter: the same rules as <see cref="DelegateCommand{T}"/>, with the command
    /// parameter ignored.
    /// </summary>
    public class DelegateCommand : ICommand, IDisposable
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;
        private bool isAutomaticRequeryDisabled;
        /// <summary>
        /// Null until the first subscription. AddWeakReferenceHandler creates the list and Dispose
        /// sets it back to null, and every helper method accepts null.
        /// </summary>
        private List<WeakReference> canExecuteChangedHandlers;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null, false)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : this(executeMethod, canExecuteMethod, false)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod, bool isAutomaticRequeryDisabled)
        {
            // The action is required. A null canExecuteMethod makes CanExecute always return true.
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
            this.isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
        }

        public bool CanExecute()
        {
            return this.canExecuteMethod == null || this.canExecuteMethod();
        }

        public void Execute()
        {
            this.executeMethod();
        }

        public void RaiseCanExecuteChanged()
        {
            // Calls only the weak list, not RequerySuggested, so it reaches every subscriber
            // whether automatic requery is on or off.
            this.OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            CommandManagerHelper.CallWeakReferenceHandlers(this.canExecuteChangedHandlers);
        }

        public bool IsAutomaticRequeryDisabled
        {
            get => this.isAutomaticRequeryDisabled;
            set
            {
                // Handlers move only on a real change, so setting the same value twice never adds
                // them to RequerySuggested twice.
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

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // The handler goes into the weak list even while requery is disabled, so a later
                // switch back on can move it to RequerySuggested.
                if (!this.isAutomaticRequeryDisabled)
                {
                    CommandManager.RequerySuggested += value;
                }

                // 2 is only the list's starting capacity.
                CommandManagerHelper.AddWeakReferenceHandler(ref this.canExecuteChangedHandlers, value, 2);
            }

            remove
            {
                if (!this.isAutomaticRequeryDisabled)
                {
                    // Mirrors add. If the flag changed after subscribing, the setter has already
                    // moved this handler.
                    CommandManager.RequerySuggested -= value;
                }

                CommandManagerHelper.RemoveWeakReferenceHandler(this.canExecuteChangedHandlers, value);
            }
        }

        /// <summary>Takes the handlers off CommandManager.RequerySuggested and forgets them.</summary>
        public void Dispose()
        {
            // When requery is disabled the handlers are already off RequerySuggested. After
            // Dispose, a new subscription starts a fresh list.
            if (!this.isAutomaticRequeryDisabled)
            {
                CommandManagerHelper.RemoveHandlersFromRequerySuggested(this.canExecuteChangedHandlers);
            }

            this.canExecuteChangedHandlers = null;
        }

        bool ICommand.CanExecute(object parameter) => this.CanExecute();

        void ICommand.Execute(object parameter) => this.Execute();
    }

    /// <summary>
    /// Keeps the CanExecuteChanged handlers of the delegate commands as weak references, and moves them on and
    /// off CommandManager.RequerySuggested.
    /// </summary>
    internal static class CommandManagerHelper
    {
        /// <summary>
        /// The list is scanned from the end and the copies are called from the end, so handlers run
        /// in subscription order. For example, A, B, C are copied as C, B, A and called as A, B, C.
        /// The sender is always null.
        /// </summary>
        internal static void CallWeakReferenceHandlers(List<WeakReference> handlers)
        {
            if (handlers == null)
            {
                return;
            }

            // Live handlers are copied first, so a handler may unsubscribe while being called; dead ones are dropped.
            var callees = new List<EventHandler>(handlers.Count);
            for (var i = handlers.Count - 1; i >= 0; i--)
            {
                if (handlers[i].Target is EventHandler handler)
                {
                    callees.Add(handler);
                }
                else
                {
                    handlers.RemoveAt(i);
                }
            }

            for (var i = callees.Count - 1; i >= 0; i--)
            {
                callees[i](null, EventArgs.Empty);
            }
        }

        internal static void AddHandlersToRequerySuggested(List<WeakReference> handlers)
        {
            foreach (var handler in Live(handlers))
            {
                CommandManager.RequerySuggested += handler;
            }
        }

        internal static void RemoveHandlersFromRequerySuggested(List<WeakReference> handlers)
        {
            foreach (var handler in Live(handlers))
            {
                CommandManager.RequerySuggested -= handler;
            }
        }

        internal static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
        {
            // A size of zero or less gives a list with the default capacity.
            handlers ??= defaultListSize > 0 ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
            handlers.Add(new WeakReference(handler));
        }

        internal static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers == null)
            {
                return;
            }

            for (var i = handlers.Count - 1; i >= 0; i--)
            {
                // The backward scan also drops every dead reference it meets, and every copy of a
                // handler that was added more than once.
                if (handlers[i].Target is not EventHandler existing || existing == handler)
                {
                    handlers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Returns a snapshot of the live handlers, so RequerySuggested can change while the caller
        /// iterates. A null list gives an empty result, and dead references stay in the list.
        /// </summary>
        private static List<EventHandler> Live(List<WeakReference> handlers)
        {
            var live = new List<EventHandler>();
            foreach (var reference in handlers ?? new List<WeakReference>())
            {
                if (reference.Target is EventHandler handler)
                {
                    live.Add(handler);
                }
            }
            return live;
        }
    }
}
