/*
 * Collects file names sorted by check outcome into five mutable lists that callers fill directly.
 * Ok is true when four of the five lists are empty; UserSpecified does not affect it. Clear
 * empties all five.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public class InputFileNameChecks
    {
        /// <summary>
        /// Evaluated on every read, so it reflects the current contents of the lists.
        /// </summary>
        public bool Ok
        {
            get
            {
                return
                    !ToRename.Any() &&
                    !NonExisting.Any() &&
                    !WithoutExtension.Any() &&
                    !WithWhitespace.Any();
            }
        }

        public void Clear()
        {
            UserSpecified.Clear();
            NonExisting.Clear();
            ToRename.Clear();
            WithoutExtension.Clear();
            WithWhitespace.Clear();
        }

        public List<string> UserSpecified { get; } = new List<string>();
        public List<string> NonExisting { get; } = new List<string>();
        public List<string> ToRename { get; } = new List<string>();
        public List<string> WithoutExtension { get; } = new List<string>();
        public List<string> WithWhitespace { get; } = new List<string>();
    }
}
