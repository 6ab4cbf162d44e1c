/*
 * Holds the color, diameter and segment count used to draw a point mass, as an ElementStyle with
 * fixed starting values and plain stored properties.
 */
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel
{
    public class PointMassStyle : ElementStyle
    {
        private Color color;
        private double diameter;
        private int divisions;
        /// <summary>
        /// Sets the starting values: diameter 5.0 and 20 divisions. Later changes through the
        /// properties are stored without range checks.
        /// </summary>
        public PointMassStyle()
        {
            color = new Color(250, 255, 0, 0);
            diameter = 5.0;
            divisions = 20;
        }

        public Color Color
        {
            get => color;
            set => color = value;
        }

        public double Diameter
        {
            get => diameter;
            set => diameter = value;
        }

        public int Divisions
        {
            get => divisions;
            set => divisions = value;
        }
}
}
