namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate
{
    /// <summary>
    /// Model for unstiffened slenders plate.
    /// </summary>
    public class UnstiffenedPlateModel
    {
        /// <summary>
        /// Width of the plate.
        /// </summary>
        public double PlateWidth { get; set; }
        /// <summary>
        /// Length of the plate.
        /// </summary>
        public double PlateLength { get; set; }
        /// <summary>
        /// Thickness of the plate.
        /// </summary>
        public double Thickness { get; set; }
        /// <summary>
        /// Ratio of plate width to thickness.
        /// </summary>
        public double WidthThicknessRatio { get { return PlateWidth / Thickness; } }
        /// <summary>
        /// Material of the plate.
        /// </summary>
        public Material Material { get; set; }
        /// <summary>
        /// Id of the capacity model.
        /// </summary>
        public string CapacityModelId { get; set; }
    }
}
