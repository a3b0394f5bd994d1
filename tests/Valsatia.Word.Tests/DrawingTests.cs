/*
 * Checks pictures and shapes through a save and reopen: embedded PNG and JPEG pictures with alt
 * text and file names, an SVG representation read from a package another program wrote, single
 * shapes with geometry, colours and a text container, and groups of shapes. Pictures and shapes
 * live in runs, so the tests reach them through Paragraph(i).Run(j) and tell them apart with
 * IsDrawing and IsShape. Invalid input, such as empty picture data, no picture type, an unknown
 * shape type or a zero size, raises WordException.
 */
using Objo.Runtime.Abstractions;
using Xunit;

namespace Valsatia.Word.Tests;

public class DrawingTests : Files
{
    /// <summary>
    /// Picture bytes that the tests embed and later compare byte for byte with what the reopened
    /// document returns.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
    static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0xFF, 0xD9 };

    [Fact]
    public void KeepsPicturesAndReadsSvgRepresentations()
    {
        var path = PathOf("pictures.docx");
        var document = Document.Create(path);
        // AppendParagraph with picture data builds a paragraph whose first run carries the
        // picture, so its Drawing can be given alt text at once.
        document.AppendParagraph(Png, PictureTypes.PNG, "dot.png", 20, 10).Run(0)!.Drawing!.AltTextDescription = "A dot";
        // A one-cell table gives a second place to append pictures, through the cell's own
        // AppendParagraph.
        var cell = document.AppendTable(1, 1).Cell(0, 0);
        cell.AppendParagraph(Jpeg, PictureTypes.JPEG, "photo.jpg", 40, 30);
        // This reuses the file name dot.png, which the document already holds, so it is stored
        // under the new name dot1.png, as checked after reopening.
        cell.AppendParagraph(Png, PictureTypes.PNG, "dot.png", 5, 5);
        // Empty picture data and PictureTypes.None are both refused.
        Assert.Throws<WordException>(() => document.AppendParagraph(Array.Empty<byte>(), PictureTypes.PNG, "none.png", 1, 1));
        Assert.Throws<WordException>(() => document.AppendParagraph(Png, PictureTypes.None, "none.png", 1, 1));

        document = Reopen(document, path);
        var run = document.Paragraph(0)!.Run(0)!;
        Assert.True(run.IsDrawing);
        Assert.False(run.IsShape);
        var drawing = run.Drawing!;
        Assert.Equal((true, PictureTypes.PNG, "dot.png", "A dot"), (drawing.IsPicture, drawing.PictureType, drawing.PictureFileName, drawing.AltTextDescription));
        Assert.Equal(Png, drawing.PictureData);
        // Pictures appended by the library carry no SVG representation.
        Assert.False(drawing.HasSVGRepresentation);
        cell = document.Table(0).Cell(0, 0);
        // Paragraph 0 of the cell is the one a new cell starts with, so the two appended pictures
        // sit at indices 1 and 2.
        drawing = cell.Paragraph(1)!.Run(0)!.Drawing!;
        Assert.Equal((PictureTypes.JPEG, "photo.jpg"), (drawing.PictureType, drawing.PictureFileName));
        Assert.Equal(Jpeg, drawing.PictureData);
        drawing = cell.Paragraph(2)!.Run(0)!.Drawing!;
        Assert.Equal("dot1.png", drawing.PictureFileName);
        Assert.Equal(Png, drawing.PictureData);
        // A text run holds no drawing, so Drawing returns null.
        Assert.Null(document.AppendParagraph("text").Run(0)!.Drawing);
        document.Dispose();

        const string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"10\" height=\"10\"><circle cx=\"5\" cy=\"5\" r=\"4\"/></svg>";
        // The blip points at a PNG through rId2 and, inside its extension list, at an SVG through
        // rId3; both relationships and both media parts are passed in as extra parts.
        var word = Package("svg.docx",
            "<w:p><w:r><w:drawing><wp:inline xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\"><wp:extent cx=\"95250\" cy=\"95250\"/><wp:docPr id=\"1\" name=\"Graphic 1\"/>"
            + "<a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\">"
            + "<pic:nvPicPr><pic:cNvPr id=\"1\" name=\"Graphic 1\"/><pic:cNvPicPr/></pic:nvPicPr><pic:blipFill><a:blip r:embed=\"rId2\"><a:extLst><a:ext uri=\"{96DAC541-7B7A-43D3-8B79-37D633B846F1}\">"
            + "<asvg:svgBlip xmlns:asvg=\"http://schemas.microsoft.com/office/drawing/2016/SVG/main\" r:embed=\"rId3\"/></a:ext></a:extLst></a:blip><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
            + "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"95250\" cy=\"95250\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing></w:r></w:p>",
            ("word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image1.png\"/><Relationship Id=\"rId3\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image2.svg\"/></Relationships>"),
            ("word/media/image1.png", "PNG"),
            ("word/media/image2.svg", svg));
        using var opened = Document.Open(word);
        drawing = opened.Paragraph(0)!.Run(0)!.Drawing!;
        // The SVG comes from the extension's relationship, while PictureType and PictureFileName
        // still describe the main blip's PNG target.
        Assert.True(drawing.HasSVGRepresentation);
        Assert.Equal("image2.svg", drawing.SVGRepresentationFileName);
        Assert.Equal(svg, System.Text.Encoding.UTF8.GetString(drawing.SVGRepresentationData!));
        Assert.Equal((PictureTypes.PNG, "image1.png"), (drawing.PictureType, drawing.PictureFileName));
    }

    [Fact]
    public void KeepsShapesWithTheirProperties()
    {
        var path = PathOf("shapes.docx");
        var document = Document.Create(path);
        var paragraph = document.AppendParagraph("shapes");
        // Position and size are given in inches: x 1, y 0.5, width 2, height 1.
        var ellipse = paragraph.AppendShape(ShapeTypes.Ellipse, 1, 0.5, 2, 1, EmuUnits.Inches)!;
        ellipse.Rotation = 45;
        // In ObjoColour alpha 0 means opaque, so this is a solid orange-red fill and the line
        // below is solid blue.
        ellipse.SolidFillColor = new ObjoColour(0, 255, 128, 0);
        ellipse.LineColor = new ObjoColour(0, 0, 0, 255);
        ellipse.LineWidth = 2.5;
        ellipse.TextWrap = ShapeTextWrap.Tight;
        ellipse.VerticalAlignment = ShapeVerticalAlignments.Middle;
        // Container(true) creates the shape's text container when it has none; Container(false)
        // only looks it up and returns null when absent.
        ellipse.Container(true)!.AppendParagraph("inside the ellipse");
        // AppendShapeRun returns the run, not the shape; the size 360000 by 180000 EMU is 1 cm by
        // 0.5 cm at 360000 EMU per cm, before the width is replaced below.
        var rounded = paragraph.AppendShapeRun(ShapeTypes.RoundedRectangle, 0, 0, 360000, 180000, EmuUnits.EMU)!.Shape!;
        rounded.HandleAdjustment1 = 25000;
        rounded.NoLine = true;
        // X and Width with a value set position and size in the given unit: x becomes 3 cm and
        // width 1440 twips, which is one inch.
        rounded.X(Units.CM, 3);
        rounded.Width(Units.Twips, 1440);
        rounded.TextWrap = ShapeTextWrap.Square;
        // An unknown shape type and a zero width are both refused.
        Assert.Throws<WordException>(() => paragraph.AppendShape(ShapeTypes.Unknown, 0, 0, 1, 1, EmuUnits.Inches));
        Assert.Throws<WordException>(() => paragraph.AppendShape(ShapeTypes.Cloud, 0, 0, 0, 1, EmuUnits.Inches));

        document = Reopen(document, path);
        paragraph = document.Paragraph(0)!;
        // Run 0 is the text run "shapes", so the two shapes are runs 1 and 2.
        Assert.True(paragraph.Run(1)!.IsShape);
        Assert.False(paragraph.Run(1)!.IsDrawing);
        ellipse = paragraph.Run(1)!.Shape!;
        Assert.Equal(ShapeTypes.Ellipse, ellipse.Type);
        Assert.Equal((1.0, 0.5, 2.0, 1.0), (ellipse.X(Units.Inches), ellipse.Y(Units.Inches), ellipse.Width(Units.Inches), ellipse.Height(Units.Inches)));
        // A y of 0.5 inch reads as 720 twips, at 1440 twips per inch.
        Assert.Equal(720, ellipse.Y(Units.Twips));
        Assert.Equal((45.0, 2.5), (ellipse.Rotation, ellipse.LineWidth));
        Assert.Equal((255, 128, 0), (ellipse.SolidFillColor.Red, ellipse.SolidFillColor.Green, ellipse.SolidFillColor.Blue));
        Assert.Equal(255, ellipse.LineColor.Blue);
        // The ellipse was given a solid fill and a line colour, so neither NoFill nor NoLine is
        // set; the rounded rectangle, given no fill, reads NoFill true below.
        Assert.False(ellipse.NoFill);
        Assert.False(ellipse.NoLine);
        Assert.Equal((ShapeTextWrap.Tight, ShapeVerticalAlignments.Middle), (ellipse.TextWrap, ellipse.VerticalAlignment));
        // Only an adjustment actually set is present: the ellipse has none, the rounded rectangle
        // only the first.
        Assert.False(ellipse.HasHandleAdjustment1);
        Assert.Equal("inside the ellipse", ellipse.Container(false)!.Paragraph(0)!.Text);
        rounded = paragraph.Run(2)!.Shape!;
        Assert.Equal(ShapeTypes.RoundedRectangle, rounded.Type);
        Assert.True(rounded.HasHandleAdjustment1);
        Assert.False(rounded.HasHandleAdjustment2);
        Assert.Equal(25000, rounded.HandleAdjustment1);
        Assert.True(rounded.NoLine);
        Assert.True(rounded.NoFill);
        Assert.Null(rounded.Container(false));
        // The expected values trace the settings: x 3 cm as set, width 1440 twips = 1 inch, and
        // height 180000 EMU = 0.5 cm.
        Assert.Equal((3.0, 1.0, 0.5), (rounded.X(Units.CM), rounded.Width(Units.Inches), rounded.Height(Units.CM)));
        Assert.Equal(ShapeTextWrap.Square, rounded.TextWrap);
        // Shapes and their container text add nothing to the paragraph's own text.
        Assert.Equal("shapes", paragraph.Text);
        document.Dispose();
    }

    [Fact]
    public void GroupsShapes()
    {
        var path = PathOf("group.docx");
        var document = Document.Create(path);
        var paragraph = document.AppendParagraph("");
        // The group is created with a first shape of the given type that covers the group's whole
        // area, so it starts with LastShapeIndex 0.
        var group = paragraph.AppendShapeGroup(ShapeTypes.Rectangle, 0, 0, 4, 2, EmuUnits.Inches)!;
        Assert.Equal(0, group.LastShapeIndex);
        var circle = group.AppendShape(ShapeTypes.Ellipse, 1, 0.5, 1, 1, EmuUnits.Inches)!;
        circle.SolidFillColor = new ObjoColour(0, 0, 0, 200);
        // A refused append leaves the group unchanged, so LastShapeIndex rises only to 1, for the
        // ellipse.
        Assert.Throws<WordException>(() => group.AppendShape(ShapeTypes.Unknown, 0, 0, 1, 1, EmuUnits.Inches));
        Assert.Equal(1, group.LastShapeIndex);
        Assert.Equal((4.0, 2.0), (group.Width(Units.Inches), group.Height(Units.Inches)));
        // The first shape spans the group: x 0 and width 4 inches, like the group itself.
        Assert.Equal((ShapeTypes.Rectangle, 0.0, 4.0), (group.Shape(0)!.Type, group.Shape(0)!.X(Units.Inches), group.Shape(0)!.Width(Units.Inches)));
        Assert.Equal((ShapeTypes.Ellipse, 1.0, 0.5), (group.Shape(1)!.Type, group.Shape(1)!.X(Units.Inches), group.Shape(1)!.Y(Units.Inches)));
        // Unlike Paragraph(i), an index out of range here throws rather than returning null.
        Assert.Throws<WordException>(() => group.Shape(2));
        Assert.Throws<WordException>(() => group.Shape(-1));
        // AppendShapeGroupRun returns the run holding a second group, placed 5 cm from the left.
        Assert.True(paragraph.AppendShapeGroupRun(ShapeTypes.Diamond, 5, 0, 1, 1, EmuUnits.CM)!.IsShape);

        document = Reopen(document, path);
        Assert.True(document.Paragraph(0)!.Run(0)!.IsShape);
        // The empty paragraph holds only the two group runs.
        Assert.Equal(2, document.Paragraph(0)!.RunCount);
        document.Dispose();
    }
}
