/*
 * Builds the paragraph styles for heading levels one to three as Open XML Style elements that a
 * caller can add to a Word styles part. Each static method builds a new element tree and appends
 * its children in the order the WordprocessingML schema requires. It sets paragraph spacing and
 * keep rules, then bold theme fonts and colour, and returns the Style. No state is shared between
 * the methods. Heading 3 repeats Heading 2 but sets no font size, so it takes its size from the
 * Normal style it is based on.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator
{
    using Color = DocumentFormat.OpenXml.Wordprocessing.Color;

    /// <summary>
    /// Stateless holder of static factories; every call returns new element instances, because an
    /// Open XML element can belong to only one parent and appending one that already has a parent
    /// throws.
    /// </summary>
    public class WordStylesGenerator
    {
        /// <summary>
        /// Builds the first-level heading: bold major theme font, Accent1 colour darkened by a
        /// theme shade, 14pt text and 24pt space above.
        /// </summary>
        public static Style GenerateHeadingOneStyle()
        {
            // The interpolated id resolves to "Heading1"; headings are matched by this id, and the
            // built-in name below lets Word treat the style as its own heading 1.
            Style style = new Style()
            {
                Type = StyleValues.Paragraph,
                StyleId = $"Heading{1}"

            };

            StyleName styleName = new StyleName()
            {
                Val = "heading 1"
            };
            // Formatting not set here, such as line spacing and indents, is inherited from the
            // Normal style.
            BasedOn basedOn = new BasedOn()
            {
                Val = "Normal"

            };
            // Pressing Enter after a heading starts a Normal paragraph rather than another
            // heading.
            NextParagraphStyle nextParagraphStyle = new NextParagraphStyle()
            {
                Val = "Normal"

            };
            // Names a character style by id; Word uses such a pair when heading formatting is
            // applied to part of a paragraph.
            LinkedStyle linkedStyle = new LinkedStyle()
            {
                Val = "Heading1Char"
            };
            // Lower priority values sort earlier in Word's style lists; PrimaryStyle below puts
            // the style in the quick style gallery.
            UIPriority uIPriority = new UIPriority()
            {
                Val = 9
            };
            PrimaryStyle primaryStyle = new PrimaryStyle()
            {

            };

            Rsid rsid = new Rsid()
            {
                Val = "009C4F69"
            };

            //parahraph properties style
            StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties();
            // KeepNext holds the heading on the same page as the following paragraph; KeepLines
            // stops the heading itself from breaking across pages.
            KeepNext keepNext = new KeepNext();
            KeepLines keepLines = new KeepLines();

            // Spacing is in twentieths of a point: 480 gives 24pt above and 0 gives none below.
            SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines()
            {
                Before = "480",
                After = "0"
            };
            // Outline levels count from zero, so 0 is the top level that tables of contents and
            // the navigation pane use.
            OutlineLevel outlineLevel = new OutlineLevel()
            {
                Val = 0
            };
            // These four children must stay in this order because the schema fixes the sequence
            // inside paragraph properties.
            styleParagraphProperties.AppendChild(keepNext);
            styleParagraphProperties.AppendChild(keepLines);
            styleParagraphProperties.AppendChild(spacingBetweenLines);
            styleParagraphProperties.AppendChild(outlineLevel);
            //run properties style
            StyleRunProperties styleRunProperties = new StyleRunProperties();
            // Uses theme fonts instead of named fonts, so the heading follows whatever major font
            // the document theme defines for each script.
            RunFonts runFonts = new RunFonts()
            {
                AsciiTheme = ThemeFontValues.MajorHighAnsi,
                HighAnsiTheme = ThemeFontValues.MajorHighAnsi,
                EastAsiaTheme = ThemeFontValues.MajorEastAsia,
                ComplexScriptTheme = ThemeFontValues.MajorBidi
            };
            Bold bold = new Bold();
            BoldComplexScript boldComplexScript = new BoldComplexScript();
            // When a theme is present, the Accent1 theme colour with the shade applied is used;
            // the hex Val is the fallback RGB value.
            Color color = new Color()
            {
                Val = "365F91",
                ThemeColor = ThemeColorValues.Accent1,
                ThemeShade = "BF"
            };
            // Font size is in half-points, so "28" gives 14pt; the complex-script size is set to
            // match so right-to-left and similar text matches Latin text.
            FontSize fontSize = new FontSize()
            {
                Val = "28"
            };
            FontSizeComplexScript fontSizeComplexScript = new FontSizeComplexScript()
            {
                Val = "28"
            };
            // Run property children also have a fixed schema order: fonts, bold, colour, then
            // size.
            styleRunProperties.AppendChild(runFonts);
            styleRunProperties.AppendChild(bold);
            styleRunProperties.AppendChild(boldComplexScript);
            styleRunProperties.AppendChild(color);
            styleRunProperties.AppendChild(fontSize);
            styleRunProperties.AppendChild(fontSizeComplexScript);

            // Children follow the schema sequence for a style: name, basedOn, next, link,
            // uiPriority, qFormat, rsid, then paragraph and run properties. Appending them in
            // another order can produce a file that Word reports as corrupt.
            style.AppendChild(styleName);
            style.AppendChild(basedOn);
            style.AppendChild(nextParagraphStyle);
            style.AppendChild(linkedStyle);
            style.AppendChild(uIPriority);
            style.AppendChild(primaryStyle);
            style.AppendChild(rsid);
            style.AppendChild(styleParagraphProperties);
            style.AppendChild(styleRunProperties);

            return style;
        }

        /// <summary>
        /// Builds the second-level heading, which differs from Heading 1 only in spacing, colour,
        /// size and outline level.
        /// </summary>
        public static Style GenerateHeadingTwoStyle()
        {
            Style style = new Style()
            {
                Type = StyleValues.Paragraph,
                StyleId = $"Heading{2}"

            };

            StyleName styleName = new StyleName()
            {
                Val = "heading 2"
            };
            BasedOn basedOn = new BasedOn()
            {
                Val = "Normal"

            };
            NextParagraphStyle nextParagraphStyle = new NextParagraphStyle()
            {
                Val = "Normal"

            };
            LinkedStyle linkedStyle = new LinkedStyle()
            {
                Val = "Heading2Char"
            };
            UIPriority uIPriority = new UIPriority()
            {
                Val = 9
            };
            PrimaryStyle primaryStyle = new PrimaryStyle()
            {

            };

            Rsid rsid = new Rsid()
            {
                Val = "009C4F69"
            };

            //parahraph properties style
            StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties();
            KeepNext keepNext = new KeepNext();
            KeepLines keepLines = new KeepLines();

            // 200 twentieths of a point is 10pt above, which is less than the 24pt of Heading 1.
            SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines()
            {
                Before = "200",
                After = "0"
            };
            // Outline level 1 is the second level, which nests these headings under Heading 1
            // entries.
            OutlineLevel outlineLevel = new OutlineLevel()
            {
                Val = 1
            };
            styleParagraphProperties.AppendChild(keepNext);
            styleParagraphProperties.AppendChild(keepLines);
            styleParagraphProperties.AppendChild(spacingBetweenLines);
            styleParagraphProperties.AppendChild(outlineLevel);
            //run properties style
            StyleRunProperties styleRunProperties = new StyleRunProperties();
            RunFonts runFonts = new RunFonts()
            {
                AsciiTheme = ThemeFontValues.MajorHighAnsi,
                HighAnsiTheme = ThemeFontValues.MajorHighAnsi,
                EastAsiaTheme = ThemeFontValues.MajorEastAsia,
                ComplexScriptTheme = ThemeFontValues.MajorBidi
            };
            Bold bold = new Bold();
            BoldComplexScript boldComplexScript = new BoldComplexScript();
            // No ThemeShade is set, so the plain Accent1 colour is used and it looks lighter than
            // Heading 1.
            Color color = new Color()
            {
                Val = "4F81BD",
                ThemeColor = ThemeColorValues.Accent1
            };
            // Half-points again, so "26" is 13pt.
            FontSize fontSize = new FontSize()
            {
                Val = "26"
            };
            FontSizeComplexScript fontSizeComplexScript = new FontSizeComplexScript()
            {
                Val = "26"
            };
            styleRunProperties.AppendChild(runFonts);
            styleRunProperties.AppendChild(bold);
            styleRunProperties.AppendChild(boldComplexScript);
            styleRunProperties.AppendChild(color);
            styleRunProperties.AppendChild(fontSize);
            styleRunProperties.AppendChild(fontSizeComplexScript);

            style.AppendChild(styleName);
            style.AppendChild(basedOn);
            style.AppendChild(nextParagraphStyle);
            style.AppendChild(linkedStyle);
            style.AppendChild(uIPriority);
            style.AppendChild(primaryStyle);
            style.AppendChild(rsid);
            style.AppendChild(styleParagraphProperties);
            style.AppendChild(styleRunProperties);

            return style;
        }

        /// <summary>
        /// Builds the third-level heading with the same spacing and colour as Heading 2 and outline
        /// level 2.
        /// </summary>
        public static Style GenerateHeadingThreeStyle()
        {
            Style style = new Style()
            {
                Type = StyleValues.Paragraph,
                StyleId = $"Heading{3}"

            };

            StyleName styleName = new StyleName()
            {
                Val = "heading 3"
            };
            BasedOn basedOn = new BasedOn()
            {
                Val = "Normal"

            };
            NextParagraphStyle nextParagraphStyle = new NextParagraphStyle()
            {
                Val = "Normal"

            };
            LinkedStyle linkedStyle = new LinkedStyle()
            {
                Val = "Heading3Char"
            };
            UIPriority uIPriority = new UIPriority()
            {
                Val = 9
            };
            PrimaryStyle primaryStyle = new PrimaryStyle()
            {

            };

            Rsid rsid = new Rsid()
            {
                Val = "009C4F69"
            };

            //parahraph properties style
            StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties();
            KeepNext keepNext = new KeepNext();
            KeepLines keepLines = new KeepLines();

            SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines()
            {
                Before = "200",
                After = "0"
            };
            OutlineLevel outlineLevel = new OutlineLevel()
            {
                Val = 2
            };
            styleParagraphProperties.AppendChild(keepNext);
            styleParagraphProperties.AppendChild(keepLines);
            styleParagraphProperties.AppendChild(spacingBetweenLines);
            styleParagraphProperties.AppendChild(outlineLevel);
            //run properties style
            StyleRunProperties styleRunProperties = new StyleRunProperties();
            RunFonts runFonts = new RunFonts()
            {
                AsciiTheme = ThemeFontValues.MajorHighAnsi,
                HighAnsiTheme = ThemeFontValues.MajorHighAnsi,
                EastAsiaTheme = ThemeFontValues.MajorEastAsia,
                ComplexScriptTheme = ThemeFontValues.MajorBidi
            };
            Bold bold = new Bold();
            BoldComplexScript boldComplexScript = new BoldComplexScript();
            // No FontSize or FontSizeComplexScript follows, so the text size comes from Normal
            // through BasedOn.
            Color color = new Color()
            {
                Val = "4F81BD",
                ThemeColor = ThemeColorValues.Accent1
            };

            // Only four run properties are appended; the schema order still holds because the size
            // elements that would come last are omitted.
            styleRunProperties.AppendChild(runFonts);
            styleRunProperties.AppendChild(bold);
            styleRunProperties.AppendChild(boldComplexScript);
            styleRunProperties.AppendChild(color);

            style.AppendChild(styleName);
            style.AppendChild(basedOn);
            style.AppendChild(nextParagraphStyle);
            style.AppendChild(linkedStyle);
            style.AppendChild(uIPriority);
            style.AppendChild(primaryStyle);
            // The same rsid value is written in all three styles, as an attribute value only;
            // nothing in this class reads it.
            style.AppendChild(rsid);
            style.AppendChild(styleParagraphProperties);
            style.AppendChild(styleRunProperties);

            return style;
        }
    }
}
