/*
 * Enumerations shared by the table, border and field wrappers, which cast them to long when
 * passing them to the native library, so most declare a long backing type to match. Several
 * reserve a negative member (NotSet, None or Unknown) for an absent value next to the zero-based
 * ones.
 */
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public enum Alignments : long
    {
        /// <summary>
        /// -1 marks an alignment with no value of its own, kept apart from Left, which is 0.
        /// </summary>
        NotSet = -1,
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3
    }

    [ObjoExport]
    public enum BooleanAttribute : long
    {
        NotSet = -1,
        No = 0,
        Yes = 1
    }

    [ObjoExport]
    public enum BorderParts : long
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3,
        InsideHorizontal = 4,
        InsideVertical = 5,
        TopLeftToBottomRight = 6,
        TopRightToBottomLeft = 7
    }

    [ObjoExport]
    public enum BorderStyle : long
    {
        /// <summary>
        /// Members run 0 through 25 in order and TableBorder sends them as (long)style, so
        /// inserting or reordering a member changes the number the native side receives.
        /// </summary>
        NoLine = 0,
        SingleLine = 1,
        DashDotStrokedLine = 2,
        DashedLine = 3,
        DashSmallGapLine = 4,
        DotDashLine = 5,
        DotDotDashLine = 6,
        DottedLine = 7,
        DoubleLine = 8,
        DoubleWaveLine = 9,
        InsetLine = 10,
        OutsetLine = 11,
        ThickLine = 12,
        ThickThinLargeGapLine = 13,
        ThickThinMediumGapLine = 14,
        ThickThinSmallGapLine = 15,
        ThinThickLargeGapLine = 16,
        ThinThickMediumGapLine = 17,
        ThinThickSmallGapLine = 18,
        ThinThickThinLargeGapLine = 19,
        ThinThickThinMediumGapLine = 20,
        ThinThickThinSmallGapLine = 21,
        ThreeDEmbossLine = 22,
        ThreeDEngraveLine = 23,
        TrippleLine = 24,
        WaveLine = 25
    }

    [ObjoExport]
    public enum ComplexRunFieldTypes : long
    {
        Unknown = -2,
        None = 0,
        DateField = 1,
        TimeField = 2,
        HyperlinkField = 3,
        PageNumberField = 4,
        PageCountField = 5
    }

    [ObjoExport]
    public enum EmuUnits : long
    {
        EMU = 0,
        Inches = 1,
        CM = 2
    }

    [ObjoExport]
    public enum FieldSeparators : long
    {
        None = -1,
        BeginField = 0,
        EndField = 1,
        SeparateField = 2
    }

    /// <summary>
    /// Unlike the other enums here, this one keeps the default int backing type.
    /// </summary>
    [ObjoExport]
    public enum HeaderFooterTypes
    {
        Default = 0,
        First = 1,
        Even = 2
    }
}
