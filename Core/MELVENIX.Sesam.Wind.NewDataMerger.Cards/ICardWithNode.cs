/*
 * Lets a card expose a node number that callers can read and reassign.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger.Cards
{
    public interface ICardWithNode
    {
        public int NodeNumber { get; set; }
    }
}
