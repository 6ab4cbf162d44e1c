namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// How steady the principal stress direction of a history is: the mean angle and the outliers.
    /// </summary>
    public interface IPrincipalStressMonitorResult
    {
        int NumberOfAnglesAccumulated { get; }
        double AverageAngle { get; }
        int NumberOfOutliers { get; }
        double PercentageOutliers { get; }
    }
}
