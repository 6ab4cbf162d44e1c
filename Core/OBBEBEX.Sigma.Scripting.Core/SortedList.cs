/*
 * Adds index-based access to a string-keyed Dictionary; positions follow the dictionary's
 * enumeration order, not sorted key order.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBBEBEX.Sigma.Scripting.Core
{
    public class SortedList : Dictionary<string, object>
    {
        public string GetKey(int i)
        {
            return this.Keys.ElementAt(i);
        }
        public object GetByIndex(int i)
        {
            return this.Values.ElementAt(i);
        }

        public int IndexOfKey(string key)
        {
            // Each ElementAt call walks the keys from the start; an absent key gives -1.
            for (int i = 0; i < Count; ++i)
            {
                if (this.Keys.ElementAt(i) == key)
                    return i;
            }

            return -1;
        }
    }
}
