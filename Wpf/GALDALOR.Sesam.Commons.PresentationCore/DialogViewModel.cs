/*
 * Holds the state and commands a dialog window binds to. The constructor registers OK and Cancel
 * commands in a dictionary keyed by command name, wires them to Submit and Cancel, and sets sizing
 * defaults and the scale from presentation preferences. Closing runs through Close, which acts
 * only once DialogWindow has been assigned. Submit consults CanClose, but Cancel closes without
 * it. When the window has closed, OnClosed disposes every command and empties the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// Base for dialogs with optional OK and Cancel commands. The result stays Cancelled unless
    /// Submit closes the dialog, so closing the window any other way reads as cancelled.
    /// </summary>
    public abstract class DialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily by DialogCommands; keys are the ToString of each command name, for
        /// example "OK" and "Cancel".
        /// </summary>
        private IDictionary<string, DelegateCommand> dialogCommands;

        private DialogResult dialogResult = DialogResult.Cancel;
        private SizeToContent sizeToContent;

        protected DialogViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences,
        bool includeCancelCommand = true, bool includeSubmitCommand = true)
            : base(localizationService)
        {
            // Runs after the base constructor has set LocalizationService, which the localized
            // command texts need.
            InitializeDialogCommands(includeCancelCommand, includeSubmitCommand);

            // A null presentationPreferences throws NullReferenceException here.
            WindowScale = presentationPreferences.ShellWindowScale;
            SizeToContent = SizeToContent.Manual;
            // NaN is the WPF value for automatic width and height, so the window sizes itself
            // until a subclass sets these.
            Width = double.NaN;
            Height = double.NaN;
            MinWidth = 0;
            MinHeight = 0;
        }

        /// <summary>
        /// Init-only, so only derived constructors or object initializers can supply it.
        /// </summary>
        public DialogWindowConfiguration WindowConfiguration { get; protected init; }

        public IDictionary<string, DelegateCommand> DialogCommands
        {
            get { return dialogCommands ?? (dialogCommands = new Dictionary<string, DelegateCommand>()); }
        }

        public DialogResult DialogResult => dialogResult;

        /// <summary>
        /// Assigned from outside the class; until then Close does nothing.
        /// </summary>
        public IDialogWindow DialogWindow { get; protected internal set; }

        public double Height { get; protected set; }
        public double MinHeight { get; protected set; }
        public double MinWidth { get; protected set; }
        public ImageSource Icon { get; protected set; }

        public SizeToContent SizeToContent
        {
            get { return sizeToContent; }
            set { SetValue(ref sizeToContent, value, nameof(SizeToContent)); }
        }

        public double Width { get; protected set; }
        public double WindowScale { get; private set; }

        /// <summary>
        /// Stays null when the constructor is told to leave out the submit command.
        /// </summary>
        protected DelegateCommand SubmitCommand { get; private set; }

        public bool Accepted() => DialogResult == DialogResult.OK;

        public override bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Calls Close directly, so a CanClose override that returns false does not stop a cancel.
        /// </summary>
        public virtual void Cancel()
        {
            dialogResult = DialogResult.Cancel;
            Close();
        }

        public virtual void Close()
        {
            DialogWindow?.Close();
        }

        /// <summary>
        /// Runs after the window is gone; commands are released so they no longer hold delegates to
        /// this instance.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();

            SubmitCommand = DisposeCommand(SubmitCommand);

            foreach (string key in DialogCommands.Keys)
            {
                // Each stored command is disposed, and its entry set to null before the dictionary
                // is cleared.
                DialogCommands[key] = DisposeCommand(DialogCommands[key]);
            }

            DialogCommands.Clear();
        }

        public virtual void Submit()
        {
            // If CanClose refuses, the window stays open and the result goes back to Cancel, so
            // closing the window any other way reads as cancelled.
            dialogResult = DialogResult.OK;
            if (!TryClose())
            {
                dialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Returns true whenever CanClose allows it, even if no DialogWindow is set and nothing
        /// actually closes.
        /// </summary>
        public bool TryClose()
        {
            if (CanClose())
            {
                Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null so a caller can dispose and clear a field in one step. Commands that are
        /// not DelegateCommand are left untouched.
        /// </summary>
        protected ICommand DisposeCommand(ICommand command)
        {
            if (command is DelegateCommand delegateCommand)
            {
                delegateCommand.Dispose();
            }

            return null;
        }

        
        /// <summary>
        /// Typed overload whose null result can be assigned back to a DelegateCommand field or
        /// property such as SubmitCommand.
        /// </summary>
        protected DelegateCommand DisposeCommand(DelegateCommand command)
        {
            DisposeCommand((ICommand)command);
            return null;
        }

        /// <summary>
        /// The text is looked up with the DialogViewModel type and the key Cancel; the command is
        /// stored under "Cancel".
        /// </summary>
        protected void AddCancelCommand(Action execute, Func<bool> canExecute)
        {
            string commandText = this.GetLocalizedString<DialogViewModel>(LocalizationKeys.Cancel);
            AddDialogCommand(LocalizationKeys.Cancel, new DialogCommand(commandText, execute, canExecute, false, true));
        }

        protected void AddDialogCommand(object commandName, Action execute, Func<bool> canExecute)
        {
            if (commandName == null)
            {
                throw new ArgumentNullException(nameof(commandName));
            }

            // The command name serves as both the localization key and, through ToString, the
            // dictionary key.
            string commandText = this.GetLocalizedString(commandName);
            AddDialogCommand(commandName.ToString(), new DialogCommand(commandText, execute, canExecute, false, false));
        }

        
        protected void AddDialogCommand(object commandName, DialogCommand command)
        {
            // The first command registered under a name is kept; a later one with the same name is
            // ignored.
            if (!DialogCommands.ContainsKey(commandName.ToString()))
            {
                DialogCommands.Add(commandName.ToString(), command);
            }
        }

        [SuppressMessage("Design", "CA1026:Default parameters should not be used", Justification = "<Pending>")]
        protected DialogCommand AddOkCommand(Action execute, Func<bool> canExecute)
        {
            // Returned even when an earlier "OK" entry kept this command out of the dictionary.
            var okCommand = new DialogCommand(this.GetLocalizedString<DialogViewModel>(LocalizationKeys.OK), execute, canExecute, true, false);
            AddDialogCommand(LocalizationKeys.OK, okCommand);
            return okCommand;
        }

        protected bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Serves as the canExecute of the OK command, so overriding it enables or disables OK.
        /// </summary>
        protected virtual bool CanSubmit()
        {
            return true;
        }

        private void InitializeDialogCommands(bool includeCancelCommand, bool includeSubmitCommand)
        {
            // Submit and Cancel are virtual, so the delegates created here call any override in a
            // derived class.
            if (includeSubmitCommand)
            {
                SubmitCommand = AddOkCommand(Submit, CanSubmit);
            }

            if (includeCancelCommand)
            {
                AddCancelCommand(Cancel, CanCancel);
            }
        }

        /// <summary>
        /// Member names become both localization keys and dictionary keys through ToString.
        /// </summary>
        private enum LocalizationKeys
        {
            Cancel,
            OK
        }
    }
}
