/*
 * Builds Word documents from a report's concept tree. GenerateReport picks a template (or the
 * bundled Default.docx), copies it to the report's output path, and rewrites the copy through
 * CreateDocument. CreateContents walks the concepts recursively and turns sections, plots, tables,
 * pictures and text into paragraphs and tables. Those elements go either into an empty body or in
 * front of the template's ReportContent bookmark. The finished file is then opened with the shell.
 * A single TableViewValueConverter, with number formatting taken from the workspace, is shared by
 * table rendering and by Convert.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using QuantityTypes;
using QuantityTypes;
using AdjustValueList = DocumentFormat.OpenXml.Drawing.AdjustValueList;
using ApplicationUtilities = GALDALOR.Sesam.Commons.ApplicationCore.ApplicationUtilities;
using AttachedTemplate = DocumentFormat.OpenXml.Wordprocessing.AttachedTemplate;
using Blip = DocumentFormat.OpenXml.Drawing.Blip;
using BlipCompressionValues = DocumentFormat.OpenXml.Drawing.BlipCompressionValues;
using BlipExtension = DocumentFormat.OpenXml.Drawing.BlipExtension;
using BlipExtensionList = DocumentFormat.OpenXml.Drawing.BlipExtensionList;
using Body = DocumentFormat.OpenXml.Wordprocessing.Body;
using BookmarkEnd = DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd;
using BookmarkStart = DocumentFormat.OpenXml.Wordprocessing.BookmarkStart;
using DoubleFormatter = GALDALOR.Sesam.Commons.ApplicationCore.DoubleFormatter;
using Drawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using Extents = DocumentFormat.OpenXml.Drawing.Extents;
using FieldChar = DocumentFormat.OpenXml.Wordprocessing.FieldChar;
using FieldCharValues = DocumentFormat.OpenXml.Wordprocessing.FieldCharValues;
using FillRectangle = DocumentFormat.OpenXml.Drawing.FillRectangle;
using Graphic = DocumentFormat.OpenXml.Drawing.Graphic;
using GraphicData = DocumentFormat.OpenXml.Drawing.GraphicData;
using GraphicFrameLocks = DocumentFormat.OpenXml.Drawing.GraphicFrameLocks;
using IExceptionService = OBBEBEX.Sigma.ApplicationCore.IExceptionService;
using ILocalizable = GALDALOR.Sesam.Commons.ApplicationCore.ILocalizable;
using ILocalizationService = GALDALOR.Sesam.Commons.ApplicationCore.ILocalizationService;
using Image = System.Drawing.Image;
using IRelationalObject = GALDALOR.Commons.ModelCore.IRelationalObject;
using IReportGenerator = GALDALOR.Sesam.Commons.ConceptCore.Reporting.IReportGenerator;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties;
using NonVisualPictureDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties;
using NoProof = DocumentFormat.OpenXml.Wordprocessing.NoProof;
using Offset = DocumentFormat.OpenXml.Drawing.Offset;
using OxyPlotCore = OxyPlot;
using ParagraphProperties = DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties;
using ParagraphStyleId = DocumentFormat.OpenXml.Wordprocessing.ParagraphStyleId;
using Pictures = DocumentFormat.OpenXml.Drawing.Pictures;
using PresetGeometry = DocumentFormat.OpenXml.Drawing.PresetGeometry;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using RunProperties = DocumentFormat.OpenXml.Wordprocessing.RunProperties;
using ShapeTypeValues = DocumentFormat.OpenXml.Drawing.ShapeTypeValues;
using Stretch = DocumentFormat.OpenXml.Drawing.Stretch;
using Style = DocumentFormat.OpenXml.Wordprocessing.Style;
using StyleName = DocumentFormat.OpenXml.Wordprocessing.StyleName;
using TabChar = DocumentFormat.OpenXml.Wordprocessing.TabChar;
using Transform2D = DocumentFormat.OpenXml.Drawing.Transform2D;
using WebHidden = DocumentFormat.OpenXml.Wordprocessing.WebHidden;
using Wordprocessing = DocumentFormat.OpenXml.Wordprocessing;

/// <summary>
/// Report generator that renders a Report or one of its Sections to a .docx or .doc file, and also
/// serves as the localizable value converter for report values.
/// </summary>
public class WordReportGenerator : ILocalizable, IReportGenerator
{
    /// <summary>
    /// Name of the bookmark a custom template must contain; generated content is inserted in front
    /// of the paragraph that holds it.
    /// </summary>
    private const string ReportContent = "ReportContent";
    private readonly IExceptionService exceptionService;
    /// <summary>
    /// Shared by Convert and by every TableCreator built in GetTableCreator, so the number format
    /// set in InitializeNumberFormat applies to both.
    /// </summary>
    private readonly TableViewValueConverter converter;

    /// <summary>
    /// Captured once in the constructor, so it reflects the workspace that was current when this
    /// instance was composed.
    /// </summary>
    private IWorkspace workspace;

    /// <summary>
    /// Composition calls this constructor with the three services; the workspace is read here and
    /// its number settings are applied to the converter before any report is generated.
    /// </summary>
    [ImportingConstructor]
    public WordReportGenerator(ILocalizationService localizationService, IWorkspaceService workspaceService,  IExceptionService exceptionService)
    {
        this.LocalizationService = localizationService;
        this.exceptionService = exceptionService;
        workspace = workspaceService.GetCurrentWorkspace();
        converter = new TableViewValueConverter();
        InitializeNumberFormat(workspace);
    }
    
    /// <summary>
    /// Exposed for ILocalizable; set only by the constructor.
    /// </summary>
    public ILocalizationService LocalizationService { get; private set; }

    /// <summary>
    /// Reads a named property from any object, returning null when the object is null or no
    /// property matches. Objects implementing ICustomTypeDescriptor are searched through their
    /// PropertyDescriptors with an exact, case-sensitive name match. All others use reflection with
    /// a case-insensitive match, and the first matching public property wins.
    /// </summary>
    public static object GetPropertyValue(object info, string field)
    {
        if (info == null)
        {
            return null;
        }

        var type = info.GetType();
        if (typeof(ICustomTypeDescriptor).IsAssignableFrom(type))
        {
            if (info is ICustomTypeDescriptor record)
            {
                var d = record.GetProperties().Cast<PropertyDescriptor>().FirstOrDefault(p => p.Name == field);
                if (d != null)
                {
                    return d.GetValue(info);
                }
            }
        }
        else
        {
            // Reflection path; the comparison ignores case, so a field of "name" finds a property
            // called Name.
            var info1 = type.GetProperties().Where(pi => string.Equals(pi.Name, field, StringComparison.CurrentCultureIgnoreCase));
            var propertyInfos = info1 as PropertyInfo[] ?? info1.ToArray();
            if (propertyInfos.Any())
            {
                return propertyInfos.First().GetValue(info, null);
            }
        }

        return null;
    }

    /// <summary>
    /// Produces the report file and opens it with the system's default handler. If section is
    /// given, only that section's subtree is rendered and the file name is prefixed with its
    /// ancestors' names. Any failure (missing template, bad extension, missing bookmark, I/O error)
    /// is passed to the exception service and not rethrown, so callers get no signal beyond that
    /// trace.
    /// </summary>
    public void GenerateReport(Report report, Section section = null)
    {
        // A blank TemplateFileName selects the bundled Default.docx beside the executable; that
        // same blankness later marks the template as the default one.
        var fullTemplateFileName = !string.IsNullOrWhiteSpace(report.TemplateFileName)
                                       ? report.GetFullTemplateFileName()
                                       : Path.Combine(ApplicationUtilities.GetExecutableDirectory(), Path.Combine("ReportTemplates", "Default.docx"));

        // Maps template extensions to output extensions, so a .dotx template yields a .docx file
        // and a .dot template a .doc file. Any other extension throws KeyNotFoundException, which
        // the catch below traces.
        var tempDictionary = new Dictionary<string, string> { { ".docx", ".docx" }, { ".dotx", ".docx" }, { ".doc", ".doc" }, { ".dot", ".doc" } };

        try
        {
            var extension = Path.GetExtension(fullTemplateFileName);
            // A template path with no extension is treated as .docx.
            if (string.IsNullOrWhiteSpace(extension))
            {
                extension = ".docx";
            }

            var outputFilePath = this.GetOutputFilePath(report, tempDictionary[extension], section);

            // The old output is removed first because File.Copy without overwrite fails when the
            // target exists.
            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            // The template copy is the starting document; CreateDocument edits it in place.
            File.Copy(fullTemplateFileName, outputFilePath);
            if (section == null)
            {
                this.CreateDocument(report, outputFilePath, fullTemplateFileName, string.IsNullOrWhiteSpace(report.TemplateFileName));
            }
            else
            {
                this.CreateDocument(section, outputFilePath, fullTemplateFileName, string.IsNullOrWhiteSpace(report.TemplateFileName));
            }

            // UseShellExecute is required for a document path to open in its associated
            // application rather than being run as an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(outputFilePath) { UseShellExecute = true });
        }
        catch (Exception exception)
        {
            exceptionService.Trace(exception);
        }
    }

    /// <summary>
    /// Formats a value as a string through the shared converter, using the current culture.
    /// </summary>
    public object Convert(object value, object parameter)
    {
        return converter.Convert(value, typeof(string), parameter, System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Wraps an optional child element in a Run whose properties carry NoProof and WebHidden, as
    /// used for every generated text, tab, field-char and heading run.
    /// </summary>
    private static Run CreateRun(OpenXmlElement child = null)
    {
        var run = new Run();
        var properties = new RunProperties();
        var noProof = new NoProof();
        properties.AppendChild(noProof);
        var webHidden = new WebHidden();
        properties.AppendChild(webHidden);
        run.AppendChild(properties);
        if (child != null)
        {
            run.AppendChild(child);
        }

        return run;
    }

    /// <summary>
    /// Flipped tables get a FlippedTableCreator; both creators receive the shared converter so cell
    /// values are formatted the same way.
    /// </summary>
    private TableCreator GetTableCreator(Table concept)
    {
        return concept.IsFlipped ? new FlippedTableCreator(converter) : new TableCreator(converter);
    }

    /// <summary>
    /// Opens the copied file for editing and fills it from the root's children. Changing the
    /// document type makes a copied .dotx/.dot save as a regular document. A non-default template
    /// must contain the ReportContent bookmark, otherwise InvalidOperationException is thrown
    /// before anything is saved.
    /// </summary>
    private void CreateDocument(CompositeConcept root, string path, string templatePath, bool isDefaultTemplate)
    {
        using var document = WordprocessingDocument.Open(path, true);
        document.ChangeDocumentType(DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
        var mainPart = document.MainDocumentPart;

        // For template files, the settings part gets an AttachedTemplate that points back to the
        // original template through an external relationship with the id "RelationID"; the element
        // and the relationship must share that id.
        if (templatePath.EndsWith(".dotx") || templatePath.EndsWith(".dot"))
        {
            var attachedTemplate = new AttachedTemplate { Id = "RelationID" };

            mainPart.DocumentSettingsPart.Settings.AppendChild(attachedTemplate);
            mainPart.DocumentSettingsPart.AddExternalRelationship(
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate",
                    new Uri(templatePath, UriKind.Absolute),
                    "RelationID");
        }

        // With the default template the existing body is discarded, and all generated elements are
        // appended in concept order.
        if (isDefaultTemplate)
        {
            mainPart.Document.Body = new Body();
            foreach (var child in root.Children.SelectMany(c => this.CreateContents(mainPart, c)))
            {
                mainPart.Document.Body.AppendChild(child);
            }
        }
        else
        {
            var bookMarkStart = mainPart.Document.Body.Descendants<BookmarkStart>()
                .FirstOrDefault(b => b.Name == ReportContent);
            if (bookMarkStart is not null)
            {
                // Each element is inserted before the bookmark's parent paragraph. Because every
                // insert lands just ahead of that same paragraph, the elements keep their original
                // order.
                foreach (var child in root.Children.SelectMany(c => this.CreateContents(mainPart, c)))
                {
                    bookMarkStart.Parent.InsertBeforeSelf(child);
                }

                // The bookmark start and its matching end, found by shared Id, are removed so the
                // marker does not remain in the finished document.
                var bm = mainPart.Document.Body.Descendants<BookmarkEnd>().FirstOrDefault(b => b.Id == bookMarkStart.Id);
                bm?.Remove();
                bookMarkStart.Remove();
            }
            else
            {
                throw new InvalidOperationException($"The template should contain a bookmark named {ReportContent}.");
            }
        }

        mainPart.Document.Save();
    }

    /// <summary>
    /// Turns one concept into a flat list of Word elements, recursing into section children and
    /// into the target of referential concepts. A section contributes its heading paragraph
    /// followed by its children's content. A table with no columns, a null concept, or any
    /// unhandled type contributes nothing.
    /// </summary>
    private IEnumerable<OpenXmlElement> CreateContents(MainDocumentPart mainPart, IRelationalObject root)
    {
        List<OpenXmlElement> contents = new List<OpenXmlElement>();
        if (root is Section)
        {
            Section section = (Section)root;
            contents.Add(this.CreateContent(mainPart, section));
            // Children are processed in collection order, so the document follows the tree
            // depth-first.
            foreach (Concept child in (Collection<Concept>)((CompositeConcept)root).Children)
            {
                contents.AddRange(this.CreateContents(mainPart, child));
            }
        }
        else if (root is Plot)
        {
            contents.Add(this.CreateContent(mainPart, (Plot)root));
        }
        else if (root is Table && ((Table)root).Columns.Count > 0)
        {
            // The table title goes through the same Text path, so a title with line breaks becomes
            // several paragraphs.
            Text text = new Text() { Content = ((Table)root).Title };
            contents.AddRange(this.CreateContent(text));
            foreach (Wordprocessing.Table table in this.GetTableCreator((Table)root).CreateContent((Table)root))
            {
                contents.Add(table);
                // An empty paragraph follows each generated table, keeping consecutive tables
                // apart.
                contents.Add(new Wordprocessing.Paragraph());
            }
        }
        else if (root is Picture)
        {
            // A picture is rendered as its caption paragraphs followed by the image paragraph.
            Text text = new Text() { Content = ((Picture)root).Caption };
            contents.AddRange(this.CreateContent(text));
            contents.Add(this.CreateContent(mainPart, (Picture)root));
        }
        else if (root is Text)
        {
            contents.AddRange(this.CreateContent((Text)root));
        }
        else if (root is ReferentialConceptBase)
        {
            // The reference is resolved and rendered in place; if it is null or not a Concept, the
            // recursive call receives null and returns an empty list.
            contents.AddRange(this.CreateContents(mainPart, (root as ReferentialConceptBase)?.GetReference() as Concept));
        }

        return contents;
    }

    /// <summary>
    /// Builds a section heading paragraph. The style is chosen by matching the section's heading
    /// style name against style names in the document's styles part. If none matches, a built-in
    /// heading style is generated for the section's nesting depth, and depths other than 1 to 3
    /// leave the style id empty. The heading text is wrapped in a bookmark whose name starts with
    /// _Toc and is built from the section's hash code.
    /// </summary>
    private Wordprocessing.Paragraph CreateContent(MainDocumentPart mainPart, Section root)
    {
        CompositeConcept parentConcept = root;
        Wordprocessing.Paragraph paragraph = new Wordprocessing.Paragraph();
        if (parentConcept == null)
        {
            return paragraph;
        }

        // Depth among ancestors of the same runtime type; it is used as the Id of both bookmark
        // elements so the start and end pair up.
        int parentLevel = parentConcept.CountAncestorsOfType(parentConcept.GetType());
        ParagraphProperties properties = new ParagraphProperties();

        string sectionHeadingStyleName = root.GetHeadingStyle();
        StyleName styleNameElement = mainPart.StyleDefinitionsPart.Styles.Descendants<StyleName>().FirstOrDefault(s => (string)s.Val == sectionHeadingStyleName);
        var styleId = string.Empty;
        if (styleNameElement != null)
        {
            if (styleNameElement.Parent is Style style)
            {
                styleId = (style.StyleId);
            }
        }
        else
        {
            // When no style name matches, a style is generated and appended to the styles part,
            // with the level taken from the count of Section ancestors.
            styleId = this.GenerateHeadingStyles(mainPart, root.CountAncestorsOfType(typeof(Section)))?.StyleId?.Value ?? string.Empty;
        }

        ParagraphStyleId styleIdTag =
            new ParagraphStyleId
                {
                    Val = styleId
                };
        properties.AppendChild(styleIdTag);
        BookmarkStart bookmarkStartElement =
            new BookmarkStart
                {
                    Name = "_Toc" + parentConcept.GetHashCode(),
                    Id = parentLevel.ToString(CultureInfo.InvariantCulture)
                };
        BookmarkEnd bookmarkTableOfContent =
            new BookmarkEnd() { Id = parentLevel.ToString(CultureInfo.InvariantCulture) };
        // Element order is properties, a field-end run, the bookmark start, the heading text run,
        // the bookmark end and a final field-end run.
        paragraph.AppendChild(properties);
        paragraph.AppendChild(CreateRun(new FieldChar { FieldCharType = FieldCharValues.End }));
        paragraph.AppendChild(bookmarkStartElement);
        paragraph.AppendChild(
            CreateRun(
                new Wordprocessing.Text()
                {
                    Text = root.GetHeader(),
                }));
        paragraph.AppendChild(bookmarkTableOfContent);
        paragraph.AppendChild(CreateRun(new FieldChar { FieldCharType = FieldCharValues.End }));

        return paragraph;
    }

    /// <summary>
    /// Renders a plot to a PNG image part and returns a paragraph showing it. Pixel size is
    /// OutputWidth and OutputHeight times OutputResolution, falling back to 750 by 500 when a
    /// product is not positive, and dpi falls back to 96. With the fallbacks the picture is 750/96
    /// = 7.8125 by 500/96 ≈ 5.21 inches.
    /// </summary>
    private Wordprocessing.Paragraph CreateContent(MainDocumentPart mainPart, Plot root)
    {
        var width = root.OutputWidth * root.OutputResolution > 0 ? root.OutputWidth * root.OutputResolution : 750;
        var height = root.OutputHeight * root.OutputResolution > 0 ? root.OutputHeight * root.OutputResolution : 500;
        var dpi = root.OutputResolution.Value > 0 ? root.OutputResolution.ConvertTo(TypographicResolution.DotsPerInch) : 96;
        var model = ((IPlottable)root).GetPlotModel();
        var exporter = new OxyPlotCore.SkiaSharp.PngExporter { Width = (int)width, Height = (int)height, Dpi = (float)dpi };
        using var outputStream = new MemoryStream();
        exporter.Export(model, outputStream);
        // The exporter leaves the stream positioned at its end; it is rewound so FeedData copies
        // the whole image.
        outputStream.Seek(0, SeekOrigin.Begin);
        var imagePart = mainPart.AddImagePart(ImagePartType.Png);
        imagePart.FeedData(outputStream);
        // Pixels divided by dpi give the size in inches that CreatePicture expects.
        return this.CreatePicture(mainPart.GetIdOfPart(imagePart), width / dpi, height / dpi);
    }

    /// <summary>
    /// Builds the image paragraph for a picture concept. An empty paragraph with no image part is
    /// returned when a view-setting picture has no provider, or when a user-specified picture has
    /// no file name. Sizes are computed at a fixed 96 dpi.
    /// </summary>
    private Wordprocessing.Paragraph CreateContent(MainDocumentPart mainPart, Picture root)
    {
        var paragraph = new Wordprocessing.Paragraph();

        if (root.IsViewSettingEnabled && !root.PictureProvider.HasValue)
        {
            return paragraph;
        }

        if (root.IsUserSpecified && string.IsNullOrWhiteSpace(root.FileName))
        {
            return paragraph;
        }

        // Width and Height are multiplied by this resolution to give pixel dimensions for export
        // and for the aspect calculation.
        TypographicResolution resolution = 96 * TypographicResolution.DotsPerInch;
        var width = root.Width * resolution;
        var height = root.Height * resolution;

        var imagePart = mainPart.AddImagePart(ImagePartType.Png);
        if (root.PictureSource == PictureSource.FromViewSetting)
        {
            using var outputStream = new MemoryStream();
            var dpi = (int)resolution.ConvertTo(TypographicResolution.DotsPerInch);
            
            // View-setting pictures are exported at the computed pixel size into memory and then
            // streamed into the image part.
            root.PictureProvider.Value.Export(outputStream, (int)width, (int)height, dpi);
            outputStream.Seek(0, SeekOrigin.Begin);
            imagePart.FeedData(outputStream);
        }
        else if (root.PictureSource == PictureSource.UserSpecified)
        {

            if (!string.IsNullOrWhiteSpace(root.FileName))
            {
                var fileName = root.FileName;
                // A name that does not exist as given is tried again relative to FileNameBasePath.
                if (!File.Exists(fileName))
                {
                    fileName = Path.Combine(root.FileNameBasePath, root.FileName);
                }

                if (File.Exists(fileName))
                {
                    using (FileStream stream = File.OpenRead(fileName))
                    {
                        imagePart.FeedData(stream);
                    }
                    Image theImage = Image.FromFile(fileName);
                    // Height is recomputed from the file's aspect ratio so the picture keeps its
                    // proportions; for example, a width of 480 px with an 800 by 600 image gives
                    // 480 * 600 / 800 = 360 px.
                    height = width * theImage.Height / theImage.Width;
                }
            }
        }
        // Pixel sizes are converted back to inches; 480 by 360 px at 96 dpi becomes 5 by 3.75
        // inches.
        return this.CreatePicture(mainPart.GetIdOfPart(imagePart), width / resolution.ConvertTo(TypographicResolution.DotsPerInch), height / resolution.ConvertTo(TypographicResolution.DotsPerInch));
    }

    /// <summary>
    /// Converts text into paragraphs, one per line. Lines are split on CRLF or LF, and tabs inside
    /// a line become TabChar runs between text runs. For example, "a\tb\nc" gives two paragraphs:
    /// runs a, tab, b, then a run c. Null content gives an empty list, while an empty line gives a
    /// paragraph with one empty text run.
    /// </summary>
    private IEnumerable<Wordprocessing.Paragraph> CreateContent(Text root)
    {
        List<Wordprocessing.Paragraph> result = new List<Wordprocessing.Paragraph>();
        if (root.Content == null)
        {
            return result;
        }

        var content = root.Content.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        foreach (string s in content)
        {
            Wordprocessing.Paragraph paragraph = new Wordprocessing.Paragraph();
            foreach (var t in s.Split('\t'))
            {
                // A tab run is added only between segments; the first segment has no preceding
                // tab.
                if (paragraph.HasChildren)
                {
                    paragraph.AppendChild(CreateRun(new TabChar()));
                }

                paragraph.AppendChild(
                    CreateRun(
                        new Wordprocessing.Text
                            {
                                Text = t,
                            }));
            }

            result.Add(paragraph);
        }

        return result;
    }

    /// <summary>
    /// Wraps an embedded image in an inline drawing paragraph sized in inches. Sizes are multiplied
    /// by 914400, the number of English Metric Units per inch in DrawingML, so 5 inches becomes
    /// 4572000. The aspect ratio is locked against change.
    /// </summary>
    private Wordprocessing.Paragraph CreatePicture(string relationshipId, double width, double height)
    {
        return
            new Wordprocessing.Paragraph(
                new Run(
                    new Drawing(
                        new Inline(
                            new Extent()
                                {
                                    Cx = (Int64Value)(long)(width * 914400L),
                                    Cy = (Int64Value)(long)(height * 914400L)
                                },
                            new EffectExtent()
                                {
                                    LeftEdge = 0L,
                                    TopEdge = 0L,
                                    RightEdge = 0L,
                                    BottomEdge = 0L,
                                },
                            new DocProperties() { Id = 1U, Name = "Picture " + relationshipId },
                            new NonVisualGraphicFrameDrawingProperties(
                                new GraphicFrameLocks()
                                    {
                                        NoChangeAspect = true
                                    }),
                            new Graphic(
                                new GraphicData(
                                    new Pictures.Picture(
                                        new Pictures.NonVisualPictureProperties(
                                            new NonVisualDrawingProperties
                                                {
                                                    Id = 0U,
                                                    Name = "Image" + relationshipId + ".png"
                                                },
                                            new NonVisualPictureDrawingProperties()),
                                        new Pictures.BlipFill(
                                            new Blip(
                                                    new BlipExtensionList(
                                                        new BlipExtension
                                                            {
                                                                Uri =
                                                                    "{28A0092B-C50C-407E-A947-70E740481C1C}"
                                                            }))
                                                {
                                                    // Links the drawing to the image part through the
                                                    // relationship id returned by GetIdOfPart.
                                                    Embed = relationshipId,
                                                    CompressionState = BlipCompressionValues.Print,
                                                },
                                            new Stretch(new FillRectangle())),
                                        new Pictures.ShapeProperties(
                                            new Transform2D(
                                                new Offset { X = 0L, Y = 0L },
                                                new Extents() { Cx = (Int64Value)(long)(width * 914400L), Cy = (Int64Value)(long)(height * 914400L) }),
                                            new PresetGeometry(new AdjustValueList())
                                                {
                                                    Preset = ShapeTypeValues.Rectangle
                                                })))
                                        {
                                            Uri =
                                                "http://schemas.openxmlformats.org/drawingml/2006/picture"
                                        }))
                                {
                                    DistanceFromTop = (UInt32Value)0U,
                                    DistanceFromBottom = (UInt32Value)0U,
                                    DistanceFromLeft = (UInt32Value)0U,
                                    DistanceFromRight = (UInt32Value)0U,
                                    EditId = (HexBinaryValue)"50D07946",
                                })));
    }

    /// <summary>
    /// Combines the report's physical path with the generated file name, creating the target
    /// directory if needed, so File.Copy in GenerateReport has somewhere to write.
    /// </summary>
    private string GetOutputFilePath(Report report, string extension, Section section = null)
    {
        var path = report.GetPhysicalPath();
        var fileName = this.GetReportFileName(report, extension, section);
        var outputfile = Path.Combine(path, fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(outputfile));
        return outputfile;
    }

    /// <summary>
    /// For a section, the name is the report name followed by every ancestor's name up to, but not
    /// including, the Report, then the section name and extension. For example, report R with
    /// section S inside section A gives R_A_S.docx. Otherwise a non-blank OutputFileName is used
    /// exactly as given, with no extension added, and if it is blank the name is the report name
    /// plus the extension.
    /// </summary>
    private string GetReportFileName(Report report, string extension, Section section = null)
    {
        if (section != null)
        {
            var fileName = section.Name + extension;
            for (CompositeConcept parent = section.GetParent(); parent != null && !(parent is Report); parent = parent.GetParent())
            {
                fileName = parent.Name + "_" + fileName;
            }

            return report.Name + "_" + fileName;
        }
        else if (report.OutputFileName != null && !string.IsNullOrEmpty(report.OutputFileName.Trim()))
        {
            return report.OutputFileName;
        }
        else
        {
            return report.Name + extension;
        }
    }

    /// <summary>
    /// Creates and appends a built-in heading style for levels 1 to 3. Any other level returns null
    /// and leaves the styles part unchanged, and the caller then uses an empty style id.
    /// </summary>
    private Style GenerateHeadingStyles(MainDocumentPart mainPart, int level)
    {
        Style style = null;

        switch (level)
        {
            case 1:
                style = WordStylesGenerator.GenerateHeadingOneStyle();
                break;
            case 2:
                style = WordStylesGenerator.GenerateHeadingTwoStyle();
                break;
            case 3:
                style = WordStylesGenerator.GenerateHeadingThreeStyle();
                break;
        }

        if (style != null)
        {
            mainPart.StyleDefinitionsPart.Styles.AppendChild(style);
        }

        return style;
    }

    /// <summary>
    /// Only a WorkspaceBase supplies scientific-notation thresholds and digit count; any other
    /// workspace leaves the converter's number formatter as it was constructed.
    /// </summary>
    private void InitializeNumberFormat(IWorkspace theWorkspace)
    {
        var workspaceBase = theWorkspace as WorkspaceBase;
        if (workspaceBase != null)
            converter.NumberFormatter = new DoubleFormatter(workspaceBase.ShowScientificNotationGreaterThanOrEqualTo,
                                                            workspaceBase.ShowScientificNotationLessThan,
                                                            workspaceBase.NumberOfDigits);
    }
}
