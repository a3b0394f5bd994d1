/*
 * Reads and changes fields and bookmarks in packages written as another program would write them.
 * Field builds a complex field from begin, instruction, separate, result and end runs, and Simple
 * builds a fldSimple element; the tests show that the library folds each complex field into one
 * logical run of five parts, lets its result text be replaced, and fills merge fields by name in
 * the body and in a header. Bookmarks are renamed under a uniqueness rule and removed together
 * with their start and end marks.
 */
using Xunit;

namespace Valsatia.Word.Tests;

public class FieldTests : Files
{
    /// <summary>
    /// The five runs become the five complex run parts: BeginField, the instruction, SeparateField,
    /// the result and EndField; begin can carry extra attributes such as a lock, and format puts
    /// run properties on the result run.
    /// </summary>
    static string Field(string instruction, string result, string begin = "<w:fldChar w:fldCharType=\"begin\"/>", string format = "") =>
        $"<w:r>{begin}</w:r><w:r><w:instrText xml:space=\"preserve\"> {instruction} </w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r>{format}<w:t>{result}</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r>";

    /// <summary>
    /// A single-element field whose instruction is an attribute and whose result is one run.
    /// </summary>
    static string Simple(string instruction, string result) => $"<w:fldSimple w:instr=\" {instruction} \"><w:r><w:t>{result}</w:t></w:r></w:fldSimple>";

    [Fact]
    public void RenamesAndRemovesBookmarks()
    {
        var path = Package("bookmarks.docx",
            "<w:p><w:bookmarkStart w:id=\"0\" w:name=\"Top\"/><w:r><w:t>one</w:t></w:r><w:bookmarkEnd w:id=\"0\"/></w:p>"
            + "<w:p><w:bookmarkStart w:id=\"1\" w:name=\"Middle\"/><w:r><w:t>two</w:t></w:r></w:p><w:p><w:bookmarkEnd w:id=\"1\"/><w:bookmarkStart w:id=\"2\" w:name=\"End\"/><w:r><w:t>three</w:t></w:r><w:bookmarkEnd w:id=\"2\"/></w:p>");
        var document = Document.Open(path);
        var bookmarks = document.GetBookmarks();
        Assert.Equal(new[] { "Top", "Middle", "End" }, bookmarks.Select(b => b.Name));
        // An empty name and a name another bookmark already has are both refused.
        Assert.Throws<WordException>(() => bookmarks[0].Name = "");
        Assert.Throws<WordException>(() => bookmarks[0].Name = "End");
        bookmarks[0].Name = "Start";
        document.RemoveBookmark(bookmarks[1]);

        document = Reopen(document, path);
        Assert.Equal(new[] { "Start", "End" }, document.GetBookmarks().Select(b => b.Name));
        Assert.Equal("two", document.Paragraph(1)!.Text);
        // Removal keeps the bookmarked text but leaves no element carrying the bookmark's id in
        // the saved XML.
        Assert.DoesNotContain("w:id=\"1\"", System.Text.Encoding.UTF8.GetString(ZipPart(path, "word/document.xml")));
        document.Dispose();
    }

    /// <summary>
    /// Reads one part of the saved package as raw bytes, so the XML the library wrote can be
    /// inspected directly.
    /// </summary>
    static byte[] ZipPart(string path, string part)
    {
        using var zip = System.IO.Compression.ZipFile.OpenRead(path);
        using var stream = new MemoryStream();
        zip.GetEntry(part)!.Open().CopyTo(stream);
        return stream.ToArray();
    }

    [Fact]
    public void ReadsAFieldAsOneLogicalRun()
    {
        var path = Package("fields.docx",
            "<w:p><w:r><w:t xml:space=\"preserve\">Date: </w:t></w:r>" + Field("DATE \\@ \"d MMMM yyyy\"", "10 December 2026")
            + "<w:hyperlink w:anchor=\"Top\"><w:r><w:t>top</w:t></w:r></w:hyperlink>"
            + Field("PAGE", "3", "<w:fldChar w:fldCharType=\"begin\" w:fldLock=\"1\"/>") + Field("HYPERLINK \"https://example.org\"", "site") + "</w:p>");
        var document = Document.Open(path);
        var paragraph = document.Paragraph(0)!;
        // RunCount counts the 16 physical runs outside the hyperlink: one plain run plus five for
        // each of three fields. LogicalRunCount folds each field into one, giving 1 + 3 = 4, and
        // ParagraphItemCount adds the hyperlink, giving 5.
        Assert.Equal((16L, 4L, 5L), (paragraph.RunCount, paragraph.LogicalRunCount, paragraph.ParagraphItemCount));
        // Text joins the plain text, each field's result without its instruction, and the
        // hyperlink's text.
        Assert.Equal("Date: 10 December 2026top3site", paragraph.Text);
        var plain = paragraph.Run(0)!;
        // A plain run has no parts, no field type and no field data, and asking for part 0 throws.
        Assert.Equal((0L, ComplexRunFieldTypes.None, "", FieldSeparators.None), (plain.ComplexRunPartCount, plain.ComplexRunPartType, plain.ComplexRunFieldData, plain.FieldSeparator));
        Assert.Throws<WordException>(() => plain.ComplexRunPart(0));

        var date = paragraph.Run(1)!;
        Assert.Equal((5L, ComplexRunFieldTypes.DateField), (date.ComplexRunPartCount, date.ComplexRunPartType));
        // ComplexRunFieldData is the instruction trimmed, while the part's InstrText below keeps
        // its surrounding spaces.
        Assert.Equal("DATE \\@ \"d MMMM yyyy\"", date.ComplexRunFieldData);
        Assert.Equal("10 December 2026", date.Text);
        Assert.Equal(new[] { FieldSeparators.BeginField, FieldSeparators.None, FieldSeparators.SeparateField, FieldSeparators.None, FieldSeparators.EndField },
            Enumerable.Range(0, 5).Select(i => date.ComplexRunPart(i)!.FieldSeparator));
        Assert.Equal(" DATE \\@ \"d MMMM yyyy\" ", date.ComplexRunPart(1)!.InstrText);
        // Parts are numbered 0 to 4, so 5 is out of range and throws.
        Assert.Throws<WordException>(() => date.ComplexRunPart(5));
        var page = paragraph.Run(2)!;
        // The w:fldLock attribute on the begin mark reads as FieldSeparatorLock; the date field's
        // begin mark has none.
        Assert.Equal((ComplexRunFieldTypes.PageNumberField, true, false), (page.ComplexRunPartType, page.ComplexRunPart(0)!.FieldSeparatorLock, date.ComplexRunPart(0)!.FieldSeparatorLock));
        Assert.Equal((ComplexRunFieldTypes.HyperlinkField, "HYPERLINK \"https://example.org\""), (paragraph.Run(3)!.ComplexRunPartType, paragraph.Run(3)!.ComplexRunFieldData));
        // Logical runs go from 0 to 3; the hyperlink is not one of them.
        Assert.Null(paragraph.Run(4));

        // Setting a field run's text replaces its result and keeps it a field, as the unchanged
        // LogicalRunCount after reopening shows.
        page.Text = "4";
        document = Reopen(document, path);
        Assert.Equal("4", document.Paragraph(0)!.Run(2)!.Text);
        Assert.Equal(4, document.Paragraph(0)!.LogicalRunCount);
        document.Dispose();
    }

    [Fact]
    public void FillsMergeFieldsInBodyAndHeader()
    {
        var path = Package("merge.docx",
            "<w:p><w:r><w:t xml:space=\"preserve\">Dear </w:t></w:r>" + Field("MERGEFIELD FirstName \\* MERGEFORMAT", "«FirstName»", format: "<w:rPr><w:b/></w:rPr>")
            + "<w:r><w:t xml:space=\"preserve\"> </w:t></w:r>" + Field("MERGEFIELD \"LastName\"", "«LastName»") + Field("DATE", "today") + "</w:p>"
            + "<w:p>" + Simple("MERGEFIELD firstname", "«FirstName»") + Simple("MERGEFIELD City", "«City»") + "</w:p>"
            + "<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rId1\"/></w:sectPr>",
            ("word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/header\" Target=\"header1.xml\"/></Relationships>"),
            ("word/header1.xml", $"<w:hdr {W}><w:p><w:r><w:t xml:space=\"preserve\">For </w:t></w:r>" + Simple("MERGEFIELD FirstName \\* Upper", "«FirstName»") + "</w:p></w:hdr>"));
        var document = Document.Open(path);
        // A run that is not a merge field refuses ApplyFieldData.
        Assert.Throws<WordException>(() => document.Paragraph(0)!.Run(0)!.ApplyFieldData("FirstName", "x"));
        // Applied to the document, the value fills FirstName in the complex field, in the simple
        // field whose name is written in lower case, and in the header; City and the other fields
        // are left alone.
        document.ApplyFieldData("FirstName", "Ada");
        var lastName = document.Paragraph(0)!.Run(3)!;
        // A name the run's field does not hold leaves all five parts in place.
        lastName.ApplyFieldData("City", "London");
        Assert.Equal(5L, lastName.ComplexRunPartCount);
        // The instruction quotes the name, which still matches; filling turns the field into a
        // plain run of the value with no parts left.
        lastName.ApplyFieldData("LastName", "Lovelace");
        Assert.Equal((0L, "Lovelace"), (lastName.ComplexRunPartCount, lastName.Text));

        document = Reopen(document, path);
        var paragraph = document.Paragraph(0)!;
        Assert.Equal("Dear Ada Lovelacetoday", paragraph.Text);
        // The filled run keeps the bold formatting of the field's result run.
        Assert.Equal((BooleanAttribute.Yes, 0L), (paragraph.Run(1)!.Bold, paragraph.Run(1)!.ComplexRunPartCount));
        Assert.Equal(ComplexRunFieldTypes.DateField, paragraph.Run(4)!.ComplexRunPartType);
        // The City simple field was never filled, so it keeps its placeholder result.
        Assert.Equal("Ada«City»", document.Paragraph(1)!.Text);
        // The header's value is written as given, not upper-cased for the \* Upper switch.
        Assert.Equal("For Ada", document.Header(HeaderFooterTypes.Default, false)!.Paragraph(0)!.Text);
        document.Dispose();
    }
}
