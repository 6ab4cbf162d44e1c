/*
 * Names a script variable and the path of the concept that BindVariables binds to it.
 */
using System.Runtime.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class WorkspaceVariable
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ConceptPath { get; set; }
    }
}
