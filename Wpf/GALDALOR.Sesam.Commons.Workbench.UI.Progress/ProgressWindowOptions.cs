namespace GALDALOR.Sesam.Commons.Workbench.UI.Progress;

/// <summary>
/// Configuration options for the progress window.
/// </summary>
public record ProgressWindowOptions
{
    /// <summary>
    /// Initial status text to display in the progress window.
    /// </summary>
    public string InitialStatus { get; set; } = "Operation in progress...";


    /// <summary>
    /// Gets or sets a value indicating whether the window can be dragged with the left mouse button.
    /// </summary>

    public bool IsMovable { get; set; }

}
