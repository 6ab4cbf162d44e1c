using QuantityTypes;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Shell thickness paired with its number of integration points.
    /// </summary>
    public class Thickness
    {
        private int numberOfIntegrationPoints;
        private double value;

        /// <summary>
        /// Constructs a thickness having the given value and number of
        /// integration points.
        /// </summary>
        /// <param name="thickness">value of the thickness</param>
        /// <param name="nint">integration points for this thickness</param>
        public Thickness(double thickness, int nint)
        {
            Value = thickness;
            NumberOfIntegrationPoints = nint;
        }
        /// <summary>
        /// Constructs a thickness of the given value in the given unit, held in metres.
        /// </summary>
        public Thickness(double thickness, double nint, LengthUnit unit)
            : this(thickness * unit.Factor, (int)nint)
        {
        }

        /// <summary>
        /// The thickness in metres (values are held in metres once a unit is given).
        /// </summary>
        public Thickness UnitValue => this;

        /// <summary>
        /// The number of integration points for this thickness.
        /// </summary>
        public int NumberOfIntegrationPoints
        {
            get => numberOfIntegrationPoints;
            private set => numberOfIntegrationPoints = value;
        }

        /// <summary>
        /// The thickness in length units of the database.
        /// </summary>
        public double Value { get => value; private set => this.value = value; }

        public override string ToString()
        {
            // Pads the integration point count to a width of 3, for example "  5 0.01".
            return string.Format("{0,3} {1}", NumberOfIntegrationPoints, Value);
        }

        /// <summary>
        /// Scales the thickness by the given length factor.
        /// </summary>
        /// <param name="lengthScaleFactor"></param>
        public void Scale(double lengthScaleFactor)
        {
            // Scales the value in place, so calling it twice applies the factor twice: 10 mm with
            // factor 0.001 gives 0.01.
            value *= lengthScaleFactor;
        }
    }
}
