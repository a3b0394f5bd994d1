/*
 * Tests for paragraph, character and table styles: creating them, changing their formatting and
 * attaching them to runs and tables. Each test builds a new document, makes changes, and calls
 * Reopen. It then checks the values read from the returned document, and later checks read from
 * that document rather than the earlier object. Failure cases are checked by expecting a
 * WordException.
 */
using Objo.Runtime.Abstractions;
using Xunit;

namespace Valsatia.Word.Tests;

public class StyleTests : Files
{
    [Fact]
    public void AddsStylesAndFindsThemWithTheirParents()
    {
        var path = PathOf("styles.docx");
        var document = Document.Create(path);
        // A new document has exactly one paragraph style, and it is used below as the parent of
        // the added heading.
        var normal = Assert.Single(document.ParagraphStyles);
        normal.Alignment = Alignments.Center;
        var heading = document.AddNewParagraphStyle("Heading", "My Heading", normal)!;
        heading.Alignment = Alignments.Right;
        // The null-forgiving operator shows that the Add methods return a nullable style.
        var emphasis = document.AddNewCharacterStyle("Emphasis", "Emphasis", null)!;
        document.AddNewCharacterStyle("Strong", "Strong", emphasis);
        document.AddNewTableStyle("Grid", "Grid", null);
        // The id "Emphasis" is already taken, so a second style with it is refused even though its
        // name differs.
        Assert.Throws<WordException>(() => document.AddNewCharacterStyle("Emphasis", "Other", null));
        // An empty display name is refused, and so is an empty id on the next line.
        Assert.Throws<WordException>(() => document.AddNewParagraphStyle("Empty", "", null));
        Assert.Throws<WordException>(() => document.AddNewTableStyle("", "No id", null));
        // Called with false, only the one added table style is counted; called with true, the
        // count is 2. The repeated call shows a second call with true still gives 2.
        Assert.Single(document.TableStyles(false));
        Assert.Equal(2, document.TableStyles(true).Length);
        Assert.Equal(2, document.TableStyles(true).Length);

        document = Reopen(document, path);
        var paragraphStyles = document.ParagraphStyles;
        // The order is fixed: the style with no parent comes first and the heading second. The
        // heading keeps its own Right alignment, and its parent keeps the Center set on the
        // original style.
        Assert.Equal(2, paragraphStyles.Length);
        Assert.Null(paragraphStyles[0].ParentStyle);
        Assert.Equal(Alignments.Right, paragraphStyles[1].Alignment);
        Assert.Equal(Alignments.Center, paragraphStyles[1].ParentStyle!.Alignment);
        var characterStyles = document.CharacterStyles;
        Assert.Equal(2, characterStyles.Length);
        Assert.Null(characterStyles[0].ParentStyle);
        Assert.NotNull(characterStyles[1].ParentStyle);
        // After Reopen the call with false reports 2 table styles, where it reported 1 before.
        var tableStyles = document.TableStyles(false);
        Assert.Equal(2, tableStyles.Length);
        Assert.Null(tableStyles[0].ParentStyle);
        document.Dispose();
    }

    [Fact]
    public void FormatsACharacterStyleAndTheDocumentDefaults()
    {
        var path = PathOf("formats.docx");
        var document = Document.Create(path);
        var style = document.AddNewCharacterStyle("Loud", "Loud", null)!;
        style.FontName = "Liberation Sans";
        style.FontSize = 14;
        style.Bold = BooleanAttribute.Yes;
        // From the checks below, the colour arguments are in alpha, red, green, blue order, so
        // this is red 200 and the underline colour is blue 200.
        style.TextColor = new ObjoColour(0, 200, 0, 0);
        style.SetUnderlineWithColor(UnderlineStyles.Wave, new ObjoColour(0, 0, 0, 200));
        style.Strikethrough = StrikeThroughs.SingleLine;
        var defaults = document.DocumentDefaults!;
        defaults.FontName = "Liberation Serif";
        defaults.FontSize = 11;
        defaults.Italic = BooleanAttribute.No;
        defaults.TextColor = new ObjoColour(0, 1, 2, 3);
        // The text colour is set and then cleared, so after Reopen HasTextColor is false and
        // TextColor reads with alpha 255 instead of the values given here.
        defaults.ClearTextColor();

        document = Reopen(document, path);
        style = document.CharacterStyles[0];
        // FontSize compares as a long, hence 14L.
        Assert.Equal(("Liberation Sans", 14L, BooleanAttribute.Yes), (style.FontName, style.FontSize, style.Bold));
        Assert.True(style.HasTextColor);
        Assert.Equal(200, style.TextColor.Red);
        Assert.Equal((UnderlineStyles.Wave, true, (byte)200), (style.Underline, style.HasUnderlineColor, style.UnderlineColor.Blue));
        Assert.Equal(StrikeThroughs.SingleLine, style.Strikethrough);
        defaults = document.DocumentDefaults!;
        Assert.Equal(("Liberation Serif", 11L, BooleanAttribute.No), (defaults.FontName, defaults.FontSize, defaults.Italic));
        Assert.False(defaults.HasTextColor);
        Assert.Equal(255, defaults.TextColor.Alpha);
        document.Dispose();
    }

    [Fact]
    public void KeepsTableStyleBandsAndParts()
    {
        var path = PathOf("tablestyle.docx");
        var document = Document.Create(path);
        var style = document.AddNewTableStyle("Banded", "Banded", null)!;
        style.RowBandSize = 2;
        style.ColumnBandSize = 3;
        style.Border(BorderParts.Bottom).SetBorderStyle(BorderStyle.SingleLine, 8, 0);
        // With false, TablePart returns null for a part the style does not have; with true it
        // creates the part.
        Assert.Null(style.TablePart(StylePartTypes.FirstRow, false));
        var firstRow = style.TablePart(StylePartTypes.FirstRow, true);
        firstRow.BackgroundColor = new ObjoColour(0, 0, 0, 255);
        firstRow.Border(BorderParts.Bottom).SetBorderStyle(BorderStyle.DoubleLine, 12, 0, new ObjoColour(0, 255, 0, 0));
        firstRow.CellVerticalAlignment = TableCellVerticalAlignments.Center;
        firstRow.Bold = BooleanAttribute.Yes;

        document = Reopen(document, path);
        style = document.TableStyles(false)[0];
        Assert.Equal((2L, 3L, true), (style.RowBandSize, style.ColumnBandSize, style.HasRowBandSize()));
        Assert.Equal(BorderStyle.SingleLine, style.Border(BorderParts.Bottom).Style);
        // A diagonal border part on a table style gives null rather than a border object.
        Assert.Null(style.Border(BorderParts.TopLeftToBottomRight));
        Assert.Null(style.TablePart(StylePartTypes.LastRow, false));
        firstRow = style.TablePart(StylePartTypes.FirstRow, false);
        Assert.True(firstRow.HasBackgroundColor);
        Assert.Equal(255, firstRow.BackgroundColor.Blue);
        Assert.Equal((BorderStyle.DoubleLine, 255), (firstRow.Border(BorderParts.Bottom).Style, firstRow.Border(BorderParts.Bottom).ColorValue.Red));
        Assert.Equal(TableCellVerticalAlignments.Center, firstRow.CellVerticalAlignment);
        Assert.Equal(BooleanAttribute.Yes, firstRow.Bold);
        // Giving the first-row part a background leaves the style's own background unset.
        Assert.False(style.HasBackgroundColor);

        style.ClearRowBandSize();
        firstRow.ClearBackgroundColor();
        document = Reopen(document, path);
        style = document.TableStyles(false)[0];
        Assert.False(style.HasRowBandSize());
        // After ClearRowBandSize, HasRowBandSize is false and RowBandSize reads 0. Clearing the
        // part's background is kept the same way.
        Assert.Equal(0, style.RowBandSize);
        Assert.False(style.TablePart(StylePartTypes.FirstRow, false).HasBackgroundColor);
        document.Dispose();
    }

    [Fact]
    public void AppliesStylesToRunsAndTables()
    {
        var path = PathOf("applied.docx");
        var document = Document.Create(path);
        var loud = document.AddNewCharacterStyle("Loud", "Loud", null)!;
        loud.Bold = BooleanAttribute.Yes;
        var grid = document.AddNewTableStyle("Grid", "Grid", null)!;
        grid.Border(BorderParts.InsideVertical).SetBorderStyle(BorderStyle.SingleLine, 4, 0);
        var run = document.AppendParagraph("styled").Run(0)!;
        Assert.Null(run.Style);
        run.Style = loud;
        var table = document.AppendTable(2, 2);
        Assert.Null(table.Style);
        table.Style = grid;
        // Setting Style to null on a run that has none is allowed, and the run still has no style
        // after Reopen.
        document.AppendParagraph("unstyled").Run(0)!.Style = null;

        document = Reopen(document, path);
        Assert.Equal(BooleanAttribute.Yes, document.Paragraph(0)!.Run(0)!.Style!.Bold);
        Assert.Equal(BorderStyle.SingleLine, document.Table(0).Style.Border(BorderParts.InsideVertical).Style);
        Assert.Null(document.Paragraph(1)!.Run(0)!.Style);
        document.Dispose();

        // The run's rStyle refers to the id "Missing"; the check below shows that reading that
        // run's Style throws instead of returning null.
        var broken = Package("broken.docx", "<w:p><w:r><w:rPr><w:rStyle w:val=\"Missing\"/></w:rPr><w:t>x</w:t></w:r></w:p>");
        // The using declaration disposes the opened document when the method ends.
        using var opened = Document.Open(broken);
        Assert.Throws<WordException>(() => opened.Paragraph(0)!.Run(0)!.Style);
    }
}
