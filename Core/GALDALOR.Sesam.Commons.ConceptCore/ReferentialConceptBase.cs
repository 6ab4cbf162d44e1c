/*
 * Non-generic base that lets callers read, replace and type-check a concept's reference without
 * knowing its target type. The workspace property is kept out of XML serialization and the
 * property grid.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class ReferentialConceptBase:Concept
{
    public abstract IConcept GetReference();
    public abstract void SetReference( IConcept concept );
    public abstract Type GetReferenceType();

    protected ReferentialConceptBase()
    {
    }

    protected ReferentialConceptBase( CompositeConcept parent,string name )
        :base( parent,name )
    {
    }

   [XmlIgnore]
   [Browsable(false)]
   public IWorkspace CurrentWorkspaceBase { get; set; }
}
