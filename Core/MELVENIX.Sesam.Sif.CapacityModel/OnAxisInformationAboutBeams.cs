using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Describes an beam element - if onAxisNodeId is an end node on that element.
/// </summary>
public readonly struct OnAxisInformationAboutBeams {
	public OnAxisInformationAboutBeams(
			int node1Id,
			int node2Id,
			int elementId,
			List<int> crossSectionId,
			bool beamIsOnAxisAligned) {
		// The list reference is stored as given, so later changes to the caller's list show
		// through this readonly struct.
		Node1Id = node1Id;
		Node2Id = node2Id;
		ElementId = elementId;
		CrossSectionId = crossSectionId;
		BeamIsOnAxisAligned = beamIsOnAxisAligned;
	}

	/// <summary>Node 1 id.</summary>
	public int Node1Id { get; }

	/// <summary>Node 2 id.</summary>
	public int Node2Id { get; }

	/// <summary>External beam element id.</summary>
	public int ElementId { get; }

	/// <summary>Id of the cross section or cross sections.</summary>
	public List<int> CrossSectionId { get; }

	/// <summary> Is the beam element aligned with the model axis?</summary>
	public bool BeamIsOnAxisAligned { get; }

	/// <summary>String-isation.</summary>
	public static string ToString(OnAxisInformationAboutBeams thisOne, CultureInfo cultureInfo) {
		// Cross-section ids are separated by ", ", with no separator after the last one; an empty
		// list leaves the field blank.
		string reportString = string.Empty;

		reportString += "   Node 1: " + thisOne.Node1Id.ToString(cultureInfo);
		reportString += ",   Node 2: " + thisOne.Node2Id.ToString(cultureInfo);
		reportString += ",   Element: " + thisOne.ElementId.ToString(cultureInfo);
		reportString += ",   Cross-section: ";
		int itemIndex = 0;
		foreach (int key in thisOne.CrossSectionId) {
			reportString += key.ToString(cultureInfo);
			// For ids 4, 7 this yields "4, 7".
			if (itemIndex < (thisOne.CrossSectionId.Count - 1)) {
				reportString += ", ";
			}

			itemIndex++;
		}

		// Boolean ToString ignores the culture and gives "True" or "False".
		reportString += ",   Beam is aligned: " + thisOne.BeamIsOnAxisAligned.ToString(cultureInfo);

		return reportString.ToString(cultureInfo);
	} // of string-isation
}
