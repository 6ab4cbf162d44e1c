namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A check point at a weld; its weld line and weld normal line are read through
    /// IWeldLineHolder and IWeldNormalLineHolder.
    /// </summary>
    public interface IFatigueCheckPointWeld
    {
    }
}
