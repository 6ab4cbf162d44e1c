/*
 * Pairs an optional list of 3D points for a patch section with an active flag; a new instance
 * starts active with no point list.
 */
using OBBEBEX.One.Geometry;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GALDALOR.HydroD.GraphicsModel
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class PatchSectionData
    {
        /// <summary>
        /// Points stays null until assigned, and the setter stores the given list reference as is,
        /// with no copy or check.
        /// </summary>
        private List<Point3D>? points;

        private bool active;

        public List<Point3D>? Points
        {
            get => points;
            set
            {
                points = value;
            }
        }

        public bool Active
        {
            get => active;
            set
            {
                active = value;
            }
        }
public PatchSectionData() {
active = true;
}}
}
