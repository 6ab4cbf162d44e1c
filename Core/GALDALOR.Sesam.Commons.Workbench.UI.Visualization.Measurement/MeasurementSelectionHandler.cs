/*
 * Gives a measurement annotation a selection handler that keeps its owning model but holds no
 * selection state.
 */
using OBBEBEX.One.Graphics;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

/// <summary>
/// Minimal selection handler for measurement annotations.
/// </summary>
public class MeasurementSelectionHandler : ISelectionHandler
{
	private readonly CompositeModel owner;

	public MeasurementSelectionHandler(CompositeModel owner)
	{
		this.owner = owner;
	}

	/// <summary>
	/// Both selections are always null, so no part or point is ever reported selected.
	/// </summary>
	public IPartSelection? PartSelection => null;
	public IPointSelection? PointSelection => null;

	public void ClearSelection()
	{
	}
}
