/*
 * A named, numbered set with separate lists of element and node set groups. Both lists start null
 * and have private setters, so only Name and SetNumber can be changed from outside the class.
 */
using System.Collections.Generic;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    public class Set
    {
        #region Class variables
        /// <summary>
        /// The element set ids
        /// </summary>
        private List<SetGroup> elementSetGroups;
        /// <summary>
        /// Node set groups are kept apart from the element set groups.
        /// </summary>
        private List<SetGroup> nodeSetGroups;
        private string name;
        private int setNumber;
        #endregion Class variables

        #region Constructors
        public Set()
        { }

        #endregion

        #region Properties
        public List<SetGroup> ElementSetGroups { get => elementSetGroups; private set => elementSetGroups = value; }
        public List<SetGroup> NodeSetGroups { get => nodeSetGroups; private set => nodeSetGroups = value; }
        public string Name { get => name; set => name = value; }
        public int SetNumber { get => setNumber; set => setNumber = value; }
        #endregion Properties

        /// <summary>
        /// Returns the name, which is null until Name is set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
