#region usings

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
///     Extensions to WPF TextBox.
/// </summary>
public class TextBoxExtn : TextBox
{
    /// <summary>
    ///     Dependency property for the MoveFocusOnEnter property.
    /// </summary>
    public static readonly DependencyProperty MoveFocusOnEnterProperty =
        DependencyProperty.Register("MoveFocusOnEnter", typeof(bool), typeof(TextBoxExtn), new UIPropertyMetadata(true));

    /// <summary>
    ///     Dependency property for the UpdateBindingOnEnter property.
    /// </summary>
    public static readonly DependencyProperty UpdateBindingOnEnterProperty =
        DependencyProperty.Register("UpdateBindingOnEnter", typeof(bool), typeof(TextBoxExtn),
            new UIPropertyMetadata(true));

    /// <summary>
    ///     Dependency property for the ScrollToHomeOnFocus property.
    /// </summary>
    public static readonly DependencyProperty ScrollToHomeOnFocusProperty =
        DependencyProperty.Register("ScrollToHomeOnFocus", typeof(bool), typeof(TextBoxExtn),
            new PropertyMetadata(true));

    /// <summary>
    ///     Dependency property for the SelectAllOnFocus property.
    /// </summary>
    public static readonly DependencyProperty SelectAllOnFocusProperty =
        DependencyProperty.Register("SelectAllOnFocus", typeof(bool), typeof(TextBoxExtn), new PropertyMetadata(true));

    /// <summary>
    ///     Standard constructor.
    /// </summary>
    public TextBoxExtn()
    {
        GotKeyboardFocus += HandleGotKeyboardFocus;
    }

    /// <summary>
    ///     Does all the text in the TextBox get selected when the focus
    ///     is gotton through the keyboard.
    /// </summary>
    public bool SelectAllOnFocus
    {
        get => (bool)GetValue(SelectAllOnFocusProperty);
        set => SetValue(SelectAllOnFocusProperty, value);
    }

    /// <summary>
    ///     Does the TextBox automatically scroll all the way to the left when the
    ///     focus is gotten through the keyboard.
    /// </summary>
    public bool ScrollToHomeOnFocus
    {
        get => (bool)GetValue(ScrollToHomeOnFocusProperty);
        set => SetValue(ScrollToHomeOnFocusProperty, value);
    }

    /// <summary>
    ///     Should the focus by moved to the next control when Enter is pressed?
    /// </summary>
    /// <remarks>
    ///     If MoveFocusOnEnter is true and MultiLine is false when enter is pressed,
    ///     the focus is moved to the next control.
    /// </remarks>
    public bool MoveFocusOnEnter
    {
        get => (bool)GetValue(MoveFocusOnEnterProperty);
        set => SetValue(MoveFocusOnEnterProperty, value);
    }

    /// <summary>
    ///     Should the binding source be updated when Enter is pressed?
    /// </summary>
    /// <remarks>
    ///     If UpdateBindingOnEnter is true and MultiLine is false when enter is
    ///     pressed, the binding source is updated.
    /// </remarks>
    public bool UpdateBindingOnEnter
    {
        get => (bool)GetValue(UpdateBindingOnEnterProperty);
        set => SetValue(UpdateBindingOnEnterProperty, value);
    }

    /// <summary>
    ///     Called when preview key notification occurs.
    /// </summary>
    /// <param name="e">
    ///     The event data associated with this notification.
    /// </param>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Enter is handled only for single-line boxes; with AcceptsReturn it still inserts a line
        // break.
        base.OnPreviewKeyDown(e);
        switch (e.Key) {
        case Key.Return:
            if (!AcceptsReturn) {
                if (UpdateBindingOnEnter) {
                    var textBindingExpression = GetBindingExpression(TextProperty);
                    if (textBindingExpression != null) {
                        // Commits the text at once instead of waiting for focus loss.
                        textBindingExpression.UpdateSource();
                        // When conversion or validation fails, the text is reset to the current
                        // source value rather than left showing the rejected input.
                        if (textBindingExpression.HasError || textBindingExpression.HasValidationError) {
                            textBindingExpression.UpdateTarget();
                        }
                    }
                }

                if (MoveFocusOnEnter) {
                    var uiElement = e.OriginalSource as UIElement;
                    if (uiElement != null) {
                        // Shift+Enter moves focus backwards, mirroring Shift+Tab.
                        var shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                        uiElement.MoveFocus(new TraversalRequest(shiftPressed
                            ? FocusNavigationDirection.Previous
                            : FocusNavigationDirection.Next));
                    }
                }

                // Handled so Enter does not also reach default buttons or parent handlers.
                e.Handled = true;
            }

            break;
        case Key.Escape:
            // Escape reverts the last edit and selects the text so the next keystroke replaces it.
            Undo();
            SelectAll();
            e.Handled = true;
            break;
        }
    }

    /// <summary>
    ///     On mouse down.
    /// </summary>
    /// <param name="e">Event args.</param>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);
        // Only the click that brings focus in selects all; later clicks place the caret normally.
        if (IsKeyboardFocusWithin) {
            return;
        }

        SelectAll();
        Focus();
        // Handled so the base click does not clear the selection just made.
        e.Handled = true;
    }

    /// <summary>
    /// Runs for any keyboard focus gain, including the Focus call made on mouse down.
    /// </summary>
    private void HandleGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (SelectAllOnFocus) {
            SelectAll();
        }

        if (ScrollToHomeOnFocus) {
            ScrollToHome();
        }

        e.Handled = true;
    }

    /// <summary>
    ///     Called when lost focus notification occurs.
    /// </summary>
    /// <param name="e">
    ///     The event data associated with this notification.
    /// </param>
    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        var textBindingExpression = GetBindingExpression(TextProperty);
        // Only a changed value is pushed to the source. An error reverts the text as on Enter.
        if (textBindingExpression is { IsDirty: true }) {
            textBindingExpression.UpdateSource();
            if (textBindingExpression.HasError || textBindingExpression.HasValidationError) {
                textBindingExpression.UpdateTarget();
            }
        }

        e.Handled = true;
    }
}
