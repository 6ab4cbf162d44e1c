/*
 * Exposes a card's time; BELoad1 and BNLoad copy it from their TimeRecord.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger.Cards;

public interface ICardWithTime
{
    double Time { get; }
}
