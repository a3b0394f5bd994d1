/*
 * Tests for tables: building them, cell contents, row handling, widths, background colours,
 * borders, vertical alignment and header rows. Each test builds a document, calls Reopen, and
 * checks the values read from the returned document. The second test checks bad arguments and the
 * removal of borders.
 */
using Objo.Runtime.Abstractions;
using Xunit;

namespace Valsatia.Word.Tests;

public class TableTests : Files
{
    /// <summary>
    /// The ObjoColour arguments are in alpha, red, green, blue order, as the checks on cell colours
    /// below show.
    /// </summary>
    static readonly ObjoColour Red = new(0, 255, 0, 0);

    [Fact]
    public void BuildsATableAndReadsItBack()
    {
        var path = PathOf("table.docx");
        var document = Document.Create(path);
        // The arguments are columns then rows: 3 columns by 2 rows, filled through Cell(column,
        // row).
        var table = document.AppendTable(3, 2);
        for (long row = 0; row < 2; row++)
        {
            for (long column = 0; column < 3; column++)
            {
                table.Cell(column, row).AppendParagraph($"r{row}c{column}");
            }
        }
        // This row is appended and then removed as Row(2), so after Reopen the table has 2 + 2 - 1
        // = 3 rows and "last" sits in Row(2).
        table.AppendRow().Cell(0).AppendParagraph("removed");
        table.AppendRow().Cell(2).AppendParagraph("last");
        table.RemoveRow(table.Row(2));
        table.SetTableWidth(TableWidthModes.Percentage, Units.Twips, 80);
        // Two inches is read back as 2 × 1440 = 2880 twips.
        table.ColumnWidth(1, Units.Inches, 2);
        table.BackgroundColor = new ObjoColour(0, 0, 128, 0);
        table.Border(BorderParts.InsideHorizontal).SetBorderStyle(BorderStyle.DashedLine, 8, 1);
        table.Border(BorderParts.Top).SetBorderStyle(BorderStyle.DoubleLine, 12, 0, Red);
        var cell = table.Cell(1, 0);
        cell.BackgroundColor = Red;
        cell.Border(BorderParts.TopLeftToBottomRight).SetBorderStyle(BorderStyle.SingleLine, 4, 0, new ObjoColour(0, 0, 0, 255));
        cell.VerticalAlignment = TableCellVerticalAlignments.Bottom;
        table.Row(0).RepeatAsHeaderRow = true;
        // A width of 5.08 cm is 2 inches (5.08 / 2.54), which the check below compares to 3
        // decimal places.
        document.AppendTable(1, 1).SetTableWidth(TableWidthModes.Absolute, Units.CM, 5.08);

        document = Reopen(document, path);
        Assert.Equal(2, document.TableCount);
        Assert.IsType<Table>(document.Item(0));
        table = document.Table(0);
        Assert.Equal((3L, 3L), (table.ColumnCount, table.RowCount));
        // Each cell already holds a paragraph at index 0, so the appended text is Paragraph(1).
        Assert.Equal("r1c2", table.Cell(2, 1).Paragraph(1)!.Text);
        Assert.Equal("last", table.Row(2).Cell(2).Paragraph(1)!.Text);
        Assert.Equal(3, table.Row(2).ColumnCount);
        Assert.Equal(TableWidthModes.Percentage, table.WidthMode);
        Assert.Equal(80, table.TableWidth(Units.Twips));
        Assert.Equal(2880, table.ColumnWidth(1, Units.Twips));
        Assert.True(table.HasBackgroundColor);
        Assert.Equal(128, table.BackgroundColor.Green);
        var inside = table.Border(BorderParts.InsideHorizontal);
        // A border set without a colour reports ColorIsAuto; the Top border was given red, so it
        // does not.
        Assert.Equal((BorderStyle.DashedLine, 8L, 1L, true), (inside.Style, inside.Size, inside.Space, inside.ColorIsAuto));
        var top = table.Border(BorderParts.Top);
        Assert.Equal((BorderStyle.DoubleLine, false, 255), (top.Style, top.ColorIsAuto, top.ColorValue.Red));
        // Border returns an object for a side that was never set, and Exists tells whether the
        // side is present.
        Assert.False(table.Border(BorderParts.Left).Exists);
        cell = table.Cell(1, 0);
        Assert.True(cell.HasBackgroundColor);
        Assert.Equal((0, 255, 0, 0), (cell.BackgroundColor.Alpha, cell.BackgroundColor.Red, cell.BackgroundColor.Green, cell.BackgroundColor.Blue));
        Assert.False(table.Cell(0, 0).HasBackgroundColor);
        // A cell with no background reads alpha 255, which differs from the alpha 0 stored in Red.
        Assert.Equal(255, table.Cell(0, 0).BackgroundColor.Alpha);
        Assert.Equal(255, cell.Border(BorderParts.TopLeftToBottomRight).ColorValue.Blue);
        Assert.Equal(TableCellVerticalAlignments.Bottom, cell.VerticalAlignment);
        // A cell whose vertical alignment was never set reports NotSet.
        Assert.Equal(TableCellVerticalAlignments.NotSet, table.Cell(0, 0).VerticalAlignment);
        Assert.True(table.Row(0).RepeatAsHeaderRow);
        Assert.False(table.Row(1).RepeatAsHeaderRow);
        Assert.Equal(TableWidthModes.Absolute, document.Table(1).WidthMode);
        Assert.Equal(2, document.Table(1).TableWidth(Units.Inches), 3);

        table.ClearBackgroundColor();
        cell.ClearBackgroundColor();
        // Setting false clears the header-row flag, and the check after Reopen confirms this.
        table.Row(0).RepeatAsHeaderRow = false;
        document = Reopen(document, path);
        Assert.False(document.Table(0).HasBackgroundColor);
        Assert.False(document.Table(0).Cell(1, 0).HasBackgroundColor);
        Assert.False(document.Table(0).Row(0).RepeatAsHeaderRow);
        document.Dispose();
    }

    [Fact]
    public void RefusesBadTablesAndRemovesBorders()
    {
        var path = PathOf("errors.docx");
        var document = Document.Create(path);
        // A table with zero columns is refused, and so is one with zero rows on the next line.
        Assert.Throws<WordException>(() => document.AppendTable(0, 1));
        Assert.Throws<WordException>(() => document.AppendTable(1, 0));
        var table = document.AppendTable(2, 1);
        // The table has 2 columns, so column index 2 is out of range; so is the negative index on
        // the next line.
        Assert.Throws<WordException>(() => table.ColumnWidth(2, Units.Twips));
        Assert.Throws<WordException>(() => table.ColumnWidth(-1, Units.Twips, 100));
        // An integer cast to BorderStyle that is not one of its named values is refused.
        Assert.Throws<WordException>(() => table.Border(BorderParts.Bottom).SetBorderStyle((BorderStyle)26, 4, 0));
        // Tables give null for diagonal border parts, while cells accept them.
        Assert.Null(table.Border(BorderParts.TopRightToBottomLeft));
        // An out-of-range cell or row gives null instead of throwing.
        Assert.Null(table.Cell(2, 0));
        Assert.Null(table.Row(1));
        var border = table.Border(BorderParts.Bottom);
        border.SetBorderStyle(BorderStyle.SingleLine, 4, 0);
        Assert.True(border.Exists);
        // Remove keeps the same border object usable, and Exists becomes false right away.
        border.Remove();
        Assert.False(border.Exists);
        table.Cell(0, 0).Border(BorderParts.Left).SetBorderStyle(BorderStyle.ThickLine, 16, 0);
        table.Cell(0, 0).Border(BorderParts.Left).Remove();

        document = Reopen(document, path);
        Assert.False(document.Table(0).Border(BorderParts.Bottom).Exists);
        Assert.False(document.Table(0).Cell(0, 0).Border(BorderParts.Left).Exists);
        document.Dispose();
    }
}
