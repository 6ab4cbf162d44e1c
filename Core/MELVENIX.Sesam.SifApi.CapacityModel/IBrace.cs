namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A brace of a tubular joint.
    /// </summary>
    public interface IBrace
    {
    }
}
