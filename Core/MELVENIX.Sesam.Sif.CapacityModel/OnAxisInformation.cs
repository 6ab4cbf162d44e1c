using System.Globalization;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Repesents an on axis node in the global model. Used as a reference to the SegmentAxisInformation.
/// </summary>
public readonly struct OnAxisInformation {
	public OnAxisInformation(
			int onAxisNodeId,
			double distanceToPreviousNode,
			double distanceToTheStartOfTheAxis,
			List<OnAxisInformationAboutBeams>? beamInformation = null,
			Point segmentAxisDirection = default,
			bool hasBeamOnAxis = false,
			bool beamIsOnAxisAligned = true) {
		// BeamInformation may be null, which differs from an empty list; callers must check for
		// null.
		OnAxisNodeId = onAxisNodeId;
		DistanceToPreviousNode = distanceToPreviousNode;
		DistanceToTheStartOfTheAxis = distanceToTheStartOfTheAxis;
		BeamInformation = beamInformation;
		SegmentAxisDirection = segmentAxisDirection;
		HasBeamOnAxis = hasBeamOnAxis;
		BeamIsOnAxisAligned = beamIsOnAxisAligned;
	}

	/// <summary>Node id of this node.</summary>
	public int OnAxisNodeId { get; }

	/// <summary>Distance from the previous on axis node.</summary>
	public double DistanceToPreviousNode { get; }

	/// <summary>Distance to start...</summary>
	public double DistanceToTheStartOfTheAxis { get; }

	/// <summary>Is this a beam element - see the contribution from beam elements.</summary>
	public List<OnAxisInformationAboutBeams>? BeamInformation { get; }

	/// <summary>
	/// A default Point when the caller gives no direction.
	/// </summary>
	public Point SegmentAxisDirection { get; }

	/// <summary>Does this have a beam element? That is change the edge of etc? </summary>
	public bool HasBeamOnAxis { get; }

	/// <summary>Is the beam aligned with the axis?</summary>
	public bool BeamIsOnAxisAligned { get; }
}

/// <summary>
/// This is the computed section values. Used by fatigue check etc.
/// </summary>
public readonly struct OnAxisSectionInformation {
	public OnAxisSectionInformation(
			int sectionIdentifier,
			int previousOnAxisNodeId,
			int closestOnAxisNodeId,
			int nextOnAxisNodeId,
			double distanceToSection,
			double tolerance) {
		SectionIdentifier = sectionIdentifier;
		PreviousOnAxisNodeId = previousOnAxisNodeId;
		ClosestOnAxisNodeId = closestOnAxisNodeId;
		NextOnAxisNodeId = nextOnAxisNodeId;

		// Distances smaller in magnitude than the tolerance snap to exactly 0.0, so a section
		// within tolerance counts as lying on the node. Example: tolerance 1e-6 and distance -4e-7
		// gives 0.0.
		if (Math.Abs(distanceToSection) < tolerance) {
			DistanceToSection = 0.0;
		} else {
			DistanceToSection = distanceToSection;
		}

		// Zero and positive distances use the closest node, and SectionIsOnOrAfterOnAxisNode
		// agrees with this test.
		if ((DistanceToSection >= 0.0)) {
			// Do this when the two nodes are exactly on top of each other.
			OnAxisTransformationNode = ClosestOnAxisNodeId;
		} else {
			// A negative distance uses the previous node only when its id is positive; an id of 0
			// or below falls back to the closest node.
			if (previousOnAxisNodeId > 0) {
				// Transform in the negative direction.
				OnAxisTransformationNode = PreviousOnAxisNodeId;
			} else {
				// Transform back, but not to a negative node.
				OnAxisTransformationNode = ClosestOnAxisNodeId;
			}
		}
	}

	/// <summary>Identifier of the section.</summary>
	public int SectionIdentifier { get; }

	/// <summary>Id of the on-axis-node.</summary>
	public int PreviousOnAxisNodeId { get; }

	/// <summary>Id of the on-axis-node.</summary>
	public int ClosestOnAxisNodeId { get; }

	/// <summary>Node for transformation.</summary>
	public int OnAxisTransformationNode { get; }

	/// <summary>Id of the on-axis-node.</summary>
	public int NextOnAxisNodeId { get; }

	/// <summary>Distance from the axis node.</summary>
	public double DistanceToSection { get; }

	/// <summary>Section stands on the axis node.</summary>
	public bool SectionIsOnOrAfterOnAxisNode => DistanceToSection >= 0.0;

	/// <summary>String-isation.</summary>
	public static string ToString(OnAxisSectionInformation thisOne) {
		string reportString = string.Empty;

		reportString +=
			"   SectionIdentifier: " + thisOne.SectionIdentifier.ToString(CultureInfo.InvariantCulture) +
			",   PreviousOnAxisNodeId: " + thisOne.PreviousOnAxisNodeId.ToString(CultureInfo.InvariantCulture) +
			",   ClosestOnAxisNodeId: " + thisOne.ClosestOnAxisNodeId.ToString(CultureInfo.InvariantCulture) +
			",   OnAxisTransformationNode: " + thisOne.OnAxisTransformationNode.ToString(CultureInfo.InvariantCulture) +
			",   NextOnAxisNodeId: " + thisOne.NextOnAxisNodeId.ToString(CultureInfo.InvariantCulture) +
			",   DistanceToSection: " + thisOne.DistanceToSection.ToString(CultureInfo.InvariantCulture);

		// Every number is formatted with the invariant culture, so the report text is the same on
		// every locale.
		return reportString.ToString(CultureInfo.InvariantCulture);
	} // of string-isation
}
