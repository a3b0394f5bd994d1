/*
 * Base class for the tests, giving each test instance its own temporary folder, which Dispose
 * deletes once xUnit has run that test. Reopen saves, closes and validates a document before
 * opening it again, and Package writes .docx files by hand so the library is also tried on files
 * it did not write itself.
 */
using System.IO.Compression;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using Xunit;

namespace Valsatia.Word.Tests;

// Temporary files for a test, packages written as another program would, and the validity check.
public abstract class Files : IDisposable
{
    /// <summary>
    /// Namespace declarations for the w and r prefixes, spliced into the hand-written document and
    /// header roots.
    /// </summary>
    public const string W = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
    readonly string folder = Directory.CreateTempSubdirectory("valsatia-word-").FullName;

    public string PathOf(string name) => Path.Combine(folder, name);

    public void Dispose() => Directory.Delete(folder, true);

    // Saves, checks that Word would take the file, and opens it again.
    public static Document Reopen(Document document, string path)
    {
        // The document is disposed before validation so the validator reads the finished file
        // rather than one still held open.
        document.Save();
        document.Dispose();
        AssertValid(path);
        return Document.Open(path);
    }

    public static void AssertValid(string path)
    {
        using var package = WordprocessingDocument.Open(path, false);
        // Each validation error is turned into its part, XPath and description, which together
        // form the failure message.
        var errors = new OpenXmlValidator(FileFormatVersions.Microsoft365).Validate(package)
            .Select(e => $"{e.Path?.PartUri} {e.Path?.XPath}: {e.Description}");
        Assert.True(!errors.Any(), string.Join("\n", errors));
    }

    // A .docx of the given body XML and further parts (XML, or other data as text), as another program writes it.
    public string Package(string name, string body, params (string Part, string Xml)[] more)
    {
        var path = PathOf(name);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        void Add(string part, string xml)
        {
            using var writer = new StreamWriter(zip.CreateEntry(part).Open());
            // Parts whose names end in "ml", such as .xml, or in ".rels" get an XML declaration;
            // media parts are written as the text given.
            writer.Write(part.EndsWith("ml") || part.EndsWith(".rels") ? "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml : xml);
        }
        // Content types cover rels, xml, png and svg by extension and name the main document and
        // header1.xml explicitly, even when no header part is added.
        Add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Default Extension=\"png\" ContentType=\"image/png\"/><Default Extension=\"svg\" ContentType=\"image/svg+xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/><Override PartName=\"/word/header1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml\"/></Types>");
        Add("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
        // An empty sectPr closes the body unless the given body already carries its own section
        // properties, as the merge test's header reference does.
        Add("word/document.xml", $"<w:document {W}><w:body>{body}{(body.Contains("<w:sectPr") ? "" : "<w:sectPr/>")}</w:body></w:document>");
        foreach (var (part, xml) in more)
        {
            Add(part, xml);
        }
        return path;
    }
}
