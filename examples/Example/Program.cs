// Uses Valsatia.Word as a caller would: creates a document at the path given, saves it, opens it again
// and prints what it holds.
using Valsatia.Word;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: Example <path of a new .docx>");
    return 1;
}

using (var document = Document.Create(args[0]))
{
    document.Title = "Quarterly report";
    document.Creator = "Valsatia.Word example";
    document.AppendParagraph("Sales rose in every region this quarter.");
    document.AppendParagraph("The north grew fastest, the south steadiest.");
    document.AppendParagraph("Next quarter we open two new offices.");
    document.Save();
}

using (var document = Document.Open(args[0]))
{
    Console.WriteLine($"Title: {document.Title}");
    Console.WriteLine($"Creator: {document.Creator}");
    for (long i = 0; i < document.ParagraphCount; i++)
    {
        using var paragraph = document.Paragraph(i)!;
        Console.WriteLine(paragraph.Text);
    }
}
return 0;
