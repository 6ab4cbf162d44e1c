using MELVENIX.Sesam.Sif.Json;
using GALDALOR.Commons.ModelCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// Represents a panel definition.
/// </summary>
public class PanelDefinition
{
    /// <summary>
    /// Represents a panel.
    /// </summary>
    private readonly EntSGCMn panel;

    /// <summary>
    /// Represents a panel definition that encapsulates the properties and behavior of a panel model.
    /// </summary>
    public PanelDefinition(EntSGCMn panelModel)
    {
        // This is always null for instances built through this constructor.
        this.panel = panelModel;
        this.This = null;
    }

    /// <summary>
    /// Gets the panel.
    /// </summary>
    public EntSGCMn Panel => this.panel;

    /// <summary>
    /// Gets the Id of the panel.
    /// </summary>
    public int Id => this.panel.Id;

    /// <summary>
    /// Gets the name of the panel.
    /// </summary>
    public string Name => this.panel.Name;

    /// <summary>
    /// Gets the type of the panel.
    /// </summary>
    public string Type => this.panel.Type.ToString();

    /// <summary>
    /// Gets the object link associated with the panel.
    /// </summary>
    public ObjectLink This { get; }

    /// <summary>
    /// Gets the plates associated with the panel.
    /// </summary>
    public List<PlateDefinition> Plates
    {
        get
        {
            // Each plate wrapper points back to this panel. The list is rebuilt on each get and
            // throws if the panel's Plates is null.
            return this.panel.Plates
                .Select(p => new PlateDefinition(p, this))
                .ToList();
        }
    }

    /// <summary>
    /// Returns a string representation of the panel.
    /// </summary>
    /// <returns>A string containing the name of the panel.</returns>
    public override string ToString() => this.Name;
}
