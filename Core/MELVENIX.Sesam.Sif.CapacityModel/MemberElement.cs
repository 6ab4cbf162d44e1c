using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Represents a member element in the SEACAP polyline model according to "Definitionsrapport Seacap" Appendix D.
/// </summary>
public class MemberElement : IMemberElement {
	/// <summary>
	/// Element number.
	/// </summary>
	public int ielno { get; set; }

	/// <summary>
	/// External element number.
	/// </summary>
	public int ielExtno { get; set; }
	
	/// <summary>
	/// Concept isc content or sif identifier for chord and brace elements - 0 for everything else.
	/// </summary>
	public int ConceptIsc { get; set; }
	
	/// <summary>
	/// Node 1.
	/// </summary>
	public int node1 { get; set; }

	/// <summary>
	/// Node 2.
	/// </summary>
	public int node2 { get; set; }

	/// <summary>
	/// Eccentricity 1.
	/// </summary>
	public double[] ecc1 { get; set; }

	/// <summary>
	/// Eccentricity 2.
	/// </summary>
	public double[] ecc2 { get; set; }

	/// <summary>
	/// Polyline element Length.
	/// </summary>
	public double length { get; set; }

	/// <summary>
	/// Position of element.
	/// </summary>
	public int[] chordid { get; set; }
}
