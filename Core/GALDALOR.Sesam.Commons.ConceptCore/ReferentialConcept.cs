/*
 * Typed base for concepts that point at another concept of type T. It stores the link in a
 * Reference<T> and exposes it untyped through the base class overrides.
 */
using System;
using System.Runtime.Serialization;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class ReferentialConcept<T>:ReferentialConceptBase where T:Concept
{
    Reference<T> reference;

    protected ReferentialConcept()
    {
    }

    protected ReferentialConcept( CompositeConcept parent,string name )
        :base( parent,name )
    {
    }

    [DataMember]
    [Scriptable(true)]
    [RequiredReference]
    public Reference<T> Reference { get=>ResolveReference( ref reference ); set=>SetReference( ref reference,value ); }

    public override Type GetReferenceType()=>typeof( T );

    public override IConcept GetReference()=>Reference.HasValue?Reference.Value:null;

    public override void SetReference( IConcept concept )
    {
        // Objects that are not of type T, null included, are ignored and leave the reference
        // unchanged.
        if(concept is T t)Reference=new Reference<T>( t );
    }
}
