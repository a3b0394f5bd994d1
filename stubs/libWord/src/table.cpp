// Replaces the native libWord's tables, section 3 of ../shared/libWord.md: tables, rows, cells, widths,
// shading and the borders of tables, cells and table styles.
#include "word.h"

#include <cmath>
#include <cstring>

// The width of the text on the page: the body's final section less its margins.
static double textWidth(Doc& doc) {
    xml_node sect = finalSection(doc);
    double width = sect.child("w:pgSz").attribute("w:w").as_double(11906);
    xml_node margins = sect.child("w:pgMar");
    return width - margins.attribute("w:left").as_double(1440) - margins.attribute("w:right").as_double(1440);
}

static xml_node newCell(xml_node row, const std::string& width) {
    xml_node cell = row.append_child("w:tc");
    attr(attr(cell.append_child("w:tcPr").append_child("w:tcW"), "w:w", width), "w:type", "dxa");
    cell.append_child("w:p");
    return cell;
}

static xml_node newRow(xml_node table) {
    xml_node row = table.append_child("w:tr");
    for (xml_node column : children(table.child("w:tblGrid"), "w:gridCol")) newCell(row, column.attribute("w:w").value());
    return row;
}

WORD_API void* WordContainer_AppendTable(void* c, int64_t columns, int64_t rows, int* error) {
    if (columns < 1 || rows < 1) return fail(error, ErrArgument), nullptr;
    xml_node table = appendBlock(H(c)->node, "w:tbl");
    attr(attr(table.append_child("w:tblPr").append_child("w:tblW"), "w:w", "0"), "w:type", "auto");
    xml_node grid = table.append_child("w:tblGrid");
    std::string width = std::to_string((long)(textWidth(*H(c)->doc) / columns));
    for (int64_t i = 0; i < columns; ++i) attr(grid.append_child("w:gridCol"), "w:w", width);
    for (int64_t i = 0; i < rows; ++i) newRow(table);
    return newHandle(H(c)->doc, KTable, table);
}

WORD_API int64_t WordTable_GetColumnCount(void* t) { return children(H(t)->node.child("w:tblGrid"), "w:gridCol").size(); }
WORD_API int64_t WordTable_GetRowCount(void* t) { return children(H(t)->node, "w:tr").size(); }
WORD_API void* WordTable_RowAt(void* t, int64_t index) { return same(H(t), KRow, nth(H(t)->node, "w:tr", index)); }

WORD_API void* WordTable_CellAt(void* t, int64_t column, int64_t row) {
    return same(H(t), KCell, nth(nth(H(t)->node, "w:tr", row), "w:tc", column));
}

WORD_API void* WordTable_AppendRow(void* t) { return newHandle(H(t)->doc, KRow, newRow(H(t)->node)); }

WORD_API void WordTable_RemoveRow(void* t, void* row) {
    if (row && H(row)->node.parent() == H(t)->node) H(t)->node.remove_child(H(row)->node);
}

static const char* const WIDTH_TYPES[] = {"auto", "dxa", "pct"};

WORD_API int64_t WordTable_WidthMode(void* t) {
    return indexOf(WIDTH_TYPES, 3, H(t)->node.child("w:tblPr").child("w:tblW").attribute("w:type").value(), 0);
}

WORD_API double WordTable_TableWidth(void* t, int64_t unit) {
    xml_node width = H(t)->node.child("w:tblPr").child("w:tblW");
    std::string value = width.attribute("w:w").value();
    switch (WordTable_WidthMode(t)) {
    case 1: return fromTwips(atof(value.c_str()), unit);
    case 2: return value.find('%') != std::string::npos ? atof(value.c_str()) : atof(value.c_str()) / 50;
    default: return 0;
    }
}

WORD_API void WordTable_SetTableWidth(void* t, int64_t mode, int64_t unit, double value) {
    if (mode < 0 || mode > 2) return;
    double w = mode == 1 ? toTwips(value, unit) : mode == 2 ? std::round(value * 50) : 0;
    xml_node width = ensure(ensure(H(t)->node, "w:tblPr"), "w:tblW");
    attr(attr(width, "w:w", std::to_string((long)w)), "w:type", WIDTH_TYPES[mode]);
}

WORD_API double WordTable_GetColumnWidth(void* t, int64_t index, int64_t unit, int* error) {
    xml_node column = nth(H(t)->node.child("w:tblGrid"), "w:gridCol", index);
    if (!column) return fail(error, ErrRange), 0;
    return fromTwips(column.attribute("w:w").as_double(), unit);
}

WORD_API void WordTable_SetColumnWidth(void* t, int64_t index, int64_t unit, double value, int* error) {
    xml_node column = nth(H(t)->node.child("w:tblGrid"), "w:gridCol", index);
    if (!column) return fail(error, ErrRange);
    std::string twips = std::to_string((long)toTwips(value, unit));
    attr(column, "w:w", twips);
    for (xml_node row : children(H(t)->node, "w:tr"))
        if (xml_node cell = nth(row, "w:tc", index))
            attr(attr(ensure(ensure(cell, "w:tcPr"), "w:tcW"), "w:w", twips), "w:type", "dxa");
}

// ---- shading: w:shd w:fill in a tblPr or tcPr ----

void getFill(xml_node pr, double* r, double* g, double* b, double* a, uint8_t* has) {
    *has = parseColor(pr.child("w:shd").attribute("w:fill").value(), r, g, b, a);
}

void setFill(xml_node pr, double r, double g, double b) {
    attr(attr(attr(ensure(pr, "w:shd"), "w:val", "clear"), "w:color", "auto"), "w:fill", hexColor(r, g, b));
}

WORD_API void WordTable_GetBackgroundColor(void* t, double* r, double* g, double* b, double* a, uint8_t* has) {
    getFill(H(t)->node.child("w:tblPr"), r, g, b, a, has);
}

WORD_API void WordTable_SetBackgroundColor(void* t, double r, double g, double b, double) { setFill(ensure(H(t)->node, "w:tblPr"), r, g, b); }
WORD_API void WordTable_ClearBackgroundColor(void* t) { removeChild(H(t)->node.child("w:tblPr"), "w:shd"); }

WORD_API void WordTableCell_GetBackgroundColor(void* c, double* r, double* g, double* b, double* a, uint8_t* isEmpty) {
    getFill(H(c)->node.child("w:tcPr"), r, g, b, a, isEmpty);
    *isEmpty = !*isEmpty;
}

WORD_API void WordTableCell_SetBackgroundColor(void* c, double r, double g, double b, double) { setFill(ensure(H(c)->node, "w:tcPr"), r, g, b); }
WORD_API void WordTableCell_ClearBackgroundColor(void* c) { removeChild(H(c)->node.child("w:tcPr"), "w:shd"); }

static const char* const CELL_ALIGNMENTS[] = {"top", "center", "bottom"};

WORD_API int64_t WordTableCell_GetVerticalAlignment(void* c) {
    xml_node align = H(c)->node.child("w:tcPr").child("w:vAlign");
    return align ? indexOf(CELL_ALIGNMENTS, 3, align.attribute("w:val").value(), -1) : -1;
}

WORD_API void WordTableCell_SetVerticalAlignment(void* c, int64_t value) {
    if (value >= 0 && value <= 2) attr(ensure(ensure(H(c)->node, "w:tcPr"), "w:vAlign"), "w:val", CELL_ALIGNMENTS[value]);
    else removeChild(H(c)->node.child("w:tcPr"), "w:vAlign");
}

// ---- rows ----

WORD_API void* WordTableRow_CellAt(void* r, int64_t index) { return same(H(r), KCell, nth(H(r)->node, "w:tc", index)); }
WORD_API int64_t WordTableRow_GetColumnCount(void* r) { return children(H(r)->node, "w:tc").size(); }
WORD_API uint8_t WordTableRow_GetRepeatAsHeaderRow(void* r) { return (bool)H(r)->node.child("w:trPr").child("w:tblHeader"); }

WORD_API void WordTableRow_SetRepeatAsHeaderRow(void* r, uint8_t value) {
    if (value) ensure(ensure(H(r)->node, "w:trPr"), "w:tblHeader");
    else removeChild(H(r)->node.child("w:trPr"), "w:tblHeader");
}

// ---- borders: the handle is on its owner and names an edge, which may not exist yet ----

static const char* const EDGES[] = {"w:left", "w:top", "w:right", "w:bottom", "w:insideH", "w:insideV", "w:tl2br", "w:tr2bl"};
static const char* const EDGE_ALIASES[] = {"w:start", "", "w:end"};
static const char* const BORDER_STYLES[] = {
    "none", "single", "dashDotStroked", "dashed", "dashSmallGap", "dotDash", "dotDotDash", "dotted", "double",
    "doubleWave", "inset", "outset", "thick", "thickThinLargeGap", "thickThinMediumGap", "thickThinSmallGap",
    "thinThickLargeGap", "thinThickMediumGap", "thinThickSmallGap", "thinThickThinLargeGap",
    "thinThickThinMediumGap", "thinThickThinSmallGap", "threeDEmboss", "threeDEngrave", "triple", "wave"};

// A table and a table style keep their borders in tblPr/tblBorders, a cell and a style's part in tcPr/tcBorders.
static bool tableLevel(xml_node owner) { return !strcmp(owner.name(), "w:tbl") || !strcmp(owner.name(), "w:style"); }

static xml_node borders(xml_node owner, bool create) {
    const char* pr = tableLevel(owner) ? "w:tblPr" : "w:tcPr";
    const char* list = tableLevel(owner) ? "w:tblBorders" : "w:tcBorders";
    return create ? ensure(ensure(owner, pr), list) : owner.child(pr).child(list);
}

void* borderHandle(Handle* h, long part) {
    bool diagonal = part == 6 || part == 7;
    if (part < 0 || part > 7 || (diagonal && tableLevel(h->node))) return nullptr;
    return newHandle(h->doc, KBorder, h->node, part);
}

static xml_node edge(void* border, bool create = false) {
    Handle* h = H(border);
    xml_node list = borders(h->node, create);
    xml_node found = list.child(EDGES[h->extra]);
    if (!found && h->extra < 3 && *EDGE_ALIASES[h->extra]) found = list.child(EDGE_ALIASES[h->extra]);
    return found || !create ? found : ensure(list, EDGES[h->extra]);
}

WORD_API void* WordTable_GetBorder(void* t, int64_t part) { return borderHandle(H(t), part); }
WORD_API void* WordTableCell_GetBorder(void* c, int64_t part) { return borderHandle(H(c), part); }

WORD_API uint8_t WordTableBorder_GetExists(void* b) { return (bool)edge(b); }
WORD_API uint8_t WordTableBorder_GetSize(void* b) { return edge(b).attribute("w:sz").as_uint(); }
WORD_API uint8_t WordTableBorder_GetSpace(void* b) { return edge(b).attribute("w:space").as_uint(); }

WORD_API int64_t WordTableBorder_GetBorderStyle(void* b) {
    const char* style = edge(b).attribute("w:val").value();
    return !strcmp(style, "nil") ? 0 : indexOf(BORDER_STYLES, 26, style, 0);
}

static void setBorder(void* b, int64_t style, uint8_t size, uint8_t space, const std::string& color, int* error) {
    if (style < 0 || style > 25) return fail(error, ErrArgument);
    xml_node e = edge(b, true);
    attr(attr(attr(attr(e, "w:val", BORDER_STYLES[style]), "w:sz", std::to_string(size)), "w:space", std::to_string(space)),
         "w:color", color);
}

WORD_API void WordTableBorder_SetBorderStyle1(void* b, int64_t style, uint8_t size, uint8_t space, int* error) {
    setBorder(b, style, size, space, "auto", error);
}

WORD_API void WordTableBorder_SetBorderStyle2(void* b, int64_t style, uint8_t size, uint8_t space, double r, double g,
                                              double bl, double, int* error) {
    setBorder(b, style, size, space, hexColor(r, g, bl), error);
}

WORD_API uint8_t WordTableBorder_GetColorIsAuto(void* b) {
    std::string color = edge(b).attribute("w:color").value();
    return color.empty() || color == "auto";
}

WORD_API void WordTableBorder_GetColorValue(void* b, double* r, double* g, double* bl, double* a) {
    if (!parseColor(edge(b).attribute("w:color").value(), r, g, bl, a)) *r = *g = *bl = *a = 0;
}

WORD_API void WordTableBorder_Remove(void* b) {
    if (xml_node e = edge(b)) e.parent().remove_child(e);
}
