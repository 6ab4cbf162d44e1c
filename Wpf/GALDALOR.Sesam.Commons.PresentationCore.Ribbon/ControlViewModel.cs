using System.Windows.Input;
using System;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

/// <summary>
/// Base for every ribbon control. Id is fixed at construction, and every other property notifies
/// through SetValue.
/// </summary>
public abstract class ControlViewModel : ObservableObject
{
    private ICommand command;
    private object commandParameter;
    private ImageSource imageSourceLarge;
    private ImageSource imageSourceSmall;
    private InputGesture inputGesture;
    private string keyTipAccessText;
    private string label;
    private string screenTipDescription;
    private string screenTipFooter;
    private string screenTipHeader;

    protected ControlViewModel(string id)
    {
        // Null, empty and whitespace ids are all rejected, each with ArgumentNullException.
        if (string.IsNullOrWhiteSpace(id))
        {
            throw new ArgumentNullException(nameof(id));
        }

        // Id has a private setter and is never reassigned after this point.
        Id = id;
    }

    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    public ICommand Command
    {
        get
        {
            return command;
        }

        set
        {
            // Command and CommandParameter are independent. Changing the command keeps the old
            // parameter.
            SetValue(ref command, value, nameof(Command));
        }
    }

    /// <summary>
    /// Gets or sets the command parameter.
    /// </summary>
    public object CommandParameter
    {
        get
        {
            return commandParameter;
        }

        set
        {
            SetValue(ref commandParameter, value, nameof(CommandParameter));
        }
    }

    /// <summary>
    /// Gets the id of the control.
    /// </summary>
    public string Id { get; private set; }

    /// <summary>
    /// Gets or sets the large size image source.
    /// </summary>
    public ImageSource ImageSourceLarge
    {
        get
        {
            return imageSourceLarge;
        }

        set
        {
            // The large and small images are set separately, and neither is derived from the
            // other.
            SetValue(ref imageSourceLarge, value, nameof(ImageSourceLarge));
        }
    }

    /// <summary>
    /// Gets or sets the small size image source.
    /// </summary>
    public ImageSource ImageSourceSmall
    {
        get
        {
            return imageSourceSmall;
        }

        set
        {
            SetValue(ref imageSourceSmall, value, nameof(ImageSourceSmall));
        }
    }

    /// <summary>
    /// Gets or sets the input gestures (shortcuts) that this control is waiting for.
    /// </summary>
    public InputGesture InputGesture
    {
        get
        {
            return inputGesture;
        }

        set
        {
            // The gesture itself. Display text for it lives in
            // ButtonBaseViewModel.InputGestureText and is not derived from it.
            SetValue(ref inputGesture, value, nameof(InputGesture));
        }
    }

    /// <summary>
    /// Gets or sets the access key (keyboard shortcut) used to activate this control.
    /// </summary>
    public string KeyTipAccessText
    {
        get
        {
            return keyTipAccessText;
        }

        set
        {
            SetValue(ref keyTipAccessText, value, nameof(KeyTipAccessText));
        }
    }

    /// <summary>
    /// Gets or sets the text of the label for the control.
    /// </summary>
    public string Label
    {
        get
        {
            return label;
        }

        set
        {
            SetValue(ref label, value, nameof(Label));
        }
    }

    /// <summary>
    /// Gets or sets the contents of the description of the control.
    /// </summary>
    public string ScreenTipDescription
    {
        get
        {
            return screenTipDescription;
        }

        set
        {
            SetValue(ref screenTipDescription, value, nameof(ScreenTipDescription));
        }
    }

    /// <summary>
    /// Gets or sets a controls message to inform user about a problem.
    /// </summary>
    public string ScreenTipFooter
    {
        get
        {
            return screenTipFooter;
        }

        set
        {
            SetValue(ref screenTipFooter, value, nameof(ScreenTipFooter));
        }
    }

    /// <summary>
    /// Gets or sets the header of the screen tip.
    /// </summary>
    public string ScreenTipHeader
    {
        get
        {
            return screenTipHeader;
        }

        set
        {
            SetValue(ref screenTipHeader, value, nameof(ScreenTipHeader));
        }
    }
}
