using MELVENIX.Sesam.SifApi.DataTypes;
using OBBEBEX.One.Geometry;

using static System.Net.Mime.MediaTypeNames;

namespace MELVENIX.Sesam.Vtfx.Core
{
    /// <summary>
    /// Defines a color with red, green, and blue components.
    /// </summary>
    public struct Color
    {
        /// <summary>
        /// The red color component.  (0-1)
        /// </summary>
        public float R;
        /// <summary>
        /// The green color component.  (0-1)
        /// </summary>
        public float G;
        /// <summary>
        /// The blue color component.  (0-1)
        /// </summary>
        public float B;
    }
}
