/*
 * Lists three statistic kinds with implicit values 0, 1 and 2.
 */
namespace gh.CalcResults
{
    public enum StatsType
    {
        MaxTimes,
        MinTimes,
        Means
    };
}
