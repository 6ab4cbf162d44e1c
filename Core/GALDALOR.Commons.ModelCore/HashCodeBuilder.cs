/*
 * Combines element hash codes by starting at 27 and, for each element, multiplying by 13 and
 * adding its hash.
 */
using System.Collections;
using System.Linq;


namespace GALDALOR.Commons.ModelCore
{
    public static class HashCodeBuilder
    {
        public static int GetHashCode(this IEnumerable objects)
        {
            return objects.Cast<object>().Aggregate(27, (current, o) => (current * 13) + o.GetHashCode());
        }
    }
}
