namespace MELVENIX.Sesam.Wind.NewDataMerger.Cards
{
    /// <summary>
    /// A time-series load card: the load case it belongs to and its point in time. Cards without a
    /// load case of their own (BNLOAD) are all in load case 1.
    /// </summary>
    public interface ILoadCard
    {
        int LoadCaseNumber => 1;

        double TimePointInSeconds => this is ICardWithTime card ? card.Time : 0;
    }
}
