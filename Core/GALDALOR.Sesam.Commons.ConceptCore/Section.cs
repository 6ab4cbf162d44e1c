/*
 * A heading block of a report that holds text, tables, plots, pictures, their references and
 * nested sections. Nesting is limited by CanBeAddedTo, which adds the target's section depth to
 * this section's height and refuses totals over three. GenerateReportFromSection hands the parent
 * Report and this section to the report's generator.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[RequiredParent( typeof(Report))]
[ValidConceptChildTypes( typeof(Text),typeof(Table),typeof(Plot),typeof(Picture),typeof(Section),typeof(TableReference),typeof(PlotReference),typeof(PictureReference))]
[ConceptHierarchyLevel( 3 )]
[ReferentialConcept]
public class Section:CompositeConcept
{
    public enum LocalizationKeys
    {
        GenerateReportFromSection
    }

    static Section()
    {
        ConceptAction.Register<Section>( LocalizationKeys.GenerateReportFromSection,x=>x.GenerateReportFromSection(),x=>x.CanGenerateReportFromSection(),true );
    }

    string title;

    public Section()
    {
    }

    public Section( CompositeConcept parent,string name )
        :base( parent,name )
    {
    }

    /// <summary>
    /// A null Title falls back to the concept name; an empty Title is kept.
    /// </summary>
    public string GetHeader()=>this.Title??Name;

    /// <summary>
    /// The style number equals the count of sections up to the report, this one included, so for
    /// example a section under one section gets "heading 2".
    /// </summary>
    public string GetHeadingStyle()
    {
        int parents=CountAncestorsOfType( typeof(Section) );
        return $"heading {parents}";
    }

    public override bool CanBeAddedTo( CompositeConcept target )
    {
        // Only placement under another section is limited; any other target passes here.
        if(target is not Section)return true;

        int parents=target.CountAncestorsOfType( typeof(Section) );
        int children=GetHeight();
        // For example, a section of height 2 fits a target with one section ancestor counted
        // (1+2=3), but not one with two (2+2=4).
        return (parents+children)<=3;
    }

    public int GetHeight()
    {
        // A section without child sections has height 1; otherwise its height is one more than its
        // tallest child section, found recursively.
        if(!GetChildren().Any( c=>c is Section ))return 1;
        return GetChildren().Where( c=>c is Section ).Select( c =>
        {
            var s=c as Section;
            if(s==null)return 0;
            return s.GetHeight();
        } ).Max()+1;
    }

    public override bool CanAdd( Type childType,bool throwException=false,bool includeMultiplicityCheck=true )
    {

        // Folders are refused here too, as in Report.
        if(FolderType.IsAssignableFrom( childType ))return false;

        return base.CanAdd( childType,throwException,includeMultiplicityCheck);
    }

    public bool CanGenerateReportFromSection()=>true;

    public void GenerateReportFromSection()
    {
        var report=this.FindParent<Report>();
        if(report==null)throw new InvalidOperationException( "Cannot find the parent Report concept." );
        using(var scope=this.BeginInvokeMethodUndoScope( callerMethodName:"GenerateReportFromSection" ))
        {
            report.GetReportGenerator()
                .GenerateReport( report,this );
            scope.Complete();
        }
    }


    #region Input parameters to report
    [DataMember]
    [Scriptable( true )]
    public string Title { get=>title; set=>SetValue( ref title,value ); }
    #endregion Input parameters to report
}
