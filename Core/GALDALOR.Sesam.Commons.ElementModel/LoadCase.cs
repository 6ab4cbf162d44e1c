using System;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Identifies a load case by its number and an optional name.
    /// </summary>
    public class LoadCase
    {
        #region Public Properties
        /// <summary>
        /// Number of the load case
        /// </summary>
        public Int32 LoadCaseNumber { get; set; }

        /// <summary>
        /// Optional name of the load case. 
        /// </summary>
        public String Name { get; set; }
        #endregion
    }
}
