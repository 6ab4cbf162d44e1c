/*
 * Holds the settings of a .docx report and starts its generation. Its Sections, the only allowed
 * children, carry the content. Generation resolves an IReportGenerator from the workspace
 * container and hands it this report, inside an undo scope. The template path is stored relative
 * to the workspace's physical folder and expanded back by GetFullTemplateFileName, so that call
 * needs the report to be in a workspace.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[RequiredParent( typeof(ReportsFolder))]
[ValidConceptChildTypes( typeof(Section))]
[ExportAsTemplate]
public class Report:CompositeConcept
{
    static Report()
    {
        ConceptAction.Register<Report>( LocalizationKeys.GenerateReport,x=>x.GenerateReport(),x=>x.CanGenerateReport(),true );
    }

    private enum LocalizationKeys
    {
       FileNameFilter,
       GenerateReport
    }

    string outputFileName;
    string templateFileName;
    string title;
    string subTitle;
    string revision;
    string date;
    string author;
    string company;
    string logo;

    bool includeTableOfContents;
    bool headerLevel1;
    bool headerLevel2;
    bool headerLevel3;
    string headerLeftText;
    string headerCenterText;
    string headerRightText;
    string headerLogo;
    string footerLeftText;
    string footerCenterText;
    string footerRightText;

    public Report()
    {
    }

    public Report( CompositeConcept parent,string name )
        :base( parent,name )
    {
        // Assigns the field directly, so the default template path skips both the setter's
        // relative-path conversion and SetValue.
        this.templateFileName =ReportTemplateUtilities.GetDefaultReportTemplateFile( PreferencesService,ApplicationConstants);
    }

    [Browsable(false)]
    [XmlIgnore]
    public string FileNameBasePath=>GetWorkspace()?.GetPhysicalPath();

    [Browsable(false)]
    [XmlIgnore]
    public string TemplateFileNameFilter=>this.GetLocalizedString( LocalizationKeys.FileNameFilter);

    [InputFilePath]
    [FilterProperty( nameof(TemplateFileNameFilter))]
    [DefaultExtensionProperty( "FileNameDefaultExtension")]
    [ExistingFile( true,nameof(FileNameBasePath))]
    [Scriptable( true )]
    [DataMember]
    public string TemplateFileName
    {
        get => templateFileName;
        set
        {
            // Converts the incoming path against FileNameBasePath before storing it, so what is
            // kept depends on the workspace the report belongs to when the value is set.
            string val2 = GetRelativePath( value,FileNameBasePath );
            SetValue( ref templateFileName,val2 );
        }
    }

    [Browsable(false)]
    [XmlIgnore]
    public string OutputFileNameDefaultExtension=>GetFileNameDefaultExtension();
    [Browsable(false)]
    [XmlIgnore]
    public string OutputFileNameFilter=>GetFileNameFilter();

    [OutputFilePath]
    [FilterProperty( nameof(OutputFileNameFilter))]
    [DefaultExtensionProperty( nameof(OutputFileNameDefaultExtension))]
    [Scriptable( true )]
    [DataMember]
    public string OutputFileName
    {
        get => this.outputFileName;
        set
        {
            SetValue( ref  outputFileName,value );
        }
    }

  
    public string GetFullTemplateFileName()
    {
        // Throws when the report is not in a workspace, even if TemplateFileName is null.
        _=GetWorkspace()??throw new InvalidOperationException( Name+" has not been added to the workspace." );
        // Reverses the relative storage done by the TemplateFileName setter; a null template gives
        // null.
        return TemplateFileName==null?null:this.GetWorkspace().GetAbsolutePath( TemplateFileName );
    }

    public override bool CanAdd( Type childType,bool throwException=false,bool includeMultiplicityCheck=true )
    {
        // Folder types are never accepted as children, whatever the base rules allow.
        if(FolderType.IsAssignableFrom( childType ))return false;

        return base.CanAdd( childType,throwException,includeMultiplicityCheck);
    }

    public bool CanGenerateReport()=>true;

    public void GenerateReport()
    {
       
        // The generator runs inside an undo scope, and Complete is reached only when generation
        // returns without throwing.
        using(var scope=this.BeginInvokeMethodUndoScope( callerMethodName:"GenerateReport" ))
        {
            GetReportGenerator()
                .GenerateReport( this, null );
            scope.Complete();
        }
    }

    /// <summary>
    /// Internal so that Section can reach the same generator. It casts the workspace to IWorkspace
    /// and resolves the generator from its container on each call.
    /// </summary>
    internal IReportGenerator GetReportGenerator()=>((IWorkspace)this.GetWorkspace()).GetContainerFacade().Resolve<IReportGenerator>();

    
    /// <summary>
    /// The output file is always a .docx document; this extension and the filter feed the
    /// attributes on OutputFileName.
    /// </summary>
    protected string GetFileNameDefaultExtension()=>".docx";
    protected string GetFileNameFilter()=>this.GetLocalizedString( LocalizationKeys.FileNameFilter );


    #region Input parameters to report
    /// <summary>
    /// The report parameters below are plain serialized, scriptable strings, and each setter goes
    /// through SetValue like the file-name properties above.
    /// </summary>
    [DataMember]
    [Scriptable( true )]
    public string Title { get=>title; set=>SetValue( ref title,value ); }

    [DataMember]
    [Scriptable( true )]
    public string SubTitle { get=>subTitle; set=>SetValue( ref subTitle,value ); }

    [DataMember]
    [Scriptable( true )]
    public string Revision { get=>revision; set=>SetValue( ref revision,value ); }

    
    [DataMember]
    [Scriptable( true )]
    public string Date { get=>date; set=>SetValue( ref date,value ); }

    [DataMember]
    [Scriptable( true )]
    public string Author { get=>author; set=>SetValue( ref author,value ); }

    [DataMember]
    [Scriptable( true )]
    public string Company { get=>company; set=>SetValue( ref company,value ); }

    [DataMember]
    [Scriptable( true )]
    public string Logo { get=>logo; set=>SetValue( ref logo,value ); }
    #endregion Input parameters to report


    #region Report options
    /// <summary>
    /// Options for the table of contents, heading levels, and header and footer contents, all
    /// stored and scriptable like the parameters above.
    /// </summary>
    [DataMember]
    [Scriptable(true)]
    public bool IncludeTableOfContents { get => includeTableOfContents; set => SetValue( ref includeTableOfContents, value ); }

    [DataMember]
    [Scriptable( true )]
    public bool HeaderLevel1 { get => headerLevel1; set => SetValue( ref headerLevel1, value ); }

    [DataMember]
    [Scriptable( true )]
    public bool HeaderLevel2 { get => headerLevel2; set => SetValue( ref headerLevel2, value ); }

    [DataMember]
    [Scriptable( true )]
    public bool HeaderLevel3 { get => headerLevel3; set => SetValue( ref headerLevel3, value ); }

    [DataMember]
    [Scriptable( true )]
    public string HeaderLeftText { get => headerLeftText; set => SetValue( ref headerLeftText, value ); }

    [DataMember]
    [Scriptable( true )]
    public string HeaderCenterText { get => headerCenterText; set => SetValue( ref headerCenterText, value ); }

    [DataMember]
    [Scriptable( true )]
    public string HeaderRightText { get => headerRightText; set => SetValue( ref headerRightText, value ); }

    [DataMember]
    [Scriptable( true )]
    public string HeaderLogo { get => headerLogo; set => SetValue( ref headerLogo, value ); }

    [DataMember]
    [Scriptable( true )]
    public string FooterLeftText { get => footerLeftText; set => SetValue( ref footerLeftText, value ); }

    [DataMember]
    [Scriptable( true )]
    public string FooterCenterText { get => footerCenterText; set => SetValue( ref footerCenterText, value ); }

    [DataMember]
    [Scriptable( true )]
    public string FooterRightText { get => footerRightText; set => SetValue( ref footerRightText, value ); }
    #endregion Report options
}
