namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// 2-Node Bar and Rod Loads
    /// 
    /// Load case dependent values for pressures, linear and axial loads to be applied on
    /// the whole BAR/ROD/SPRING elements. This card applies to 2-node Bar/Rod/Spring 
    /// only. External pressure loads are always taken acting perpendicular inwards to the element surface 
    /// (pointing towards the local element axis). One line is used for each model loading condition.
    /// </summary>
    [Serializable]
    public class Bellax : ElementWithLoadBase
    {
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public Bellax()
            : base("BELLAX  ")
        { }
    }
}
