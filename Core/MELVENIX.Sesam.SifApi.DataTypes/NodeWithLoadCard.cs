using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Defines node numbers and load category for nodal load.
    /// </summary>
    [Serializable]
    public class NodeWithLoadCard : LoadCard
    {        
        /// <summary>Constructor</summary>
        public NodeWithLoadCard(string name)
            : base(name)
        { }

        /// <summary>
        /// Gets or sets the nodeno.
        /// </summary>
        /// <value>
        /// The nodeno.
        /// </value>
        public int Nodeno { get; set; }
    }
}
