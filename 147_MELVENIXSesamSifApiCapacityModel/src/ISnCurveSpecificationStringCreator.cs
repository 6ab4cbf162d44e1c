namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// One S-N curve line of a specification file (its name and values as read), from which a curve
    /// specification is made.
    /// </summary>
    public interface ISnCurveSpecificationStringCreator
    {
    }
}
