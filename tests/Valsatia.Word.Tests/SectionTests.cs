/*
 * Checks section layout through a save and reopen: page size and margins, page and section breaks,
 * headers and footers of three types, and bullet and numbered lists. Where the library offers no
 * reader for a setting, the saved package is opened with the Open XML SDK and its elements are
 * inspected, which is what Elements is for.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace Valsatia.Word.Tests;

public class SectionTests : Files
{
    /// <summary>
    /// Opens the saved file read-only and returns every element of type T in the main document, in
    /// document order.
    /// </summary>
    static T[] Elements<T>(string path) where T : DocumentFormat.OpenXml.OpenXmlElement
    {
        using var package = WordprocessingDocument.Open(path, false);
        return package.MainDocumentPart!.Document!.Descendants<T>().ToArray();
    }

    [Fact]
    public void SetsPageSizesAndMargins()
    {
        var path = PathOf("page.docx");
        var document = Document.Create(path);
        var section = document.DefaultSection;
        // The page size is stored in twips, 11906 by 16838 for A4, together with the printer paper
        // code the assertion expects.
        section.SetPageSize(PrinterPaperCodes.A4);
        // Margins in mixed units: top 0.5 inch = 720 twips, right 2.54 cm = 1 inch, bottom 1000
        // twips = 1000/1440 inch, about 1.764 cm, and left 1.25 inches.
        section.PageMarginTop(Units.Inches, 0.5);
        section.PageMarginRight(Units.CM, 2.54);
        section.PageMarginBottom(Units.Twips, 1000);
        section.PageMarginLeft(Units.Inches, 1.25);
        document = Reopen(document, path);
        var size = Assert.Single(Elements<PageSize>(path));
        Assert.Equal((11906u, 16838u, (ushort)9), (size.Width!.Value, size.Height!.Value, size.Code!.Value));
        section = document.DefaultSection;
        Assert.False(section.PageIsLandscape);
        Assert.Equal(720, section.PageMarginTop(Units.Twips));
        Assert.Equal(1, section.PageMarginRight(Units.Inches), 3);
        Assert.Equal(2.54 * 1000 / 1440, section.PageMarginBottom(Units.CM), 3);
        Assert.Equal(1.25, section.PageMarginLeft(Units.Inches), 3);

        // A width of 29.7 cm over a height of 21 cm makes the page landscape, and the stored size
        // swaps to 16838 by 11906 twips.
        section.SetPageSize(29.7, 21, Units.CM, PrinterPaperCodes.A4);
        document = Reopen(document, path);
        Assert.True(document.DefaultSection.PageIsLandscape);
        size = Assert.Single(Elements<PageSize>(path));
        Assert.Equal((16838u, 11906u), (size.Width!.Value, size.Height!.Value));
        document.Dispose();
    }

    [Fact]
    public void BreaksPagesAndSections()
    {
        var path = PathOf("breaks.docx");
        var document = Document.Create(path);
        var first = document.AppendParagraph("first");
        var table = document.AppendTable(1, 1);
        // Each page break adds a paragraph: before "first", after the table and at the end, and
        // the section break adds one before "second section"; with the table not counted as a
        // paragraph, the breaks are paragraphs 0, 2 and 3, "first" is 1, the section break 4 and
        // "second section" 5.
        first.InsertPageBreakBefore();
        table.InsertPageBreakAfter();
        document.AppendPageBreak();
        document.AppendParagraph("second section").InsertSectionBreakBefore(SectionBreakTypes.NextPage);

        document = Reopen(document, path);
        Assert.True(document.Paragraph(0)!.IsPageBreak);
        Assert.True(document.Paragraph(0)!.Run(0)!.IsPageBreak);
        // The paragraph "first" itself is no page break, nor is its run.
        Assert.False(document.Paragraph(1)!.IsPageBreak);
        Assert.False(document.Paragraph(1)!.Run(0)!.IsPageBreak);
        // Items include tables, so item 2 is the table, while Paragraph(2) is the break after it.
        Assert.IsType<Table>(document.Item(2));
        Assert.True(document.Paragraph(2)!.IsPageBreak);
        Assert.True(document.Paragraph(3)!.IsPageBreak);
        Assert.Equal("second section", document.Paragraph(5)!.Text);
        var sections = Elements<SectionProperties>(path);
        // The section break gives two section properties: the one in the break paragraph, ending
        // the first section, and the body's final one.
        Assert.Equal(2, sections.Length);
        // The NextPage type sits on the later one, which describes how the second section starts;
        // the first has none.
        Assert.Equal(SectionMarkValues.NextPage, sections[1].GetFirstChild<SectionType>()!.Val!.Value);
        Assert.Null(sections[0].GetFirstChild<SectionType>());
        document.Dispose();
    }

    [Fact]
    public void MakesAndFindsHeadersAndFooters()
    {
        var path = PathOf("headers.docx");
        var document = Document.Create(path);
        // With false as the second argument, an absent header or footer returns null instead of
        // being created.
        Assert.Null(document.Header(HeaderFooterTypes.Default, false));
        Assert.Null(document.Footer(HeaderFooterTypes.First, false));
        foreach (var type in new[] { HeaderFooterTypes.Default, HeaderFooterTypes.First, HeaderFooterTypes.Even })
        {
            document.Header(type, true)!.AppendParagraph($"header {type}");
            // Footers can hold tables; the cell text is appended after the paragraph a new cell
            // starts with.
            document.Footer(type, true)!.AppendTable(1, 1).Cell(0, 0).AppendParagraph($"footer {type}");
        }
        document.AppendParagraph("body");

        document = Reopen(document, path);
        foreach (var type in new[] { HeaderFooterTypes.Default, HeaderFooterTypes.First, HeaderFooterTypes.Even })
        {
            // Index 0 is the paragraph a new header or footer starts with, so the appended text is
            // at 1; Footer with true on an existing footer returns that footer, as its text shows.
            Assert.Equal($"header {type}", document.Header(type, false)!.Paragraph(1)!.Text);
            Assert.Equal($"footer {type}", document.Footer(type, true)!.Table(0).Cell(0, 0).Paragraph(1)!.Text);
        }
        // A first-page header needs the section's title page setting and an even header the
        // settings' even-and-odd flag, and one header part exists for each of the three types.
        Assert.Single(Elements<TitlePage>(path));
        using var package = WordprocessingDocument.Open(path, false);
        Assert.NotNull(package.MainDocumentPart!.DocumentSettingsPart!.Settings!.GetFirstChild<EvenAndOddHeaders>());
        Assert.Equal(3, package.MainDocumentPart.HeaderParts.Count());
        document.Dispose();
    }

    [Fact]
    public void PutsParagraphsIntoLists()
    {
        var path = PathOf("lists.docx");
        var document = Document.Create(path);
        // CreateListIndent(true) makes a bullet list and false a decimal one.
        var bullets = document.CreateListIndent(true)!;
        var numbers = document.CreateListIndent(false)!;
        // A new list is not abstract; SetListIndent refuses level 9 below, and the test uses
        // levels 0 and 1.
        Assert.Equal((NumberingTypes.TypeBullet, 9L, false), (bullets.Type, bullets.Level, bullets.IsAbstract));
        Assert.Equal(NumberingTypes.TypeDecimal, numbers.Type);
        document.AppendParagraph("bullet").SetListIndent(bullets, 0);
        document.AppendParagraph("sub bullet").SetListIndent(bullets, 1);
        document.AppendParagraph("number").SetListIndent(numbers, 0);
        var removed = document.AppendParagraph("not listed");
        removed.SetListIndent(numbers, 1);
        // Passing null takes the paragraph out of its list, so after saving it reads "none".
        removed.SetListIndent(null!, 0);
        Assert.Throws<WordException>(() => removed.SetListIndent(numbers, 9));

        document = Reopen(document, path);
        using var package = WordprocessingDocument.Open(path, false);
        var numbering = package.MainDocumentPart!.NumberingDefinitionsPart!.Numbering!;
        // Follows a paragraph's numbering id to its instance, then to the abstract definition and
        // the level at the paragraph's level index, and reports that level's format and index, or
        // "none" when there is no numbering.
        string Format(DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph)
        {
            var properties = paragraph.ParagraphProperties?.NumberingProperties;
            if (properties == null) return "none";
            var abstractId = numbering.Elements<NumberingInstance>().Single(n => n.NumberID!.Value == properties.NumberingId!.Val!.Value).AbstractNumId!.Val!.Value;
            var level = numbering.Elements<AbstractNum>().Single(a => a.AbstractNumberId!.Value == abstractId).Elements<Level>().ElementAt(properties.NumberingLevelReference!.Val!.Value);
            return $"{level.NumberingFormat!.Val!.InnerText}/{properties.NumberingLevelReference!.Val!.Value}";
        }
        var body = package.MainDocumentPart.Document!.Body!.Elements<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().ToArray();
        Assert.Equal(new[] { "bullet/0", "bullet/1", "decimal/0", "none" }, body.Select(Format));
        document.Dispose();
    }
}
