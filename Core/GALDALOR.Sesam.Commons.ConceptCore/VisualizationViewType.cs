/*
 * Describes a visualization view by Id, Description and view-model Type. ToString returns
 * Description, which may be null.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class VisualizationViewType
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public Type ViewModelType { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
