// Replaces the native libWord's formatting: one implementation of run formatting (w:rPr) that serves
// both Run (section 2 of ../shared/libWord.md) and StylePart (section 4), paragraph alignment and
// indents (w:pPr), tab segments and hyperlinks.
#include "word.h"

#include <cstring>
#include <utility>

xml_node rPr(xml_node owner, bool create) { return create ? ensure(owner, "w:rPr") : owner.child("w:rPr"); }
static xml_node pPr(xml_node owner, bool create) { return create ? ensure(owner, "w:pPr") : owner.child("w:pPr"); }

static bool isOff(xml_node element) {
    std::string v = element.attribute("w:val").value();
    return v == "0" || v == "false" || v == "off";
}

// An element of rPr: made when create, removed when remove.
static xml_node property(xml_node owner, const char* name, bool create, bool remove = false) {
    xml_node pr = rPr(owner, create && !remove);
    if (remove) return removeChild(pr, name), xml_node();
    return create ? ensure(pr, name) : pr.child(name);
}

static long getBoolean(xml_node owner, const char* name) {
    xml_node e = property(owner, name, false);
    return !e ? -1 : isOff(e) ? 0 : 1;
}

static void setBoolean(xml_node owner, const char* name, long value) {
    xml_node e = property(owner, name, value >= 0, value < 0);
    if (value == 0) attr(e, "w:val", "0");
    else if (value > 0) e.remove_attribute("w:val");
}

static const char* const UNDERLINES[] = {"none", "single", "double", "dotted", "dash", "dotDash", "dotDotDash",
                                         "wave", "words", "thick", "wavyDouble"};
static const char* const HIGHLIGHTS[] = {"none", "yellow", "green", "cyan", "magenta", "blue", "red", "darkBlue",
                                         "darkCyan", "darkGreen", "darkMagenta", "darkRed", "darkYellow",
                                         "darkGray", "lightGray", "black"};
static const char* const VERTICAL[] = {"baseline", "subscript", "superscript"};

// An element whose w:val names a member of names; member 0 removes it.
static long getNamed(xml_node owner, const char* name, const char* const* names, long count) {
    return indexOf(names, count, property(owner, name, false).attribute("w:val").value(), 0);
}

static void setNamed(xml_node owner, const char* name, const char* const* names, long count, long value) {
    if (value > 0 && value < count) attr(property(owner, name, true), "w:val", names[value]);
    else property(owner, name, false, true);
}

static void getColor(xml_node e, const char* name, double* r, double* g, double* b, double* a, uint8_t* has) {
    *has = parseColor(e.attribute(name).value(), r, g, b, a);
}

static long getStrike(xml_node owner) {
    xml_node dstrike = property(owner, "w:dstrike", false), strike = property(owner, "w:strike", false);
    if (dstrike && !isOff(dstrike)) return 2;
    return strike ? (isOff(strike) ? 0 : 1) : -1;
}

static void setStrike(xml_node owner, long value) {
    property(owner, "w:strike", false, true);
    property(owner, "w:dstrike", false, true);
    if (value == 0) attr(property(owner, "w:strike", true), "w:val", "0");
    else if (value == 1 || value == 2) property(owner, value == 1 ? "w:strike" : "w:dstrike", true);
}

static long getCaps(xml_node owner) {
    if (getBoolean(owner, "w:caps") == 1) return 0;
    return getBoolean(owner, "w:smallCaps") == 1 ? 1 : -1;
}

static void setCaps(xml_node owner, long value) {
    setBoolean(owner, "w:caps", value == 0 ? 1 : -1);
    setBoolean(owner, "w:smallCaps", value == 1 ? 1 : -1);
}

static void setUnderlineColor(xml_node owner, long style, double r, double g, double b) {
    setNamed(owner, "w:u", UNDERLINES, 11, style);
    if (xml_node u = property(owner, "w:u", false)) attr(u, "w:color", hexColor(r, g, b));
}

static void setTextColor(xml_node owner, double r, double g, double b, bool clear) {
    if (clear) property(owner, "w:color", false, true);
    else attr(property(owner, "w:color", true), "w:val", hexColor(r, g, b));
}

// The exported run formatting, one implementation for a Run and a StylePart.
#define RUN_AND_STYLE_PART(ret, Name, params, body) \
    WORD_API ret WordRun_##Name params { xml_node o = H(h)->node; body; } \
    WORD_API ret WordStylePart_##Name params { xml_node o = H(h)->node; body; }

RUN_AND_STYLE_PART(int64_t, GetBold, (void* h), return getBoolean(o, "w:b"))
RUN_AND_STYLE_PART(void, SetBold, (void* h, int64_t v), setBoolean(o, "w:b", v))
RUN_AND_STYLE_PART(int64_t, GetItalic, (void* h), return getBoolean(o, "w:i"))
RUN_AND_STYLE_PART(void, SetItalic, (void* h, int64_t v), setBoolean(o, "w:i", v))
RUN_AND_STYLE_PART(int64_t, GetUnderline, (void* h), return getNamed(o, "w:u", UNDERLINES, 11))
RUN_AND_STYLE_PART(void, SetUnderline, (void* h, int64_t v), setNamed(o, "w:u", UNDERLINES, 11, v))
RUN_AND_STYLE_PART(void, SetUnderlineWithColor, (void* h, int64_t v, double r, double g, double b, double),
                   setUnderlineColor(o, v, r, g, b))
RUN_AND_STYLE_PART(void, ClearUnderlineColor, (void* h), property(o, "w:u", false).remove_attribute("w:color"))
RUN_AND_STYLE_PART(void, GetUnderlineColor, (void* h, double* r, double* g, double* b, double* a, uint8_t* has),
                   getColor(property(o, "w:u", false), "w:color", r, g, b, a, has))
RUN_AND_STYLE_PART(int64_t, GetStrikethrough, (void* h), return getStrike(o))
RUN_AND_STYLE_PART(void, SetStrikethrough, (void* h, int64_t v), setStrike(o, v))
RUN_AND_STYLE_PART(int64_t, GetCaps, (void* h), return getCaps(o))
RUN_AND_STYLE_PART(void, SetCaps, (void* h, int64_t v), setCaps(o, v))
RUN_AND_STYLE_PART(int64_t, GetSpacing, (void* h), return property(o, "w:spacing", false).attribute("w:val").as_llong())
RUN_AND_STYLE_PART(void, SetSpacing, (void* h, int64_t v),
                   v ? (void)attr(property(o, "w:spacing", true), "w:val", std::to_string(v)) : (void)property(o, "w:spacing", false, true))
RUN_AND_STYLE_PART(int64_t, GetHighlightColor, (void* h), return getNamed(o, "w:highlight", HIGHLIGHTS, 16))
RUN_AND_STYLE_PART(void, SetHighlightColor, (void* h, int64_t v), setNamed(o, "w:highlight", HIGHLIGHTS, 16, v))
RUN_AND_STYLE_PART(int64_t, GetVerticalAlignment, (void* h), return getNamed(o, "w:vertAlign", VERTICAL, 3))
RUN_AND_STYLE_PART(void, SetVerticalAlignment, (void* h, int64_t v), setNamed(o, "w:vertAlign", VERTICAL, 3, v))
RUN_AND_STYLE_PART(void, GetTextColor, (void* h, double* r, double* g, double* b, double* a, uint8_t* has),
                   getColor(property(o, "w:color", false), "w:val", r, g, b, a, has))

WORD_API void WordRun_SetTextColor(void* h, double r, double g, double b, double, uint8_t clear) {
    setTextColor(H(h)->node, r, g, b, clear);
}
WORD_API void WordStylePart_SetTextColor(void* h, double r, double g, double b, double) { setTextColor(H(h)->node, r, g, b, false); }
WORD_API void WordStylePart_ClearTextColor(void* h) { setTextColor(H(h)->node, 0, 0, 0, true); }

WORD_API char* WordRun_GetLanguageCode(void* h) {
    xml_node lang = property(H(h)->node, "w:lang", false);
    return lang ? dup(lang.attribute("w:val").value()) : nullptr;
}

WORD_API void WordRun_SetLanguageCode(void* h, const char* value) {
    if (str(value).empty()) property(H(h)->node, "w:lang", false, true);
    else attr(property(H(h)->node, "w:lang", true), "w:val", value);
}

WORD_API char* WordStylePart_GetFontName(void* h) {
    xml_node fonts = property(H(h)->node, "w:rFonts", false);
    return fonts ? dup(fonts.attribute("w:ascii").value()) : nullptr;
}

WORD_API void WordStylePart_SetFontName(void* h, const char* value) {
    xml_node fonts = property(H(h)->node, "w:rFonts", true);
    for (const char* name : {"w:ascii", "w:hAnsi", "w:cs", "w:eastAsia"}) attr(fonts, name, str(value));
}

WORD_API int64_t WordStylePart_GetFontSize(void* h) { return property(H(h)->node, "w:sz", false).attribute("w:val").as_llong() / 2; }

WORD_API void WordStylePart_SetFontSize(void* h, int64_t points) {
    for (const char* name : {"w:sz", "w:szCs"}) attr(property(H(h)->node, name, true), "w:val", std::to_string(points * 2));
}

// ---- paragraph layout: alignment (also a paragraph style's) and indents ----

static const char* const ALIGNMENTS[] = {"left", "center", "right", "both", "start", "", "end"};

long getAlignment(xml_node owner) {
    xml_node jc = pPr(owner, false).child("w:jc");
    long index = jc ? indexOf(ALIGNMENTS, 7, jc.attribute("w:val").value(), -1) : -1;
    return index >= 4 ? index - 4 : index;
}

void setAlignment(xml_node owner, long value) {
    if (value >= 0 && value <= 3) attr(ensure(pPr(owner, true), "w:jc"), "w:val", ALIGNMENTS[value]);
    else removeChild(pPr(owner, false), "w:jc");
}

WORD_API int64_t WordParagraph_GetAlignment(void* p) { return getAlignment(H(p)->node); }
WORD_API void WordParagraph_SetAlignment(void* p, int64_t value) { setAlignment(H(p)->node, value); }

static double getIndent(void* p, const char* name, const char* other, int64_t unit) {
    xml_node ind = pPr(H(p)->node, false).child("w:ind");
    double twips = ind.attribute(name) ? ind.attribute(name).as_double() : ind.attribute(other).as_double();
    if (!strcmp(name, "w:firstLine") && ind.attribute("w:hanging")) twips = -ind.attribute("w:hanging").as_double();
    return fromTwips(twips, unit);
}

static void setIndent(void* p, const char* name, const char* other, int64_t unit, double value) {
    xml_node ind = ensure(pPr(H(p)->node, true), "w:ind");
    double twips = toTwips(value, unit);
    if (!strcmp(name, "w:firstLine") && twips < 0) std::swap(name, other), twips = -twips;
    ind.remove_attribute(other);
    attr(ind, name, std::to_string((long)twips));
}

#define INDENT(Name, element, other) \
    WORD_API double WordParagraph_Get##Name(void* p, int64_t unit) { return getIndent(p, element, other, unit); } \
    WORD_API void WordParagraph_Set##Name(void* p, int64_t unit, double v) { setIndent(p, element, other, unit, v); }

INDENT(LeftIndent, "w:left", "w:start")
INDENT(RightIndent, "w:right", "w:end")
INDENT(FirstLineIndent, "w:firstLine", "w:hanging")

// ---- tab segments: the run's text split at its tabs ----

static std::vector<std::string> segments(xml_node run) {
    std::vector<std::string> list(1);
    for (char c : plainText(run)) {
        if (c == '\t') list.emplace_back();
        else list.back() += c;
    }
    return list;
}

WORD_API int64_t WordRun_GetTabSegmentCount(void* h) { return segments(H(h)->node).size(); }

WORD_API char* WordRun_GetTabSegmentText(void* h, int64_t index, int* error) {
    auto list = segments(H(h)->node);
    if (index < 0 || index >= (int64_t)list.size()) return fail(error, ErrRange), nullptr;
    return dup(list[index]);
}

WORD_API void WordRun_SetTabSegmentText(void* h, int64_t index, const char* text, int* error) {
    auto list = segments(H(h)->node);
    if (index < 0 || index >= (int64_t)list.size()) return fail(error, ErrRange);
    list[index] = str(text);
    std::string joined;
    for (size_t i = 0; i < list.size(); ++i) joined += (i ? "\t" : "") + list[i];
    setPlainText(H(h)->node, joined.c_str());
}

// ---- hyperlinks ----

WORD_API void* WordParagraph_AppendHyperlink(void* p, const char* text, const char* address, int* error) {
    if (str(address).empty()) return fail(error, ErrArgument), nullptr;
    Doc& doc = *H(p)->doc;
    std::string id = addRelationship(doc, doc.partOf(H(p)->node), std::string(REL_BASE) + "/hyperlink", address, true);
    xml_node link = attr(H(p)->node.append_child("w:hyperlink"), "r:id", id);
    newRun(link, text);
    return newHandle(H(p)->doc, KHyperlink, link);
}

WORD_API void* WordHyperlink_RunAt(void* h, int64_t index) { return same(H(h), KRun, nth(H(h)->node, "w:r", index)); }

WORD_API void* WordHyperlink_AppendRun(void* h, const char* text) { return same(H(h), KRun, newRun(H(h)->node, text)); }

WORD_API void WordHyperlink_RemoveRun(void* h, void* run) {
    if (run && H(run)->node.parent() == H(h)->node) H(h)->node.remove_child(H(run)->node);
}

WORD_API char* WordHyperlink_GetTooltip(void* h) {
    auto tooltip = H(h)->node.attribute("w:tooltip");
    return tooltip ? dup(tooltip.value()) : nullptr;
}

WORD_API void WordHyperlink_SetTooltip(void* h, const char* value) { attr(H(h)->node, "w:tooltip", str(value)); }
