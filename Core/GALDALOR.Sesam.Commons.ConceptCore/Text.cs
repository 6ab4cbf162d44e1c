/*
 * A plain text block inside a report section. Both constructors set Content to an empty string
 * through its setter, so it starts non-null.
 */
using System.Runtime.Serialization;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[RequiredParent( typeof(Section))]
public class Text:Concept
{
    string content;

    public Text()
    {
        Content=string.Empty;
    }

    public Text( CompositeConcept parent,string name )
        :base( parent,name )
    {
        Content=string.Empty;
    }

    [DataMember]
    [Scriptable( true )]
    public string Content { get=>content; set=>SetValue( ref content,value ); }
}
