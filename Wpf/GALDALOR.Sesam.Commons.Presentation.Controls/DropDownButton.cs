/*
 * Turns a ListBox into a button with a drop-down list: the button shows its own Content, the items
 * appear in a drop-down, and picking an item runs ItemCommand and closes the list. Opening goes
 * through CoerceIsDropDownOpen and OnIsDropDownOpenChanged, which capture the mouse for the
 * button's subtree and clear the selection. The mouse and focus handlers then watch for a click
 * outside, lost capture or lost focus, and call CloseDropDown. Command follows the ICommandSource
 * pattern: its CanExecuteChanged drives IsEnabled. DropDownItem containers get a back reference so
 * hovering can highlight items and rewrite DropDownFooterContent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.Presentation;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class DropDownButton : System.Windows.Controls.ListBox, ICommandSource
    {
        /// <summary>
        /// Registers every dependency property and the class-level mouse handlers once for the
        /// type, before any instance exists.
        /// </summary>
        static DropDownButton()
        {
            DropDownButton.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
            // The default cap is a third of the primary screen height, for example 1080 pixels
            // gives 360.
            DropDownButton.MaxDropDownHeightProperty = DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(DropDownButton), new FrameworkPropertyMetadata(SystemParameters.PrimaryScreenHeight / 3.0d));
            // Binds two-way by default, so a bound source sees the drop-down close itself. Each
            // new value first passes CoerceIsDropDownOpen and then reaches
            // OnIsDropDownOpenChanged.
            DropDownButton.IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DropDownButton), new FrameworkPropertyMetadata(BooleanBoxes.FalseBox, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnIsDropDownOpenChanged), new CoerceValueCallback(CoerceIsDropDownOpen)));
            DropDownButton.CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(DropDownButton), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCommandChanged)));
            DropDownButton.CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(DropDownButton), new FrameworkPropertyMetadata(null));
            DropDownButton.CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(DropDownButton), new FrameworkPropertyMetadata(null));
            // ContentControl's content properties are borrowed because a ListBox has none, which
            // gives the button a face of its own apart from its Items.
            DropDownButton.ContentProperty = ContentControl.ContentProperty.AddOwner(typeof(DropDownButton));
            DropDownButton.ContentStringFormatProperty = ContentControl.ContentStringFormatProperty.AddOwner(typeof(DropDownButton));
            DropDownButton.ContentTemplateProperty = ContentControl.ContentTemplateProperty.AddOwner(typeof(DropDownButton));
            DropDownButton.ContentTemplateSelectorProperty = ContentControl.ContentTemplateSelectorProperty.AddOwner(typeof(DropDownButton));
            DropDownButton.ItemCommandProperty = DependencyProperty.Register("ItemCommand", typeof(ICommand), typeof(DropDownButton), new FrameworkPropertyMetadata(null));
            // A new format invalidates DropDownFooterContent, but that property is only written
            // again when DropDownItem.OnMouseEnter formats it.
            DropDownButton.DropDownFooterFormatProperty = DependencyProperty.Register("DropDownFooterFormat", typeof(string), typeof(DropDownButton), new FrameworkPropertyMetadata("{0}", new PropertyChangedCallback((s, e) =>
                {
                    s.InvalidateProperty(DropDownButton.DropDownFooterContentProperty);
                })));
            DropDownButton.DropDownFooterContentPropertyKey = DependencyProperty.RegisterReadOnly("DropDownFooterContent", typeof(string), typeof(DropDownButton), new FrameworkPropertyMetadata(null));
            DropDownButton.DropDownFooterContentProperty = DropDownFooterContentPropertyKey.DependencyProperty;
            // handledEventsToo is true, so these class handlers still run when an item or another
            // child has already marked the mouse event handled.
            EventManager.RegisterClassHandler(typeof(DropDownButton), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            EventManager.RegisterClassHandler(typeof(DropDownButton), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
        }

        #region Command
        public static readonly DependencyProperty CommandParameterProperty;

        public static readonly DependencyProperty CommandProperty;

        public static readonly DependencyProperty CommandTargetProperty;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// Keeps the exact delegate that was added to CanExecuteChanged so UnhookCommand can remove
        /// that same instance.
        /// </summary>
        private EventHandler canExecuteChangedHandler;

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DropDownButton)d).OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        /// <summary>
        /// The old command is detached before the new one is attached, so the button never listens
        /// to two commands at once.
        /// </summary>
        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                this.UnhookCommand(oldCommand);
            }

            if (newCommand != null)
            {
                this.HookCommand(newCommand);
            }
        }

        private void HookCommand(ICommand command)
        {
            this.canExecuteChangedHandler = new EventHandler(this.OnCanExecuteChanged);
            command.CanExecuteChanged += this.canExecuteChangedHandler;
            // Brings IsEnabled up to date right away instead of waiting for the command's first
            // CanExecuteChanged.
            this.UpdateCanExecute();
        }

        private void UnhookCommand(ICommand command)
        {
            EventHandler handler = this.canExecuteChangedHandler;
            if (handler != null)
            {
                command.CanExecuteChanged -= handler;
                this.canExecuteChangedHandler = null;
            }

            // When this runs from OnCommandChanged, Command already holds the new value, so
            // IsEnabled reflects the new command or becomes true if it is null.
            this.UpdateCanExecute();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            this.UpdateCanExecute();
        }

        /// <summary>
        /// This will check to see if the Command can execute
        /// </summary>
        private void UpdateCanExecute()
        {
            if (this.Command != null)
            {
                // The button disables itself whenever the command cannot execute. With no command
                // at all it stays enabled.
                this.IsEnabled = CanExecuteCommandSource(this);
            }
            else
            {
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Static helper for a command source's ability to execute its command
        /// </summary>
        private static bool CanExecuteCommandSource(ICommandSource commandSource)
        {
            ICommand command = commandSource.Command;
            if (command == null)
            {
                return false;
            }

            object parameter = commandSource.CommandParameter;
            IInputElement element = commandSource.CommandTarget;
            RoutedCommand routed = command as RoutedCommand;
            if (routed == null)
            {
                // A plain ICommand is asked with only the parameter, and CommandTarget is ignored.
                return command.CanExecute(parameter);
            }

            if (element == null)
            {
                // With no CommandTarget, a routed command is evaluated against the button itself,
                // so CanExecute bindings along its route apply.
                element = commandSource as IInputElement;
            }

            return routed.CanExecute(parameter, element);
        }

        /// <summary>
        /// ItemCommand property.  This dependency property
        /// indicates the command that is to be executed when an item
        /// is selected.
        /// </summary>
        public static readonly DependencyProperty ItemCommandProperty;

        public ICommand ItemCommand
        {
            get { return (ICommand)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }
        #endregion              

        #region Content

        /// <summary>
        /// Content property.  This dependency property indicates the control content.
        /// </summary>
        public static readonly DependencyProperty ContentProperty;

        /// <summary>
        /// Content's string format
        /// </summary>
        public static readonly DependencyProperty ContentStringFormatProperty;
        
        /// <summary>
        /// ContentTemplate property.  This dependency property indicates the control content's template
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty;

        /// <summary>
        /// ContentTemplateSelector property.  This dependency property indicates the custom ContentTemplateSelector.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty;

        /// <summary>
        /// Content property.  This property indicates the content.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// ContentTemplate property.  This property indicates the template for the content.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// ContentTemplateSelector property.  This is a custom ContentTemplateSelector to apply to the content.
        /// </summary>
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }
        #endregion
        
        #region DropDownFooterContent

        /// <summary>
        /// The string for the footer is formatted as DropDownFooterFormat, where "{0}" can be replaced with the selected index + 1.
        /// </summary>
        public string DropDownFooterContent
        {
            get { return (string)GetValue(DropDownFooterContentProperty); }
            set { SetValue(DropDownFooterContentPropertyKey, value); }
        }

        /// <summary>
        /// Footer's string format
        /// </summary>
        public static readonly DependencyProperty DropDownFooterFormatProperty;

        public string DropDownFooterFormat
        {
            get { return (string)GetValue(DropDownFooterFormatProperty); }
            set { SetValue(DropDownFooterFormatProperty, value); }
        }

        /// <summary>
        /// DropDownFooterContent is the indication of selected item.
        /// </summary>
        public static readonly DependencyProperty DropDownFooterContentProperty;

        public static readonly DependencyPropertyKey DropDownFooterContentPropertyKey;

        #endregion

        #region DropDown

        /// <summary>
        /// Every generated container is a DropDownItem. Items that already are DropDownItems are
        /// used directly.
        /// </summary>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new DropDownItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DropDownItem;
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // Focus moving outside the control closes the drop-down. Focus resting on the button
            // itself does not.
            if (this.IsDropDownOpen && !IsKeyboardFocusWithin && Keyboard.FocusedElement != this)
            {
                    CloseDropDown();
            }
        }

        private static object CoerceIsDropDownOpen(DependencyObject element, object value)
        {
            var dropDownButton = (DropDownButton)element;

            // A request to open before the control has loaded is turned into false for now. A
            // Loaded handler coerces again later, so the pending open takes effect once loading
            // finishes.
            if ((bool)value && !dropDownButton.IsLoaded)
            {
                dropDownButton.Loaded += new RoutedEventHandler((s, e) =>
                    {
                        dropDownButton.CoerceValue(IsDropDownOpenProperty);
                    });
                return BooleanBoxes.FalseBox;
            }

            // After loading, the drop-down can only open when ItemsSource is set. Items added
            // directly, with ItemsSource null, always coerce to false.
            return (bool)value && dropDownButton.ItemsSource != null;
        }

        private static void OnIsDropDownOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = (DropDownButton)sender;

            if ((bool)e.NewValue)
            {
                // Subtree capture sends presses outside the button to the button, which lets
                // OnMouseButtonDown spot them and close the list.
                if (Mouse.Captured != dropDownButton)
                    Mouse.Capture(dropDownButton, CaptureMode.SubTree);
                // Clearing the selection on open means choosing the same item as last time still
                // raises SelectionChanged and so runs ItemCommand again.
                dropDownButton.SelectedIndex = -1;
            }
            else
            {
                if (Mouse.Captured == dropDownButton)
                    Mouse.Capture(null);
            }
        }
                
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // ItemCommand is queried and run with a null parameter. The chosen item is only
            // available through SelectedIndex or SelectedItem.
            if (this.SelectedIndex >= 0 && ItemCommand !=null && ItemCommand.CanExecute(null))
            {
                this.ItemCommand.Execute(null);
            }
            // A real selection closes the drop-down; the reset made by opening gives a negative
            // index and leaves it open.
            if (this.SelectedIndex >= 0)
                CloseDropDown();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((DropDownItem)element).DropDownButton = this;
        }

        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var dropDownButton = (DropDownButton)sender;

            // Nothing is done if the button has just taken capture back itself.
            if (Mouse.Captured != dropDownButton)
            {
                // If capture was lost within the button's own tree, for example to a child
                // element, and nothing holds capture afterwards, the button takes subtree capture
                // again so clicks outside can still close the list.
                if (TreeExtensions.IsDescendantFrom(dropDownButton, e.OriginalSource as DependencyObject))
                {
                    if (dropDownButton.IsDropDownOpen && Mouse.Captured == null && UnsafeNativeMethods.GetCapture() == IntPtr.Zero)
                    {
                        Mouse.Capture(dropDownButton, CaptureMode.SubTree);
                        e.Handled = true;
                    }
                }
                else
                {
                    // Capture taken by an element outside the button closes the drop-down.
                    dropDownButton.CloseDropDown();
                }
            }
        }

        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dropDownButton = (DropDownButton)sender;

            // The first press only gives the button keyboard focus.
            if (!dropDownButton.IsKeyboardFocusWithin)
            {
                dropDownButton.Focus();
            }
            else if (Mouse.Captured == dropDownButton && e.OriginalSource == dropDownButton)
            {
                dropDownButton.CloseDropDown();
            }
        }

        private void CloseDropDown()
        {
            if (this.IsDropDownOpen)
            {
                // SetCurrentValue is tried first so a binding is kept and updated. If the value
                // is still true afterwards, false is set explicitly.
                this.SetCurrentValue(IsDropDownOpenProperty, BooleanBoxes.FalseBox);
                if (IsDropDownOpen)
                    IsDropDownOpen = false;
            }
        }
        #endregion

        #region DropDownButton

        /// <summary>
        /// MaxDropDownHeight property.  This property indicates the max height of the DropDownButton's
        /// dropdown or the drop down's scroll viewer if it has one.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty;
        #endregion

        #region IsDropDownOpen

        /// <summary>
        /// IsDropDownOpen property.  This dependency property
        /// indicates whether the dropdown is currently displayed.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty;
        #endregion

        /// <summary>
        /// Read by the control's style to limit the height of the drop-down.
        /// </summary>
        public double MaxDropDownHeight
        {
            get
            {
                return (double)GetValue(MaxDropDownHeightProperty);
            }
            set
            {
                SetValue(MaxDropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// IsDropDownOpen property.  This property
        /// indicates whether the dropdown is currently displayed.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }
    }
}
