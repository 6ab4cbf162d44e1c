using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// This attribute is used to recommend a desired order of display of the concepts in the dialog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayOrderAttribute : Attribute
    {
        public int Order { get; set; }

        /// <summary>
        /// Order defaults to zero; only a recommendation to the dialog.
        /// </summary>
        public DisplayOrderAttribute(int order = 0)
        {
            Order = order;
        }
    }
}
