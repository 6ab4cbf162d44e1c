/*
 * Turns a '|'-separated domain id string into a typed IDomainId. The first field picks the type:
 * HOTSPOT and PAB ids go to BeamDomainId.From with all fields, and JOINT ids are built directly
 * from the second and third fields.
 */
using System;

namespace MELVENIX.Sesam.Results.Implementations
{
    public class DomainIdBuilder
    {
        public const char Separator = '|';
        public static IDomainId From(string domainId)
        {

            if (string.IsNullOrEmpty(domainId))
            {
                throw new ArgumentException($"domainId cannot be null or empty.");
            }

            // At most four fields are accepted, matching the longest form
            // HOTSPOT|beam|side-position|number.
            var split = domainId.Split(Separator);
            if (split.Length < 1 || split.Length > 4)
            {
                throw new ArgumentException($"Wrong {nameof(domainId)} or wrong separator used - {Separator}.");
            }

            var typeAsString = split[0];
            var domainType = GetDomainIdType(typeAsString);

            switch (domainType)
            {
                case DomainIdTypes.HOTSPOT:
                    return BeamDomainId.From(domainType, split);
                case DomainIdTypes.PAB:
                    return BeamDomainId.From(domainType, split);
                case DomainIdTypes.JOINT:
                    // For example, JOINT|J1|B2 gives JointName J1 and BeamName B2, while an id
                    // with fewer than three fields makes this indexing throw.
                    return new JointDomainId
                    {
                        JointName = split[1],
                        BeamName = split[2]
                    };
                default:
                    throw new NotSupportedException("Not yet supported.");
            }
        }

        /// <summary>
        /// Any text other than the three known names falls back to HOTSPOT. So B1|top-0.5|3 is
        /// parsed as a hotspot with beam B1, side top, position 0.5 and number 3.
        /// </summary>
        public static DomainIdTypes GetDomainIdType(string typeAsString)
        {
            return typeAsString switch
            {
                "HOTSPOT" => DomainIdTypes.HOTSPOT,
                "JOINT" => DomainIdTypes.JOINT,
                "PAB" => DomainIdTypes.PAB,
                _ => DomainIdTypes.HOTSPOT
            };
        }
    }

}
