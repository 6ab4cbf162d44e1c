namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Represents the message used for automatically toggling visibility.
/// </summary>
public class VisibilityMessage
{
    /// <summary>
    /// Represents the action used for automatically toggling visibility.
    /// </summary>
    public enum VisibilityAction
    {
        /// <summary>
        ///  The action show all.
        /// </summary>
        ShowAll,

        /// <summary>
        /// The action hide all.
        /// </summary>
        HideAll,

        /// <summary>
        /// The action toggle complement.
        /// </summary>
        ToggleComplement
    }

    /// <summary>
    /// Gets the visibility action.
    /// </summary>
    public VisibilityAction Action { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="VisibilityMessage"/> class.
    /// </summary>
    /// <param name="action">The action.</param>
    public VisibilityMessage(VisibilityAction action)
    {
        Action = action;
    }
}
