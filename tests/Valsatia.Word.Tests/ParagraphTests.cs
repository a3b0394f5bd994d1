/*
 * Checks paragraph and run formatting through a save and reopen. Paragraphs are inserted around
 * another, aligned and indented in mixed units; runs get bold, underline with colour,
 * strikethrough, caps, spacing, highlight, colour, superscript and language, and some settings are
 * then cleared to show that clearing removes them. Hyperlinks are checked both through the library
 * and directly in the package with the Open XML SDK.
 */
using DocumentFormat.OpenXml.Packaging;
using Objo.Runtime.Abstractions;
using Xunit;

namespace Valsatia.Word.Tests;

public class ParagraphTests : Files
{
    [Fact]
    public void InsertsParagraphsAndKeepsAlignmentAndIndents()
    {
        var path = PathOf("layout.docx");
        var document = Document.Create(path);
        var middle = document.AppendParagraph("middle");
        middle.InsertParagraphBefore("before");
        // InsertParagraphAfter returns the new paragraph, so its alignment can be set directly.
        middle.InsertParagraphAfter("after")!.Alignment = Alignments.Right;
        middle.Alignment = Alignments.Center;
        // Indents in mixed units: left 1 inch = 1440 twips, right 2.54 cm, also one inch, and
        // first line -360 twips, a hanging indent of a quarter inch.
        middle.LeftIndent(Units.Inches, 1);
        middle.RightIndent(Units.CM, 2.54);
        middle.FirstLineIndent(Units.Twips, -360);

        document = Reopen(document, path);
        Assert.Equal(new[] { "before", "middle", "after" }, Enumerable.Range(0, 3).Select(i => document.Paragraph(i)!.Text));
        var paragraph = document.Paragraph(1)!;
        Assert.Equal(Alignments.Center, paragraph.Alignment);
        // A paragraph never aligned reads NotSet, and one never indented reads 0.
        Assert.Equal(Alignments.NotSet, document.Paragraph(0)!.Alignment);
        Assert.Equal(1440, paragraph.LeftIndent(Units.Twips));
        // Readings convert to any unit, so 1440 twips reads back as 2.54 cm and the right indent
        // as 1 inch, to 3 places.
        Assert.Equal(2.54, paragraph.LeftIndent(Units.CM), 3);
        Assert.Equal(1, paragraph.RightIndent(Units.Inches), 3);
        Assert.Equal(-0.25, paragraph.FirstLineIndent(Units.Inches), 3);
        Assert.Equal(0, document.Paragraph(0)!.LeftIndent(Units.Twips));

        // Setting NotSet removes the alignment, and a first-line indent of 1 cm replaces the
        // hanging one.
        paragraph.Alignment = Alignments.NotSet;
        paragraph.FirstLineIndent(Units.CM, 1);
        document = Reopen(document, path);
        Assert.Equal(Alignments.NotSet, document.Paragraph(1)!.Alignment);
        Assert.Equal(1, document.Paragraph(1)!.FirstLineIndent(Units.CM), 2);
        Assert.Equal(Alignments.Right, document.Paragraph(2)!.Alignment);
        document.Dispose();
    }

    [Fact]
    public void RunFormattingSurvivesSaving()
    {
        var path = PathOf("runs.docx");
        var document = Document.Create(path);
        var run = document.AppendParagraph("formatted").Run(0)!;
        run.Bold = BooleanAttribute.Yes;
        // Italic No is stored as an explicit off, distinct from NotSet, which is what the
        // untouched Bold of the second run reads back as.
        run.Italic = BooleanAttribute.No;
        // ObjoColour alpha 0 is opaque; the underline here is blue and the text colour below red.
        run.SetUnderlineWithColor(UnderlineStyles.DoubleLine, new ObjoColour(0, 0, 0, 255));
        run.Strikethrough = StrikeThroughs.DoubleLine;
        run.Caps = TextCaps.SmallCaps;
        run.Spacing = 40;
        run.HighlightColor = HighlightColors.Yellow;
        run.TextColor = new ObjoColour(0, 255, 0, 0);
        run.VerticalAlignment = VerticalAlignments.Superscript;
        run.LanguageCode = "de-DE";
        var plain = document.AppendParagraph("a\tb\tc").Run(0)!;
        // Each setting on this run is made and then cleared or reset, so the reopened run shows
        // none of them except the Wave underline style, whose colour alone is cleared.
        plain.Caps = TextCaps.Caps;
        plain.Caps = TextCaps.None;
        plain.TextColor = new ObjoColour(0, 1, 2, 3);
        plain.ClearTextColor();
        plain.SetUnderlineWithColor(UnderlineStyles.Wave, new ObjoColour(0, 9, 9, 9));
        plain.ClearUnderlineColor();
        plain.Strikethrough = StrikeThroughs.None;
        // Tab segments are the pieces between tabs, numbered from 0: "a\tb\tc" has three, and
        // replacing segment 1 gives "a\tB\tc"; index 3 and index -1 are out of range and throw.
        plain.TabSegmentText(1, "B");
        Assert.Throws<WordException>(() => plain.TabSegmentText(3, "x"));
        Assert.Throws<WordException>(() => plain.TabSegmentText(-1));
        // A newline in the run text is kept as a line break and reads back as "\n".
        document.AppendParagraph("").AppendRun("line one\nline two");

        document = Reopen(document, path);
        run = document.Paragraph(0)!.Run(0)!;
        Assert.Equal(BooleanAttribute.Yes, run.Bold);
        Assert.Equal(BooleanAttribute.No, run.Italic);
        Assert.Equal(UnderlineStyles.DoubleLine, run.Underline);
        Assert.True(run.HasUnderlineColor);
        Assert.Equal((0, 0, 255), (run.UnderlineColor.Red, run.UnderlineColor.Green, run.UnderlineColor.Blue));
        Assert.Equal(StrikeThroughs.DoubleLine, run.Strikethrough);
        Assert.Equal(TextCaps.SmallCaps, run.Caps);
        Assert.Equal(40, run.Spacing);
        Assert.Equal(HighlightColors.Yellow, run.HighlightColor);
        Assert.Equal((0, 255, 0, 0), (run.TextColor.Alpha, run.TextColor.Red, run.TextColor.Green, run.TextColor.Blue));
        Assert.Equal(VerticalAlignments.Superscript, run.VerticalAlignment);
        Assert.Equal("de-DE", run.LanguageCode);

        plain = document.Paragraph(1)!.Run(0)!;
        Assert.Equal(TextCaps.None, plain.Caps);
        Assert.False(plain.HasTextColor);
        Assert.False(plain.HasUnderlineColor);
        // An absent colour reads with alpha 255, fully transparent.
        Assert.Equal((255, 255), (plain.TextColor.Alpha, plain.UnderlineColor.Alpha));
        Assert.Equal(UnderlineStyles.Wave, plain.Underline);
        Assert.Equal(StrikeThroughs.None, plain.Strikethrough);
        Assert.Equal(BooleanAttribute.NotSet, plain.Bold);
        Assert.Equal("a\tB\tc", plain.Text);
        Assert.Equal(3, plain.TabSegmentCount);
        Assert.Equal("c", plain.TabSegmentText(2));
        Assert.Equal("line one\nline two", document.Paragraph(2)!.Text);
        document.Dispose();
    }

    [Fact]
    public void HyperlinksKeepAddressTooltipAndRuns()
    {
        var path = PathOf("links.docx");
        var document = Document.Create(path);
        var paragraph = document.AppendParagraph("See ");
        // An empty address is refused.
        Assert.Throws<WordException>(() => paragraph.AppendHyperlink("nowhere", ""));
        // The address holds "?" and "&" to check that it is stored unchanged in the relationship.
        var link = paragraph.AppendHyperlink("the site", "https://example.org/a?b=c&d")!;
        link.Tooltip = "Opens the site";
        link.AppendRun(" now");
        link.AppendRun(" or never");
        // Run 0 is the link text, so Run(2) is " or never", leaving the link two runs.
        link.RemoveRun(link.Run(2));

        document = Reopen(document, path);
        paragraph = document.Paragraph(0)!;
        Assert.Equal("See the site now", paragraph.Text);
        using (var package = WordprocessingDocument.Open(path, false))
        {
            // The address lives in a single hyperlink relationship of the main part, which the
            // element refers to by its id.
            var relationship = Assert.Single(package.MainDocumentPart!.HyperlinkRelationships);
            Assert.Equal("https://example.org/a?b=c&d", relationship.Uri.OriginalString);
            var element = Assert.Single(package.MainDocumentPart!.Document!.Body!.Descendants<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>());
            Assert.Equal(relationship.Id, element.Id?.Value);
            Assert.Equal("Opens the site", element.Tooltip?.Value);
            Assert.Equal(2, element.ChildElements.Count);
        }
        // Runs inside the hyperlink are not paragraph runs: only "See " counts, while
        // ParagraphItemCount counts it and the hyperlink.
        Assert.Equal(1, paragraph.RunCount);
        Assert.Equal(2, paragraph.ParagraphItemCount);
        document.Dispose();
    }
}
