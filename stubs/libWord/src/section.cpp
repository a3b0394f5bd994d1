// Replaces the native libWord's page layout, section 5 of ../shared/libWord.md: sections and page
// setup, page and section breaks, headers and footers, and lists (word/numbering.xml).
#include "word.h"

#include <algorithm>
#include <cstring>

// ---- sections ----

static xml_node body(Doc& doc) { return doc.part(doc.main).child("w:document").child("w:body"); }

xml_node finalSection(Doc& doc) {
    xml_node last = body(doc).last_child();
    return !strcmp(last.name(), "w:sectPr") ? last : body(doc).append_child("w:sectPr");
}

WORD_API void* WordDocument_GetDefaultSection(void* d) { return newHandle(H(d)->doc, KSection, finalSection(*H(d)->doc)); }

static void setSize(xml_node sect, double width, double height, int64_t code) {
    xml_node size = ensure(sect, "w:pgSz");
    attr(attr(attr(size, "w:w", std::to_string((long)width)), "w:h", std::to_string((long)height)), "w:code", std::to_string(code));
    if (width > height) attr(size, "w:orient", "landscape");
    else size.remove_attribute("w:orient");
}

WORD_API void WordSection_SetPageSize(void* s, double width, double height, int64_t unit, int64_t code) {
    setSize(H(s)->node, toTwips(width, unit), toTwips(height, unit), code);
}

WORD_API void WordSection_SetPageSize2(void* s, int64_t code) {
    // Portrait width and height of each printer paper code, in inches (or millimetres where mm).
    static const struct { int code; double width, height; bool mm; } SIZES[] = {
        {1, 8.5, 11}, {2, 8.5, 11}, {18, 8.5, 11}, {3, 11, 17}, {4, 17, 11}, {5, 8.5, 14}, {6, 5.5, 8.5},
        {7, 7.25, 10.5}, {8, 297, 420, true}, {9, 210, 297, true}, {10, 210, 297, true}, {11, 148, 210, true},
        {12, 250, 354, true}, {13, 182, 257, true}, {14, 8.5, 13}, {16, 10, 14}, {17, 11, 17}};
    for (const auto& size : SIZES)
        if (size.code == code) {
            double scale = size.mm ? 0.1 : 1;
            long unit = size.mm ? 2 : 1;
            setSize(H(s)->node, toTwips(size.width * scale, unit), toTwips(size.height * scale, unit), code);
        }
}

WORD_API uint8_t WordSection_GetPageIsLandscape(void* s) {
    return !strcmp(H(s)->node.child("w:pgSz").attribute("w:orient").value(), "landscape");
}

static xml_node margins(void* s) {
    xml_node found = H(s)->node.child("w:pgMar");
    if (found) return found;
    xml_node made = ensure(H(s)->node, "w:pgMar");
    for (const char* side : {"w:top", "w:right", "w:bottom", "w:left"}) attr(made, side, "1440");
    return attr(attr(attr(made, "w:header", "720"), "w:footer", "720"), "w:gutter", "0");
}

#define MARGIN(Side, side) \
    WORD_API double WordSection_GetPageMargin##Side(void* s, int64_t unit) { \
        return fromTwips(margins(s).attribute(side).as_double(), unit); } \
    WORD_API void WordSection_SetPageMargin##Side(void* s, int64_t unit, double v) { \
        attr(margins(s), side, std::to_string((long)toTwips(v, unit))); }

MARGIN(Top, "w:top")
MARGIN(Right, "w:right")
MARGIN(Bottom, "w:bottom")
MARGIN(Left, "w:left")

// ---- page breaks ----

static xml_node addPageBreak(xml_node paragraph) {
    attr(paragraph.append_child("w:r").append_child("w:br"), "w:type", "page");
    return paragraph;
}

WORD_API void WordDocument_AppendPageBreak(void* d) { addPageBreak(appendBlock(H(d)->node, "w:p")); }
WORD_API void WordDocumentItem_InsertPageBreakBefore(void* item) { addPageBreak(newParagraph(H(item)->node, true, nullptr)); }
WORD_API void WordDocumentItem_InsertPageBreakAfter(void* item) { addPageBreak(newParagraph(H(item)->node, false, nullptr)); }

WORD_API uint8_t WordRun_IsPageBreak(void* r) { return (bool)H(r)->node.find_child_by_attribute("w:br", "w:type", "page"); }

WORD_API uint8_t WordParagraph_IsPageBreak(void* p) {
    bool found = false;
    for (xml_node run : children(H(p)->node, "w:r")) {
        if (run.child("w:t")) return 0;
        found |= (bool)run.find_child_by_attribute("w:br", "w:type", "page");
    }
    return found;
}

// ---- section breaks: a paragraph whose sectPr ends the section there ----

static void sectionBreak(Doc& doc, xml_node paragraph, int64_t type) {
    static const char* const TYPES[] = {"", "continuous", "evenPage", "oddPage", "nextPage", "nextColumn"};
    xml_node spot = paragraph;
    while (spot.parent() != body(doc)) spot = spot.parent();
    xml_node governing;
    for (xml_node n = spot.next_sibling(); n && !governing; n = n.next_sibling())
        governing = n.child("w:pPr").child("w:sectPr");
    if (!governing) governing = finalSection(doc);
    ensure(paragraph, "w:pPr").append_copy(governing);
    if (type > 0 && type <= 5) attr(ensure(governing, "w:type"), "w:val", TYPES[type]);
    else removeChild(governing, "w:type");
}

WORD_API void WordDocument_AppendSectionBreak(void* d, int64_t type) {
    sectionBreak(*H(d)->doc, appendBlock(H(d)->node, "w:p"), type);
}
WORD_API void WordDocumentItem_InsertSectionBreakBefore(void* item, int64_t type) {
    sectionBreak(*H(item)->doc, newParagraph(H(item)->node, true, nullptr), type);
}
WORD_API void WordDocumentItem_InsertSectionBreakAfter(void* item, int64_t type) {
    sectionBreak(*H(item)->doc, newParagraph(H(item)->node, false, nullptr), type);
}

// ---- headers and footers ----

static const char* const HEADER_FOOTER_TYPES[] = {"default", "first", "even"};

static void* headerFooter(void* d, int64_t type, uint8_t create, bool header) {
    if (type < 0 || type > 2) return nullptr;
    Doc& doc = *H(d)->doc;
    const char* kind = header ? "header" : "footer";
    const char* referenceName = header ? "w:headerReference" : "w:footerReference";
    xml_node sect = finalSection(doc);
    xml_node reference = sect.find_child_by_attribute(referenceName, "w:type", HEADER_FOOTER_TYPES[type]);
    if (reference) {
        std::string part = relationshipTarget(doc, doc.main, reference.attribute("r:id").value());
        xml_node root = doc.has(part) ? doc.part(part).document_element() : xml_node();
        return same(H(d), header ? KHeader : KFooter, root);
    }
    if (!create) return nullptr;
    std::string name;
    for (int n = 1; name.empty() || doc.has(name); ++n) name = std::string("word/") + kind + std::to_string(n) + ".xml";
    std::string root = header ? "w:hdr" : "w:ftr";
    std::string id = addXmlPart(doc, name, std::string("application/vnd.openxmlformats-officedocument.wordprocessingml.") + kind + "+xml",
                                doc.main, std::string(REL_BASE) + "/" + kind,
                                "<" + root + ns("w", W_NS) + ns("r", R_NS) + "><w:p/></" + root + ">");
    attr(attr(insertOrdered(sect, referenceName), "w:type", HEADER_FOOTER_TYPES[type]), "r:id", id);
    if (type == 1) ensure(sect, "w:titlePg");
    if (type == 2)
        ensure(relatedPart(doc, doc.main, std::string(REL_BASE) + "/settings", "word/settings.xml",
                           "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml",
                           "<w:settings" + ns("w", W_NS) + "/>"), "w:evenAndOddHeaders");
    return newHandle(H(d)->doc, header ? KHeader : KFooter, doc.part(name).document_element());
}

WORD_API void* WordDocument_GetHeader(void* d, int64_t type, uint8_t create) { return headerFooter(d, type, create, true); }
WORD_API void* WordDocument_GetFooter(void* d, int64_t type, uint8_t create) { return headerFooter(d, type, create, false); }

std::vector<xml_node> headerFooterRoots(Doc& doc) {
    std::vector<xml_node> roots;
    for (const char* kind : {"/header", "/footer"})
        for (const std::string& part : relatedParts(doc, doc.main, REL_BASE + std::string(kind)))
            roots.push_back(doc.part(part).document_element());
    return roots;
}

// ---- lists ----

static xml_node numbering(Doc& doc) {
    return relatedPart(doc, doc.main, std::string(REL_BASE) + "/numbering", "word/numbering.xml",
                       "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml",
                       "<w:numbering" + ns("w", W_NS) + "/>");
}

static long nextId(xml_node root, const char* element, const char* attribute) {
    long next = 0;
    for (xml_node n : root.children(element)) next = std::max(next, n.attribute(attribute).as_int() + 1L);
    return next;
}

WORD_API void* WordDocument_CreateListIndent(void* d, uint8_t bullets) {
    xml_node root = numbering(*H(d)->doc);
    long abstractId = nextId(root, "w:abstractNum", "w:abstractNumId"), numId = std::max(1L, nextId(root, "w:num", "w:numId"));
    xml_node firstNum = root.child("w:num");
    xml_node definition = firstNum ? root.insert_child_before("w:abstractNum", firstNum) : root.append_child("w:abstractNum");
    attr(definition, "w:abstractNumId", std::to_string(abstractId));
    for (int level = 0; level < 9; ++level) {
        xml_node lvl = attr(definition.append_child("w:lvl"), "w:ilvl", std::to_string(level));
        attr(lvl.append_child("w:start"), "w:val", "1");
        attr(lvl.append_child("w:numFmt"), "w:val", bullets ? "bullet" : "decimal");
        attr(lvl.append_child("w:lvlText"), "w:val", bullets ? "\u2022" : "%" + std::to_string(level + 1) + ".");
        attr(lvl.append_child("w:lvlJc"), "w:val", "left");
        attr(attr(lvl.append_child("w:pPr").append_child("w:ind"), "w:left", std::to_string(720 * (level + 1))), "w:hanging", "360");
    }
    xml_node num = attr(root.append_child("w:num"), "w:numId", std::to_string(numId));
    attr(num.append_child("w:abstractNumId"), "w:val", std::to_string(abstractId));
    return newHandle(H(d)->doc, KListIndent, num);
}

static xml_node definition(void* list) {
    xml_node node = H(list)->node;
    if (!strcmp(node.name(), "w:abstractNum")) return node;
    return node.parent().find_child_by_attribute("w:abstractNum", "w:abstractNumId", node.child("w:abstractNumId").attribute("w:val").value());
}

WORD_API uint8_t WordListIndent_IsAbstract(void* list) { return !strcmp(H(list)->node.name(), "w:abstractNum"); }
WORD_API int64_t WordListIndent_Level(void* list) { return children(definition(list), "w:lvl").size(); }

WORD_API int64_t WordListIndent_Type(void* list) {
    static const char* const FORMATS[] = {"bullet", "decimal", "lowerLetter", "upperLetter", "lowerRoman", "upperRoman"};
    xml_node first = definition(list).find_child_by_attribute("w:lvl", "w:ilvl", "0");
    return indexOf(FORMATS, 6, first.child("w:numFmt").attribute("w:val").value(), 20);
}

WORD_API void WordParagraph_SetListIndent(void* p, void* list, int64_t level, int* error) {
    if (!list) return removeChild(H(p)->node.child("w:pPr"), "w:numPr");
    if (level < 0 || level > 8) return fail(error, ErrArgument);
    xml_node numPr = ensure(ensure(H(p)->node, "w:pPr"), "w:numPr");
    attr(ensure(numPr, "w:ilvl"), "w:val", std::to_string(level));
    attr(ensure(numPr, "w:numId"), "w:val", H(list)->node.attribute("w:numId").value());
}
