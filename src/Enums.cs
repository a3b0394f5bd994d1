/*
 * Declares the option sets for document formatting and layout: numbering, pictures, highlights,
 * paper sizes, section breaks, shapes, table styles and text effects. Every enum is backed by long
 * and carries the same export attribute. After any member with an assigned value, later members
 * count up from it, so inserting a member shifts every later implicit value.
 */
namespace Valsatia.Word;

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum NumberingTypes : long
{
    TypeBullet,
    TypeDecimal,
    TypeLowerLetter,
    TypeUpperLetter,
    TypeLowerRoman,
    TypeUpperRoman,

    /// <summary>
    /// TypeUnknown is pinned at 20, outside the implicit 0 to 5 range, so adding list styles after
    /// TypeUpperRoman leaves its value unchanged.
    /// </summary>
    TypeUnknown = 20
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum PictureTypes : long
{
    None,
    PNG,
    JPEG,

    /// <summary>
    /// Unknown is pinned at 10, apart from None, PNG and JPEG at 0 to 2.
    /// </summary>
    Unknown = 10,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum HighlightColors : long
{
    None,
    Yellow,
    Green,
    Cyan,
    Magenta,
    Blue,
    Red,
    DarkBlue,
    DarkCyan,
    DarkGreen,
    DarkMagenta,
    DarkRed,
    DarkYellow,
    DarkGray,
    LightGray,
    Black,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum PrinterPaperCodes : long
{
    Letter = 1,
    LetterSmall,
    Tabloid,
    Ledger,
    Legal,
    Statement,
    Executive,
    A3,
    A4,
    A4Small,
    A5,
    B4,
    B5,
    Folio,
    /// <summary>
    /// Folio is 14, so 15 is skipped; Standard11By17 and Note follow as 17 and 18.
    /// </summary>
    Standard10By14 = 16,
    Standard11By17,
    Note
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum SectionBreakTypes : long
{
    None,
    Continuous,
    EvenPage,
    OddPage,
    NextPage,
    NextColumn
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum ShapeTextWrap : long
{
    None,
    Square,
    Through,
    Tight,
    TopAndBottom,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum ShapeTypes : long
{
    /// <summary>
    /// Because Unknown is -1, Rectangle is 0 and is what an uninitialized ShapeTypes holds.
    /// </summary>
    Unknown = -1,
    Rectangle,
    RoundedRectangle,
    Ellipse,
    Line,
    Triangle,
    Pentagon,
    Hexagon,
    Heptagon,
    Octagon,
    Decagon,
    Dodecagon,
    Diamond,
    Trapezoid,
    Parallelogram,
    RightTriangle,
    Cloud,
    EllipseCallout,
    Teardrop,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum ShapeVerticalAlignments : long
{
    Top,
    Middle,
    Bottom,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum StylePartTypes : long
{
    EvenRows,
    OddRows,
    EvenColumns,
    OddColumns,
    FirstRow,
    LastRow,
    FirstColumn,
    LastColumn,
    NorthWestCell,
    NorthEastCell,
    SouthhWestCell,
    SouthEastCell
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum TableCellVerticalAlignments : long
{
    /// <summary>
    /// NotSet at -1 stays distinct from Top, which is 0 and the default value.
    /// </summary>
    NotSet = -1,
    Top,
    Center,
    Bottom,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum TableWidthModes : long
{
    Auto,
    Absolute,
    Percentage
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum TextCaps : long
{
    /// <summary>
    /// With None at -1, Caps is 0 and is what a default-initialized TextCaps holds.
    /// </summary>
    None = -1,
    Caps = 0,
    SmallCaps = 1,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum StrikeThroughs : long
{
    /// <summary>
    /// NotSet (-1) and None (0) are separate values; None is the default.
    /// </summary>
    NotSet = -1,
    None = 0,
    SingleLine = 1,
    DoubleLine = 2,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum UnderlineStyles : long
{
    None = 0,
    SingleLine = 1,
    DoubleLine = 2,
    DottedLine = 3,
    DashedLine = 4,
    DotDashedLine = 5,
    DotDotDashedLine = 6,
    Wave = 7,
    Words = 8,
    ThickLine = 9,
    WaveDouble = 10
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum Units : long
{
    Twips,
    Inches,
    CM,
}

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public enum VerticalAlignments : long
{
    None = 0,
    Subscript = 1,
    Superscript = 2,
}
