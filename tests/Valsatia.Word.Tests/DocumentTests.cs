/*
 * Exercises the Document lifecycle end to end: creating, appending and removing paragraphs, saving
 * in place or to a copy, reopening, and the WordException raised for bad paths and for files that
 * are no Word package. It also round-trips the core properties and their dates with UTC offsets.
 * Most saves go through Files.Reopen, so each saved file must pass the Open XML validator before
 * it is read again.
 */
using Xunit;

namespace Valsatia.Word.Tests;

public class DocumentTests : Files
{
    [Fact]
    public void CreatesSavesAndReopensParagraphs()
    {
        var path = PathOf("a.docx");
        var document = Document.Create(path);
        foreach (var text in new[] { "one", "two", "three" })
        {
            document.AppendParagraph(text);
        }

        document = Reopen(document, path);
        // ItemCount counts every body item, tables included; this body holds only paragraphs, so
        // both counts agree.
        Assert.Equal(3, document.ParagraphCount);
        Assert.Equal(3, document.ItemCount);
        Assert.Equal(new[] { "one", "two", "three" }, Enumerable.Range(0, 3).Select(i => document.Paragraph(i)!.Text));
        Assert.IsType<Paragraph>(document.Item(1));
        // An index past the last paragraph returns null rather than throwing.
        Assert.Null(document.Paragraph(3));

        document.RemoveItem(document.Paragraph(1)!);
        var copy = PathOf("b.docx");
        // SaveAs writes the changed document to the new path only; the original file keeps all
        // three paragraphs, as checked below.
        document.SaveAs(copy);
        document.Dispose();
        AssertValid(copy);
        using var reopened = Document.Open(copy);
        Assert.Equal(new[] { "one", "three" }, Enumerable.Range(0, 2).Select(i => reopened.Paragraph(i)!.Text));
        using (var original = Document.Open(path))
        {
            Assert.Equal(3, original.ParagraphCount);
        }

        // Creation refuses an empty path, a file that already exists and a folder that does not;
        // SaveAs likewise refuses an empty path and will not overwrite an existing file.
        Assert.Throws<WordException>(() => Document.Create(""));
        Assert.Throws<WordException>(() => Document.Create(path));
        Assert.Throws<WordException>(() => reopened.SaveAs(""));
        Assert.Throws<WordException>(() => reopened.SaveAs(path));
        Assert.Throws<WordException>(() => Document.Create(PathOf("missing/c.docx")));
    }

    [Fact]
    public void OpenRefusesWhatIsNoWordDocumentAndReadsAnotherProgramsFile()
    {
        Assert.Throws<WordException>(() => Document.Open(""));
        // Open fails on an empty path, a directory, a missing file, plain text and a zip that has
        // no main document part.
        Assert.Throws<WordException>(() => Document.Open(Path.GetTempPath()));
        Assert.Throws<WordException>(() => Document.Open(PathOf("missing.docx")));
        File.WriteAllText(PathOf("text.docx"), "plain text");
        Assert.Throws<WordException>(() => Document.Open(PathOf("text.docx")));
        using (var zip = System.IO.Compression.ZipFile.Open(PathOf("empty.docx"), System.IO.Compression.ZipArchiveMode.Create))
        {
            zip.CreateEntry("readme.txt");
        }
        Assert.Throws<WordException>(() => Document.Open(PathOf("empty.docx")));

        // Two runs, the first with a preserved trailing space, join into one paragraph text; the
        // second keeps its bold formatting and its own text.
        var path = Package("other.docx", "<w:p><w:r><w:t xml:space=\"preserve\">Hello </w:t></w:r><w:r><w:rPr><w:b/></w:rPr><w:t>world</w:t></w:r></w:p>");
        using var document = Document.Open(path);
        using var paragraph = document.Paragraph(0)!;
        Assert.Equal("Hello world", paragraph.Text);
        Assert.Equal(2, paragraph.RunCount);
        Assert.Equal("world", paragraph.Run(1)!.Text);
        Assert.Null(paragraph.Run(2));
    }

    [Fact]
    public void PropertiesAndDatesSurviveSaving()
    {
        var path = PathOf("p.docx");
        var document = Document.Create(path);
        // A new document has no dates, which read back as DateTime.MinValue, and an empty title.
        Assert.Equal(DateTime.MinValue, document.CreatedDate);
        Assert.Equal(DateTime.MinValue, document.ModifiedDate);
        Assert.Equal("", document.Title);
        document.Creator = "Ada";
        document.LastModifiedBy = "Grace";
        document.Subject = "Engines";
        // Title holds XML special characters and Description non-ASCII text, so both must be
        // escaped and encoded correctly on save.
        document.Title = "Notes & <sketches>";
        document.Keywords = "analytical, difference";
        document.Description = "Über die Maschine";
        document.CreatedDate = new DateTime(2026, 12, 10, 9, 30, 0);
        document.CreatedDateSecondsFromUTC = 7200;
        document.ModifiedDate = new DateTime(2026, 12, 11, 23, 5, 59);
        // Offsets are seconds east of UTC: 7200 is two hours ahead, and -5*3600-1800 = -19800 is
        // five and a half hours behind.
        document.ModifiedDateSecondsFromUTC = -5 * 3600 - 1800;

        document = Reopen(document, path);
        Assert.Equal(new[] { "Ada", "Grace", "Engines", "Notes & <sketches>", "analytical, difference", "Über die Maschine" },
            new[] { document.Creator, document.LastModifiedBy, document.Subject, document.Title, document.Keywords, document.Description });
        Assert.Equal(new DateTime(2026, 12, 10, 9, 30, 0), document.CreatedDate);
        Assert.Equal(7200, document.CreatedDateSecondsFromUTC);
        Assert.Equal(new DateTime(2026, 12, 11, 23, 5, 59), document.ModifiedDate);
        Assert.Equal(-5 * 3600 - 1800, document.ModifiedDateSecondsFromUTC);

        // Changing a date keeps its offset: moving the created time one hour later leaves 7200,
        // and reassigning the modified date leaves -19800.
        document.CreatedDate = document.CreatedDate.AddHours(1);
        document.ModifiedDate = document.ModifiedDate;
        Assert.Equal((new DateTime(2026, 12, 10, 10, 30, 0), 7200L), (document.CreatedDate, document.CreatedDateSecondsFromUTC));
        Assert.Equal(-5 * 3600 - 1800, document.ModifiedDateSecondsFromUTC);
        document.Dispose();
    }
}
