/*
 * Places a reference to a Plot inside a report Section and lets the user open that plot's document
 * view through a registered concept action.
 */
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[RequiredParent( typeof(Section) )]
public class PlotReference:ReferentialConcept<Plot>,IOpenable
{
    enum LocalizationKeys
    {
        OpenPlotView
    }

    static PlotReference()
    {
        // Open runs the action and CanOpen gates it, so the view is only offered once the
        // reference holds a plot.
        ConceptAction.Register<PlotReference>( LocalizationKeys.OpenPlotView,x=>x.Open(),x=>x.CanOpen(),true,null );
    }


    public void Open() => EventAggregator.Publish<OpenDocumentViewMessage>( new OpenDocumentViewMessage( Reference.Value ) );

    public bool CanOpen() => Reference.HasValue;

    public PlotReference()
    {
    }

    public PlotReference( CompositeConcept parent,string name )
        :base( parent,name )
    {
    }
    protected override IEnumerable<object> GetDependencies()
    {
        yield return Reference.Value;
    }

}
