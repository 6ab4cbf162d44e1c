namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// An <see cref="IEvent"/> notifying subscribers that the output has changed.
/// </summary>
public class OutputChangedMessage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OutputChangedMessage"/> class.
    /// </summary>
    public OutputChangedMessage(OutputChangeType type, bool activateOutputView = true)
    {
        OutputChangeType = type;
        // The output view is activated by default unless the sender passes false.
        ActivateOutputView = activateOutputView;
    }

    /// <summary>
    /// Gets the output change type.
    /// </summary>
    public OutputChangeType OutputChangeType { get; private set; }

    /// <summary>
    /// Determines if the output view containing the changed message should be activated.
    /// </summary>
    public bool ActivateOutputView { get; private set; }
}
