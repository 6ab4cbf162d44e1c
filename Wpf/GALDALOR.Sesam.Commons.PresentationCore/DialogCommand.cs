/*
 * Command for a dialog button that carries the button's display name and whether it acts as the
 * default or cancel button, all fixed at construction. Execution and the enabled check are handed
 * to the base class.
 */
using System;
using System.ComponentModel;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class DialogCommand : DelegateCommand, INotifyPropertyChanged
    {
        public DialogCommand(string commandName, Action executeMethod, Func<bool> canExecuteMethod, bool isDefault, bool isCancel) 
            : base(executeMethod, canExecuteMethod)
        {
            this.CommandName = commandName;
            this.IsDefault = isDefault;
            this.IsCancel = isCancel;
        }

        public string CommandName { get; private set; }

        public bool IsCancel { get; private set; }

        public bool IsDefault { get; private set; }
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
