/*
 * Holds the SESTRA-side specification of one fatigue check point, defaulting to a Joint type and
 * second order screening.
 */
using System;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public class FatigueCheckPointSpecificationSestra
    {
        public SesamFatigueCheckPointSide CheckPointSide { get; set; }

        public IFatigueCheckPoint CheckPoint { get; set; }

        public int[] PositiveZSurfaceResultPointIds { get; set; }

        public int[] NegativeZSurfaceResultPointIds { get; set; }

        /// <summary>
        /// Defaults to a new GUID string for each instance. FatigueCheckPointResultBuilder
        /// overwrites it with the hotspot node number.
        /// </summary>
        public string CheckPointSpecificationId { get; set; } = Guid.NewGuid().ToString();

        public SesamFatigueCheckPointType CheckPointType { get; set; } = SesamFatigueCheckPointType.Joint;

        public SesamFatigueElementCheck ElementCheck { get; set; } = SesamFatigueElementCheck.SecondOrderScreening;
    }
}
