using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// An message that the Recent Workspaces collection has been changed. Typically used for notification of changes to the UI.
    /// </summary>
    public class RecentWorkspacesUpdatedMessage
    {
        /// <summary>
        /// Keeps the sequence passed in, not a copy, so a lazy sequence is evaluated by whoever
        /// reads Workspaces.
        /// </summary>
        public RecentWorkspacesUpdatedMessage(IEnumerable<string> workspaces)
        {
            Workspaces = workspaces;
        }

        /// <summary>
        /// Gets the current workspaces.
        /// </summary>
        public IEnumerable<string> Workspaces { get; private set; }
    }
    /// <summary>
    /// An message that the Modified state has been changed. Typically used for notification of changes to the UI.
    /// </summary>
    public class UpdateModifiedStateMessage
    {
        /// <summary>
        /// Carries no data; receiving the message type is the whole signal.
        /// </summary>
        public UpdateModifiedStateMessage()
        { }
    }
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, and both the string overload and SetValue route through it, so an override sees
        /// every notification.
        /// </summary>
        protected virtual void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot cause
            // a null invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            handler?.Invoke(this, e);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// CallerMemberName fills in the property name when called from a setter.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so overridden Equals applies and value types are boxed. An equal
            // value raises no event and returns false.
            if (Equals(field, value))
            {
                return false;
            }

            field = value;
            this.RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Calls are removed at compile time unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        protected void VerifyProperty(string propertyName)
        {
        }
    }
}
