/*
 * Read-only count and integer indexer for position-based access.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public interface ICountAndIndexable<T>
    {
        public int Count { get; }
        public T this[int index] { get; }
    }
}
