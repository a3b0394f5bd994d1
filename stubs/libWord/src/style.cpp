// Replaces the native libWord's styles, section 4 of ../shared/libWord.md: paragraph, character and
// table styles in word/styles.xml, the document defaults, table style parts, and the styles of runs
// and tables. The run formatting of a StylePart is in format.cpp, shared with Run.
#include "word.h"

#include <cstring>

xml_node styles(Doc& doc) {
    return relatedPart(doc, doc.main, std::string(REL_BASE) + "/styles", "word/styles.xml",
                       "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml",
                       "<w:styles" + ns("w", W_NS) + "><w:docDefaults><w:rPrDefault><w:rPr/></w:rPrDefault><w:pPrDefault/>"
                       "</w:docDefaults><w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\">"
                       "<w:name w:val=\"Normal\"/><w:qFormat/></w:style></w:styles>");
}

static xml_node styleById(Doc& doc, const char* id) { return styles(doc).find_child_by_attribute("w:style", "w:styleId", id); }

// The style that element's w:val names: NULL when there is no element, an error when it names no style.
static void* styleOf(Handle* h, xml_node element, int* error) {
    fail(error, ErrNone);
    if (!element) return nullptr;
    xml_node style = styleById(*h->doc, element.attribute("w:val").value());
    if (!style) return fail(error, ErrNoSuchStyle), nullptr;
    return newHandle(h->doc, KStyle, style);
}

static void setStyleOf(xml_node pr, const char* name, void* style) {
    if (style) attr(ensure(pr, name), "w:val", H(style)->node.attribute("w:styleId").value());
    else removeChild(pr, name);
}

static void* addStyle(void* d, const char* type, const char* id, const char* name, void* basedOn, int* error) {
    Doc& doc = *H(d)->doc;
    if (str(id).empty() || str(name).empty()) return fail(error, ErrArgument), nullptr;
    if (styleById(doc, id)) return fail(error, ErrIdUsed), nullptr;
    xml_node style = styles(doc).append_child("w:style");
    attr(attr(style, "w:type", type), "w:styleId", id);
    attr(ensure(style, "w:name"), "w:val", name);
    if (basedOn) attr(ensure(style, "w:basedOn"), "w:val", H(basedOn)->node.attribute("w:styleId").value());
    return newHandle(H(d)->doc, KStyle, style);
}

WORD_API void* WordDocument_AddNewParagraphStyle(void* d, const char* id, const char* name, void* basedOn, int* error) {
    return addStyle(d, "paragraph", id, name, basedOn, error);
}
WORD_API void* WordDocument_AddNewCharacterStyle(void* d, const char* id, const char* name, void* basedOn, int* error) {
    return addStyle(d, "character", id, name, basedOn, error);
}
WORD_API void* WordDocument_AddNewTableStyle(void* d, const char* id, const char* name, void* basedOn, int* error) {
    return addStyle(d, "table", id, name, basedOn, error);
}

static void* styleArray(void* d, const char* type) {
    Handle* array = newHandle(H(d)->doc, KArray, xml_node());
    for (xml_node style : styles(*H(d)->doc).children("w:style"))
        if (!strcmp(style.attribute("w:type").value(), type)) array->items.push_back(newHandle(H(d)->doc, KStyle, style));
    return array;
}

WORD_API void* WordDocument_GetParagraphStyles(void* d) { return styleArray(d, "paragraph"); }
WORD_API void* WordDocument_GetCharacterStyles(void* d) { return styleArray(d, "character"); }

WORD_API void* WordDocument_GetTableStyles(void* d, uint8_t ensureBaseStyleExists) {
    xml_node root = styles(*H(d)->doc);
    bool found = false;
    for (xml_node style : root.children("w:style"))
        found |= !strcmp(style.attribute("w:type").value(), "table") && style.attribute("w:default").as_bool();
    if (ensureBaseStyleExists && !found) {
        xml_node base = attr(attr(attr(root.append_child("w:style"), "w:type", "table"), "w:default", "1"), "w:styleId", "TableNormal");
        attr(base.append_child("w:name"), "w:val", "Normal Table");
    }
    return styleArray(d, "table");
}

WORD_API void* WordDocument_DocumentDefaults(void* d) {
    return newHandle(H(d)->doc, KStylePart, ensure(ensure(styles(*H(d)->doc), "w:docDefaults"), "w:rPrDefault"));
}

// ---- the styles of styles, runs and tables ----

WORD_API int64_t WordParagraphStyle_GetAlignment(void* s) { return getAlignment(H(s)->node); }
WORD_API void WordParagraphStyle_SetAlignment(void* s, int64_t value) { setAlignment(H(s)->node, value); }
WORD_API void* WordParagraphStyle_GetParentStyle(void* s) { return styleOf(H(s), H(s)->node.child("w:basedOn"), nullptr); }
WORD_API void* WordCharacterStyle_GetParentStyle(void* s, int* error) { return styleOf(H(s), H(s)->node.child("w:basedOn"), error); }
WORD_API void* WordTableStyle_GetParentStyle(void* s, int* error) { return styleOf(H(s), H(s)->node.child("w:basedOn"), error); }

WORD_API void* WordRun_GetStyle(void* r, int* error) { return styleOf(H(r), rPr(H(r)->node, false).child("w:rStyle"), error); }
WORD_API void WordRun_SetStyle(void* r, void* style) { setStyleOf(rPr(H(r)->node, style), "w:rStyle", style); }
WORD_API void* WordTable_GetStyle(void* t, int* error) { return styleOf(H(t), H(t)->node.child("w:tblPr").child("w:tblStyle"), error); }
WORD_API void WordTable_SetStyle(void* t, void* style) { setStyleOf(ensure(H(t)->node, "w:tblPr"), "w:tblStyle", style); }

// ---- table styles and their conditional parts ----

static int64_t getBandSize(void* s, const char* name) { return H(s)->node.child("w:tblPr").child(name).attribute("w:val").as_llong(); }

static void setBandSize(void* s, const char* name, int64_t value) {
    if (value < 0) removeChild(H(s)->node.child("w:tblPr"), name);
    else attr(ensure(ensure(H(s)->node, "w:tblPr"), name), "w:val", std::to_string(value));
}

WORD_API int64_t WordTableStyle_GetRowBandSize(void* s) { return getBandSize(s, "w:tblStyleRowBandSize"); }
WORD_API void WordTableStyle_SetRowBandSize(void* s, int64_t v) { setBandSize(s, "w:tblStyleRowBandSize", v); }
WORD_API int64_t WordTableStyle_GetColumnBandSize(void* s) { return getBandSize(s, "w:tblStyleColBandSize"); }
WORD_API void WordTableStyle_SetColumnBandSize(void* s, int64_t v) { setBandSize(s, "w:tblStyleColBandSize", v); }

WORD_API void* WordTableStyle_TablePart(void* s, int64_t partType, uint8_t create) {
    static const char* const TYPES[] = {"band2Horz", "band1Horz", "band2Vert", "band1Vert", "firstRow", "lastRow",
                                        "firstCol", "lastCol", "nwCell", "neCell", "swCell", "seCell"};
    if (partType < 0 || partType > 11) return nullptr;
    xml_node part = H(s)->node.find_child_by_attribute("w:tblStylePr", "w:type", TYPES[partType]);
    if (!part && create) part = attr(H(s)->node.append_child("w:tblStylePr"), "w:type", TYPES[partType]);
    return same(H(s), KStylePart, part);
}

// A table style part keeps its cell properties in w:tcPr, as a cell does.
WORD_API int64_t WordTableCell_GetVerticalAlignment(void* c);
WORD_API void WordTableCell_SetVerticalAlignment(void* c, int64_t value);
WORD_API void WordTableCell_SetBackgroundColor(void* c, double r, double g, double b, double a);
WORD_API void WordTableCell_ClearBackgroundColor(void* c);

WORD_API int64_t WordTableStylePart_GetCellVerticalAlignment(void* p) { return WordTableCell_GetVerticalAlignment(p); }
WORD_API void WordTableStylePart_SetCellVerticalAlignment(void* p, int64_t v) { WordTableCell_SetVerticalAlignment(p, v); }
WORD_API void* WordTableStylePart_GetBorder(void* p, int64_t part) { return borderHandle(H(p), part); }
WORD_API void WordTableStylePart_SetBackgroundColor(void* p, double r, double g, double b, double a) { WordTableCell_SetBackgroundColor(p, r, g, b, a); }
WORD_API void WordTableStylePart_ClearBackgroundColor(void* p) { WordTableCell_ClearBackgroundColor(p); }

WORD_API void WordTableStylePart_GetBackgroundColor(void* p, double* r, double* g, double* b, double* a, uint8_t* has) {
    getFill(H(p)->node.child("w:tcPr"), r, g, b, a, has);
}
