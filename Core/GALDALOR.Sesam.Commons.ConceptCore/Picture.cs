using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Process = System.Diagnostics.Process;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Unit = QuantityTypes.Length;
namespace GALDALOR.Sesam.Commons.ConceptCore;
/// <summary>
/// Represents a single picture, either read from a file or rendered by an
/// <see cref="IPictureProvider" />.
/// </summary>
[RequiredParent(typeof(PicturesFolder), typeof(Section))]
[ReferencableConcept]
public class Picture : Concept, IInputOutputFileProvider
{
    private string fileName;
    private PictureSource pictureSource;
    private string caption;
    private Unit width;
    private Unit height;
    private Reference<IPictureProvider> pictureProvider;
    /// <summary>
    /// Registers the export action; it is offered only while CanExportPicture returns true.
    /// </summary>
    static Picture()
    {
        ConceptAction.Register<Picture>(LocalizationKeys.ExportPicture, x => x.ExportPicture(), x => x.CanExportPicture());
    }

    private enum LocalizationKeys
    {
        FileNameFilter,
        FileNameRequired,
        ExportPicture
    }

    public Picture(CompositeConcept parent, string name) : base(parent, name)
    {
        // New pictures start as 16 cm squares, which satisfies GreaterThanZero on both sizes.
        width = 16 * Unit.Centimetre;
        height = 16 * Unit.Centimetre;
        CreateDirectory();
    }

    public Picture()
    {
    }

    /// <summary>
    /// Resolves the base directory used to make <see cref="FileName" /> relative.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public string FileNameBasePath
    {
        get
        {
            var workspace = GetWorkspace();
            if (workspace == null)
            {
                return null;
            }

            return workspace.GetPhysicalPath();
        }
    }

    /// <summary>
    /// Default extension of picture files.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public string FileNameDefaultExtension
    {
        get { return ".png"; }
    }

    /// <summary>
    /// Localized file filter for <see cref="FileName" />.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public string FileNameFilter
    {
        get { return this.GetLocalizedString(LocalizationKeys.FileNameFilter); }
    }

    /// <summary>
    /// Path of a user-specified picture, stored relative to <see cref="FileNameBasePath" />.
    /// Enabled when <see cref="PictureSource" /> is <see cref="PictureSource.UserSpecified" />.
    /// </summary>
    [InputFilePath]
    [FilterProperty(nameof(FileNameFilter))]
    [DefaultExtensionProperty(nameof(FileNameDefaultExtension))]
    [ExistingFile(true, nameof(FileNameBasePath))]
    [BasePathProperty(nameof(FileNameBasePath))]
    [DataMember]
    [Scriptable(true)]
    [EnableBy(nameof(IsUserSpecified))]
    public string FileName
    {
        get { return fileName; }

        set
        {
            // Stored relative to the workspace path. When the picture is detached, that base path
            // is null.
            var relativePath = GetRelativePath(value, FileNameBasePath);
            SetValue(ref fileName, relativePath);
        }
    }

    /// <summary>
    /// Indicates the picture is taken from a view setting (<see cref="PictureSource.FromViewSetting" />).
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public bool IsViewSettingEnabled => PictureSource == PictureSource.FromViewSetting;

    /// <summary>
    /// Indicates the picture is read from the user-specified <see cref="FileName" />.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public bool IsUserSpecified => PictureSource == PictureSource.UserSpecified;

    /// <summary>
    /// Resolves the absolute path currently configured for <see cref="FileName" /> on this workspace.
    /// </summary>
    /// <returns>Absolute path when set; otherwise <c>null</c>.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the concept is not attached to a workspace.</exception>
    public string GetFullFileName()
    {
        var workspace = GetWorkspace();
        if (workspace == null)
        {
            // A detached picture throws. An attached picture with no FileName returns null
            // instead.
            throw new InvalidOperationException($"{Name} has not been added to the workspace.");
        }

        if (FileName == null)
        {
            return null;
        }

        return workspace.GetAbsolutePath(FileName);
    }

    /// <summary>
    /// Returns no input files.
    /// </summary>
    /// <returns>An empty sequence.</returns>
    public IEnumerable<string> GetInputFiles()
    {
        yield break;
    }

    /// <summary>
    /// Returns the path of the exported picture file.
    /// </summary>
    /// <returns>A sequence containing the export path with <see cref="FileNameDefaultExtension" />.</returns>
    public IEnumerable<string> GetOutputFiles()
    {
        // ExportPicture writes to this same path, so reported outputs match the exported file.
        yield return GetFilePath("Picture") + FileNameDefaultExtension;
    }

    protected override IEnumerable<object> GetDependencies()
    {
        yield return PictureProvider.Value;
    }

    public override void OnReferenceStateChanged(WorkspaceObject source)
    {
        base.OnReferenceStateChanged(source);
        // Only provider sources refresh the reference, which is rebuilt from the source's Id.
        if (source is IPictureProvider)
        {
            PictureProvider = Reference<IPictureProvider>.Parse(source.Id);
        }
    }

    public void ExportPicture()
    {
        var filePath = GetOutputFiles().FirstOrDefault();
        if (filePath == null)
        {
            return;
        }

        // Without a provider, no file is written or opened.
        if (!PictureProvider.HasValue)
        {
            return;
        }

        // Size is converted at 96 dpi. 16 cm is about 6.30 in, giving 604.7 pixels; the int cast
        // truncates this to 604.
        TypographicResolution dpi = 96 * TypographicResolution.DotsPerInch;
        var pixelWidth = Width * dpi;
        var pixelHeight = Height * dpi;
        // File.Create overwrites an existing file. The stream is closed before the file is opened.
        using (var stream = File.Create(filePath))
        {
            PictureProvider.Value.Export(stream, (int)pixelWidth, (int)pixelHeight, (int)dpi.ConvertTo(TypographicResolution.DotsPerInch));
        }

        // UseShellExecute makes the OS open the PNG in its associated application. Without it,
        // Process.Start tries to run the file as a program.
        Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
    }

    /// <summary>
    /// Export is possible only in view-setting mode with a provider set.
    /// </summary>
    public bool CanExportPicture()
    {
        if (!IsViewSettingEnabled)
        {
            return false;
        }

        return PictureProvider.HasValue;
    }
    /// <summary>
    /// Selects whether this picture is a view-setting export (<see cref="PictureSource.FromViewSetting" />) or the relative file.
    /// </summary>
    [DataMember]
    [Scriptable(true)]
    public PictureSource PictureSource
    {
        get { return pictureSource; }

        set
        {
            // Raised only on a real change. This refreshes the EnableBy bindings of FileName,
            // Height and PictureProvider.
            if (SetValue(ref pictureSource, value))
            {
                RaisePropertyChanged(nameof(IsViewSettingEnabled));
                RaisePropertyChanged(nameof(IsUserSpecified));
            }
        }
    }

    /// <summary>
    /// Optional caption of the picture.
    /// </summary>
    [DataMember]
    [Scriptable(true)]
    public string Caption
    {
        get { return caption; }

        set { SetValue(ref caption, value); }
    }

    /// <summary>
    /// Physical width of the picture.
    /// </summary>
    [DataMember]
    [GreaterThanZero]
    [Scriptable(true)]
    public Unit Width
    {
        get { return width; }

        set { SetValue(ref width, value); }
    }

    /// <summary>
    /// Physical height of the picture.
    /// Enabled only when the picture is taken from a view setting.
    /// </summary>
    [DataMember]
    [EnableBy(nameof(IsViewSettingEnabled))]
    [GreaterThanZero]
    [Scriptable(true)]
    public Unit Height
    {
        get { return height; }

        set { SetValue(ref height, value); }
    }

    /// <summary>
    /// Provider rendering the picture when <see cref="PictureSource" /> is <see cref="PictureSource.FromViewSetting" />.
    /// </summary>
    [DataMember]
    [EnableBy(nameof(IsViewSettingEnabled))]
    [Scriptable(true)]
    public Reference<IPictureProvider> PictureProvider
    {
        get
        {
            // The reference is resolved on every read, so it follows the current workspace state.
            ResolveReference(ref pictureProvider);
            return this.pictureProvider;
        }

        set { SetReference(ref pictureProvider, value); }
    }


}
