using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// Represents a single plate definition of an ultimate limit state analysis.
/// </summary>
public class PlateDefinition
{
    /// <summary>
    /// Private field for the plate object.
    /// </summary>
    private readonly EntPlate plate;

    /// <summary>
    /// Initializes a new instance of the <see cref="PlateDefinition"/> class.
    /// </summary>
    /// <param name="plate">The plate.</param>
    /// <param name="panel">The panel.</param>
    public PlateDefinition(EntPlate plate, PanelDefinition panel)
    {
        // The panel back-reference lets a plate be traced to its owning panel.
        this.plate = plate;
        this.Panel = panel;
    }

    /// <summary>
    /// Gets the panel.
    /// </summary>
    /// <value>The panel.</value>
    public PanelDefinition Panel { get; }

    /// <summary>
    /// Gets the unique identifier of the plate.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public int Id => this.plate.Id;

    /// <summary>
    /// Gets the name of the plate.
    /// </summary>
    /// <value>The name.</value>
    public string Name => this.plate.Name;

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
        return this.Name;
    }
}
