using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Represents a member (beam) with its properties.
/// </summary>
public class Member : IMember {
	/// <summary>Important integer parameter.</summary>
	public int iscon { get; set; }

	/// <summary>Name of Element.</summary>
	public string Name { get; set; }

	/// <summary>Start and end node id.</summary>
	public int[] EndJointid { get; set; }

	/// <summary>
	/// Set freely with no checks; the class enforces no link between array lengths such as
	/// EndJointid, chordid and isChord.
	/// </summary>
	public bool isFlipped { get; set; }

	/// <summary>Length of member.</summary>
	public double Length { get; set; }

	/// <summary>Element no 1 .. n in member.</summary>
	public List<int> Elements { get; set; }

	/// <summary>Chord id of this member - top or bottom.</summary>
	public int[] chordid { get; set; }

	public bool[] isChord { get; set; }

	public int NPOS { get; set; }

	public double[] Chkpos { get; set; }
}
