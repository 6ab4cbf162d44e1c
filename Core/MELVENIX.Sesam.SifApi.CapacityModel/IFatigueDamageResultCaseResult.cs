namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Damage and number of cycles of one result case at one hot spot.
    /// </summary>
    public interface IFatigueDamageResultCaseResult
    {
        int ResultCase { get; }
        double Damage { get; }
        double Cycles { get; }
    }
}
