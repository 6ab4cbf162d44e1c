using System;
using System.Globalization;

namespace MELVENIX.Sesam.Results.Implementations
{
    /// <summary>
    /// Identifies a hotspot or a position along a beam, with its side and relative position parsed
    /// from the id text.
    /// </summary>
    public class BeamDomainId : IDomainId
    {
        private const char PositionSeparator = '-';
        /// <summary>
        /// Eight fixed decimals in invariant culture keep the position text stable, so 0.5 becomes
        /// "0.50000000" whatever the machine locale.
        /// </summary>
        private static readonly string positionNumberFormat = "0.00000000";
        private readonly DomainIdTypes domainType;

        #region Properties

        public string BeamName { get; }
        public string Side { get; }

        /// <summary>
        /// The position in relative coordinates constituting
        /// the relation along the beam in which a given result
        /// entity is valid.
        /// </summary>
        public double? PositionAlongBeam { get; }
        public int? HotspotNumber { get; }

        #endregion

        private BeamDomainId(DomainIdTypes domainIdType, string beamName, double? positionAlongBeam = null, string side = null, int? hotspotNumber = null)
        {
            this.BeamName = beamName;
            this.Side = side;
            this.PositionAlongBeam = positionAlongBeam;
            this.HotspotNumber = hotspotNumber;
            this.domainType = domainIdType;
        }

        /// <summary>
        /// Creates the hotspot DomainId from a beam name
        /// </summary>
        public static string CreateId(string beamName, string side, double relPosition, int number)
        {
            var positionString = relPosition.ToString(positionNumberFormat, CultureInfo.InvariantCulture);
            // Layout is type|beam|side-position|number; a '|' in the beam name or side would add
            // fields and break parsing.
            return $"{DomainIdTypes.HOTSPOT}|{beamName}|{side}-{positionString}|{number}";
        }

        /// <summary>
        /// Creates the position along beam DomainId from a beam name
        /// </summary>
        public static string CreateId(string beamName, string side, double relPosition)
        {
            var positionString = relPosition.ToString(positionNumberFormat, CultureInfo.InvariantCulture);
            // Same layout as the hotspot id without the trailing number, so it splits into three
            // fields.
            return $"{DomainIdTypes.PAB}|{beamName}|{side}-{positionString}";
        }

        /// <summary>
        /// Takes a <paramref name="split">domainId split by the separator</paramref> and creates a domain id accordingly
        /// </summary>
        public static BeamDomainId From(DomainIdTypes domainIdType, string[] split)
        {
            switch (domainIdType)
            {
                case DomainIdTypes.HOTSPOT:
                    var memberName = ParseHotspot(split, out string side, out double relPosition, out int number);
                    return new BeamDomainId(domainIdType, memberName, relPosition, side, number);
                case DomainIdTypes.PAB:
                    var memberName2 = ParsePositionAlongBeam(split, out string side2, out var relPosition2);
                    return new BeamDomainId(domainIdType, memberName2, relPosition2, side2);
                default:
                    throw new ArgumentOutOfRangeException(nameof(domainType), domainIdType, "Type not supported for BeamDomainId.");
            }
        }
        /// <summary>
        /// Takes a domainId split by the separator and returns side, relative position and hotspot number from the split elements
        /// </summary>
        private static string ParseHotspot(string[] split, out string side, out double relPosition, out int number)
        {
            var position = ParsePosition(split, out side, out relPosition, out var memberName);

            // The hotspot number sits two fields after the member name, e.g.
            // "HOTSPOT|B1|top-0.50000000|3" gives 3.
            if (!int.TryParse(split[position + 2], NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException("Hotspot hotspotNumber could not be found or domainId is badly formatted.");
            }
            return memberName;
        }

        /// <summary>
        /// Takes a domainId split by the separator and returns side and relative position from the split position element
        /// </summary>
        private static int ParsePosition(string[] split, out string side, out double relPosition, out string memberName)
        {
            var position = 0;
            // Position 1 skips the type token when the full id is passed; any other length reads
            // from index 0, as if the type token were already removed.
            if ((split.Length == 3 && split[0] == DomainIdTypes.PAB.ToString()) ||
                (split.Length == 4 && split[0] == DomainIdTypes.HOTSPOT.ToString()))
            {
                position = 1;
            }
            memberName = split[position];

            var entity = split[position + 1];

            // The last '-' splits side from position, so a side that itself holds '-' stays whole;
            // with no '-' at all, Substring gets -1 and throws.
            int positionIndex = entity.LastIndexOf(PositionSeparator);
            side = entity.Substring(0, positionIndex);
            if (!double.TryParse(entity.Substring(positionIndex + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out relPosition))
            {
                throw new ArgumentException("Relative position could not be found or domainId is badly formatted.");
            }

            return position;
        }

        /// <summary>
        /// Takes a domainId split by the separator and returns side and relative position from the split position element
        /// </summary>
        private static string ParsePositionAlongBeam(string[] split, out string side, out double positionAlongBeam)
        {
            // The returned field index is not needed here, as a PAB id has no field after the
            // position.
            ParsePosition(split, out side, out positionAlongBeam, out string memberName);
            return memberName;
        }

        #region Others

        public string GetPrimaryConceptName()
        {
            return BeamName;
        }

        public DomainIdTypes GetDomainIdType() { return domainType; }

        #endregion
    }
}
