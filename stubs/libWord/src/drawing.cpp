// Replaces the native libWord's drawings, section 6 of ../shared/libWord.md: pictures (inline
// DrawingML pictures with their media parts and SVG representations), shapes (wps:wsp) and shape
// groups (wpg:wgp) anchored in a paragraph.
#include "word.h"

#include <algorithm>
#include <cstdlib>
#include <cstring>

static std::string num(double value) { return std::to_string((long)value); }

static xml_node appendXml(xml_node parent, const std::string& xml) {
    pugi::xml_document fragment;
    fragment.load_string(xml.c_str());
    return parent.append_copy(fragment.document_element());
}

// Declares the DrawingML prefixes on the part that holds node, and gives an id unique in the document.
static long prepareDrawing(Doc& doc, xml_node node) {
    xml_node root = doc.part(doc.partOf(node)).document_element();
    for (const char* prefix : {"wp", "a", "pic", "wps", "wpg", "r"}) declareNamespace(root, prefix);
    std::vector<xml_node> roots = headerFooterRoots(doc);
    roots.push_back(doc.part(doc.main).document_element());
    long next = 1;
    for (xml_node part : roots)
        for (const auto& found : part.select_nodes("//wp:docPr")) next = std::max(next, found.node().attribute("id").as_int() + 1L);
    return next;
}

// The graphic of a run's drawing: pic:pic, wps:wsp or wpg:wgp.
static xml_node graphicOf(xml_node run) {
    return run.child("w:drawing").first_child().child("a:graphic").child("a:graphicData").first_child();
}

// ---- pictures ----

WORD_API void* WordContainer_AppendParagraphWithPicture(void* c, const uint8_t* bytes, int64_t length, int64_t mediaType,
                                                        const char* originalFileName, int64_t width, int64_t height, int* error) {
    if (mediaType != 1 && mediaType != 2) return fail(error, ErrMediaType), nullptr;
    if (!bytes || length <= 0) return fail(error, ErrArgument), nullptr;
    Doc& doc = *H(c)->doc;
    std::string file = str(originalFileName);
    file = file.substr(file.rfind('/') + 1);
    if (file.empty()) file = mediaType == 1 ? "image.png" : "image.jpeg";
    size_t dot = std::min(file.rfind('.'), file.size());
    std::string name = "word/media/" + file;
    for (int n = 1; doc.has(name); ++n) name = "word/media/" + file.substr(0, dot) + std::to_string(n) + file.substr(dot);
    doc.addPart(name, std::string(reinterpret_cast<const char*>(bytes), length));
    addContentType(doc, name, mediaType == 1 ? "image/png" : "image/jpeg");
    std::string source = doc.partOf(H(c)->node);
    std::string id = addRelationship(doc, source, std::string(REL_BASE) + "/image", relativeTarget(source, name));

    long docPr = prepareDrawing(doc, H(c)->node);
    std::string extent = "cx=\"" + num(width * 9525) + "\" cy=\"" + num(height * 9525) + "\"";
    xml_node paragraph = appendBlock(H(c)->node, "w:p");
    xml_node drawing = appendXml(paragraph.append_child("w:r"),
        "<w:drawing><wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\"><wp:extent " + extent + "/>"
        "<wp:docPr id=\"" + num(docPr) + "\" name=\"Picture " + num(docPr) + "\"/><a:graphic><a:graphicData "
        "uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic><pic:nvPicPr><pic:cNvPr id=\"0\"/>"
        "<pic:cNvPicPr/></pic:nvPicPr><pic:blipFill><a:blip r:embed=\"" + id + "\"/><a:stretch><a:fillRect/></a:stretch>"
        "</pic:blipFill><pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext " + extent + "/></a:xfrm><a:prstGeom prst=\"rect\">"
        "<a:avLst/></a:prstGeom></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>");
    attr(graphicOf(drawing.parent()).child("pic:nvPicPr").child("pic:cNvPr"), "name", file);
    return newHandle(H(c)->doc, KParagraph, paragraph);
}

static bool isPicture(xml_node run) { return !strcmp(graphicOf(run).name(), "pic:pic"); }

WORD_API uint8_t WordRun_IsDrawing(void* r) { return isPicture(H(r)->node); }
WORD_API void* WordRun_GetDrawing(void* r) { return isPicture(H(r)->node) ? same(H(r), KDrawing, H(r)->node.child("w:drawing")) : nullptr; }
WORD_API uint8_t WordDrawing_IsPicture(void* d) { return isPicture(H(d)->node.parent()); }

static xml_node blip(void* d) { return graphicOf(H(d)->node.parent()).child("pic:blipFill").child("a:blip"); }

static xml_node svgBlip(void* d) {
    xml_node ext = blip(d).child("a:extLst").find_child_by_attribute("a:ext", "uri", "{96DAC541-7B7A-43D3-8B79-37D633B846F1}");
    return ext.child("asvg:svgBlip");
}

// The part that a blip's r:embed names, "" when there is none.
static std::string embedded(void* d, xml_node blipElement) {
    Doc& doc = *H(d)->doc;
    if (!blipElement) return "";
    std::string part = relationshipTarget(doc, doc.partOf(H(d)->node), blipElement.attribute("r:embed").value());
    return doc.has(part) ? part : "";
}

static uint8_t* partBytes(void* d, xml_node blipElement, int* size, int* error) {
    std::string part = embedded(d, blipElement);
    if (part.empty()) return fail(error, ErrNoPicture), nullptr;
    std::string bytes = H(d)->doc->bytes(part);
    auto* copy = static_cast<uint8_t*>(malloc(bytes.size() ? bytes.size() : 1));
    memcpy(copy, bytes.data(), bytes.size());
    *size = (int)bytes.size();
    return copy;
}

static char* fileName(void* d, xml_node blipElement) {
    std::string part = embedded(d, blipElement);
    return part.empty() ? nullptr : dup(part.substr(part.rfind('/') + 1));
}

WORD_API uint8_t* WordDrawing_PictureData(void* d, int* size, int* error) { return partBytes(d, blip(d), size, error); }
WORD_API char* WordDrawing_PictureFileName(void* d) { return fileName(d, blip(d)); }
WORD_API uint8_t WordDrawing_HasSVGRepresentation(void* d) { return !embedded(d, svgBlip(d)).empty(); }
WORD_API uint8_t* WordDrawing_SVGRepresentationData(void* d, int* size, int* error) { return partBytes(d, svgBlip(d), size, error); }
WORD_API char* WordDrawing_SVGRepresentationFileName(void* d) { return fileName(d, svgBlip(d)); }

WORD_API int64_t WordDrawing_PictureType(void* d) {
    std::string part = embedded(d, blip(d));
    if (part.empty()) return 0;
    std::string type = contentType(*H(d)->doc, part);
    return type == "image/png" ? 1 : type == "image/jpeg" ? 2 : 10;
}

WORD_API char* WordDrawing_GetAltTextDescription(void* d) {
    auto descr = H(d)->node.first_child().child("wp:docPr").attribute("descr");
    return descr ? dup(descr.value()) : nullptr;
}

WORD_API void WordDrawing_SetAltTextDescription(void* d, const char* value) {
    attr(H(d)->node.first_child().child("wp:docPr"), "descr", str(value));
}

// ---- shapes ----

static const char* const PRESETS[] = {"rect", "roundRect", "ellipse", "line", "triangle", "pentagon", "hexagon",
                                      "heptagon", "octagon", "decagon", "dodecagon", "diamond", "trapezoid",
                                      "parallelogram", "rtTriangle", "cloud", "wedgeEllipseCallout", "teardrop"};

static std::string box(const char* offset, const char* extent, double x, double y, double cx, double cy) {
    return std::string("<a:") + offset + " x=\"" + num(x) + "\" y=\"" + num(y) + "\"/><a:" + extent + " cx=\"" + num(cx) +
           "\" cy=\"" + num(cy) + "\"/>";
}

static std::string shapeXml(int64_t type, double x, double y, double cx, double cy) {
    return "<wps:wsp><wps:cNvSpPr/><wps:spPr><a:xfrm>" + box("off", "ext", x, y, cx, cy) + "</a:xfrm><a:prstGeom prst=\"" +
           PRESETS[type] + "\"><a:avLst/></a:prstGeom><a:noFill/><a:ln w=\"12700\"><a:solidFill><a:srgbClr val=\"000000\"/>"
           "</a:solidFill></a:ln></wps:spPr><wps:bodyPr/></wps:wsp>";
}

static bool badShape(int64_t type, double cx, double cy, int* error) {
    if (type >= 0 && type <= 17 && cx > 0 && cy > 0) return false;
    fail(error, ErrArgument);
    return true;
}

// A new run in the paragraph holding an anchored shape or, with group, a group whose first shape fills it.
static xml_node anchoredRun(void* p, int64_t type, double x, double y, double cx, double cy, int64_t unit, bool group) {
    x = toEmu(x, unit), y = toEmu(y, unit), cx = toEmu(cx, unit), cy = toEmu(cy, unit);
    long id = prepareDrawing(*H(p)->doc, H(p)->node);
    std::string graphic = group ? "<a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessingGroup\">"
                                  "<wpg:wgp><wpg:cNvGrpSpPr/><wpg:grpSpPr><a:xfrm>" + box("off", "ext", 0, 0, cx, cy) +
                                  box("chOff", "chExt", 0, 0, cx, cy) + "</a:xfrm></wpg:grpSpPr>" +
                                  shapeXml(type, 0, 0, cx, cy) + "</wpg:wgp></a:graphicData>"
                                : "<a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessingShape\">" +
                                  shapeXml(type, 0, 0, cx, cy) + "</a:graphicData>";
    xml_node run = H(p)->node.append_child("w:r");
    appendXml(run, "<w:drawing><wp:anchor distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\" simplePos=\"0\" relativeHeight=\"" +
              num(id) + "\" behindDoc=\"0\" locked=\"0\" layoutInCell=\"1\" allowOverlap=\"1\"><wp:simplePos x=\"0\" y=\"0\"/>"
              "<wp:positionH relativeFrom=\"column\"><wp:posOffset>" + num(x) + "</wp:posOffset></wp:positionH>"
              "<wp:positionV relativeFrom=\"paragraph\"><wp:posOffset>" + num(y) + "</wp:posOffset></wp:positionV>"
              "<wp:extent cx=\"" + num(cx) + "\" cy=\"" + num(cy) + "\"/><wp:wrapNone/><wp:docPr id=\"" + num(id) +
              "\" name=\"Shape " + num(id) + "\"/><a:graphic>" + graphic + "</a:graphic></wp:anchor></w:drawing>");
    return run;
}

#define APPEND_SHAPE(Name, group, kind, result) \
    WORD_API void* WordParagraph_##Name(void* p, int64_t type, double x, double y, double cx, double cy, int64_t unit, int* error) { \
        if (badShape(type, cx, cy, error)) return nullptr; \
        xml_node run = anchoredRun(p, type, x, y, cx, cy, unit, group); \
        return newHandle(H(p)->doc, kind, result); }

APPEND_SHAPE(AppendShape, false, KShape, graphicOf(run))
APPEND_SHAPE(AppendShapeRun, false, KRun, run)
APPEND_SHAPE(AppendShapeGroup, true, KShapeGroup, graphicOf(run))
APPEND_SHAPE(AppendShapeGroupRun, true, KRun, run)

static bool isShape(xml_node run) {
    const char* name = graphicOf(run).name();
    return !strcmp(name, "wps:wsp") || !strcmp(name, "wpg:wgp");
}

WORD_API uint8_t WordRun_IsShape(void* r) { return isShape(H(r)->node); }

WORD_API void* WordRun_GetShape(void* r) {
    xml_node graphic = graphicOf(H(r)->node);
    return !strcmp(graphic.name(), "wps:wsp") ? same(H(r), KShape, graphic) : nullptr;
}

WORD_API void* WordShapeGroup_AppendShape(void* g, int64_t type, double x, double y, double cx, double cy, int64_t unit, int* error) {
    if (badShape(type, cx, cy, error)) return nullptr;
    return newHandle(H(g)->doc, KShape, appendXml(H(g)->node, shapeXml(type, toEmu(x, unit), toEmu(y, unit), toEmu(cx, unit), toEmu(cy, unit))));
}

WORD_API void* WordShapeGroup_GetShape(void* g, int64_t index, int* error) {
    xml_node shape = nth(H(g)->node, "wps:wsp", index);
    if (!shape) return fail(error, ErrRange), nullptr;
    return newHandle(H(g)->doc, KShape, shape);
}

WORD_API int64_t WordShapeGroup_GetLastShapeIndex(void* g) { return (int64_t)children(H(g)->node, "wps:wsp").size() - 1; }

// ---- position and size: the anchor's for a shape or group in a paragraph, the xfrm's in a group ----

static xml_node anchorOf(xml_node shape) {
    xml_node data = shape.parent();
    return !strcmp(data.name(), "a:graphicData") ? data.parent().parent() : xml_node();
}

static xml_node spPr(xml_node shape) { return shape.child(!strcmp(shape.name(), "wpg:wgp") ? "wpg:grpSpPr" : "wps:spPr"); }
static xml_node xfrm(xml_node shape) { return ensure(spPr(shape), "a:xfrm"); }

// Units of ShapeBase: Twips 0, Inches 1, CM 2; one twip is 635 EMU.
static double fromShapeUnits(double value, int64_t unit) { return unit == 0 ? value * 635 : toEmu(value, unit); }
static double toShapeUnits(double emu, int64_t unit) { return unit == 0 ? emu / 635 : fromEmu(emu, unit); }

static double getDimension(void* s, int which, int64_t unit) {
    xml_node shape = H(s)->node, anchor = anchorOf(shape);
    double emu;
    if (which < 2 && anchor) emu = anchor.child(which ? "wp:positionV" : "wp:positionH").child("wp:posOffset").text().as_double();
    else if (which < 2) emu = xfrm(shape).child("a:off").attribute(which ? "y" : "x").as_double();
    else emu = (anchor ? anchor.child("wp:extent") : xfrm(shape).child("a:ext")).attribute(which == 2 ? "cx" : "cy").as_double();
    return toShapeUnits(emu, unit);
}

static void setDimension(void* s, int which, int64_t unit, double value) {
    xml_node shape = H(s)->node, anchor = anchorOf(shape);
    std::string emu = num(fromShapeUnits(value, unit));
    if (which < 2 && anchor) anchor.child(which ? "wp:positionV" : "wp:positionH").child("wp:posOffset").text().set(emu.c_str());
    else if (which < 2) attr(ensure(xfrm(shape), "a:off"), which ? "y" : "x", emu);
    else {
        attr(ensure(xfrm(shape), "a:ext"), which == 2 ? "cx" : "cy", emu);
        if (anchor) attr(anchor.child("wp:extent"), which == 2 ? "cx" : "cy", emu);
    }
}

#define DIMENSION(Name, which) \
    WORD_API double WordShapeBase_Get##Name(void* s, int64_t unit) { return getDimension(s, which, unit); } \
    WORD_API void WordShapeBase_Set##Name(void* s, int64_t unit, double v) { setDimension(s, which, unit, v); }

DIMENSION(X, 0)
DIMENSION(Y, 1)
DIMENSION(Width, 2)
DIMENSION(Height, 3)

// ---- shape properties ----

static const char* const WRAPS[] = {"wp:wrapNone", "wp:wrapSquare", "wp:wrapThrough", "wp:wrapTight", "wp:wrapTopAndBottom"};

WORD_API int64_t WordShape_GetTextWrap(void* s) {
    xml_node anchor = anchorOf(H(s)->node);
    for (int i = 0; i < 5; ++i)
        if (anchor.child(WRAPS[i])) return i;
    return 0;
}

WORD_API void WordShape_SetTextWrap(void* s, int64_t value) {
    xml_node anchor = anchorOf(H(s)->node);
    if (!anchor || value < 0 || value > 4) return;
    for (const char* wrap : WRAPS) removeChild(anchor, wrap);
    xml_node wrap = insertOrdered(anchor, WRAPS[value]);
    if (value >= 1 && value <= 3) attr(wrap, "wrapText", "bothSides");
    if (value == 2 || value == 3)
        appendXml(wrap, "<wp:wrapPolygon edited=\"0\"><wp:start x=\"0\" y=\"0\"/><wp:lineTo x=\"0\" y=\"21600\"/>"
                        "<wp:lineTo x=\"21600\" y=\"21600\"/><wp:lineTo x=\"21600\" y=\"0\"/><wp:lineTo x=\"0\" y=\"0\"/></wp:wrapPolygon>");
}

WORD_API double WordShape_GetRotation(void* s) { return xfrm(H(s)->node).attribute("rot").as_double() / 60000; }
WORD_API void WordShape_SetRotation(void* s, double degrees) { attr(xfrm(H(s)->node), "rot", num(degrees * 60000)); }

static xml_node line(void* s) { return ensure(spPr(H(s)->node), "a:ln"); }

WORD_API double WordShape_GetLineWidth(void* s) { return line(s).attribute("w").as_double() / 12700; }
WORD_API void WordShape_SetLineWidth(void* s, double points) { attr(line(s), "w", num(points * 12700)); }

// A fill (of the shape or of its line): a:noFill or a:solidFill/a:srgbClr.
static void setSolid(xml_node owner, const std::string& hex) {
    removeChild(owner, "a:noFill");
    attr(ensure(ensure(owner, "a:solidFill"), "a:srgbClr"), "val", hex);
}

static void setNoFill(xml_node owner, uint8_t none) {
    if (!none) return setSolid(owner, owner.child("a:solidFill") ? owner.child("a:solidFill").child("a:srgbClr").attribute("val").value() : "FFFFFF");
    removeChild(owner, "a:solidFill");
    ensure(owner, "a:noFill");
}

static void getSolid(xml_node owner, double* r, double* g, double* b, double* a) {
    if (!parseColor(owner.child("a:solidFill").child("a:srgbClr").attribute("val").value(), r, g, b, a)) *r = *g = *b = *a = 0;
}

WORD_API uint8_t WordShape_GetNoLine(void* s) { return (bool)line(s).child("a:noFill"); }
WORD_API void WordShape_SetNoLine(void* s, uint8_t v) { setNoFill(line(s), v); }
WORD_API uint8_t WordShape_GetNoFill(void* s) { return (bool)spPr(H(s)->node).child("a:noFill"); }
WORD_API void WordShape_SetNoFill(void* s, uint8_t v) { setNoFill(spPr(H(s)->node), v); }
WORD_API void WordShape_GetSolidFillColor(void* s, double* r, double* g, double* b, double* a) { getSolid(spPr(H(s)->node), r, g, b, a); }
WORD_API void WordShape_SetSolidFillColor(void* s, double r, double g, double b, double) { setSolid(spPr(H(s)->node), hexColor(r, g, b)); }
WORD_API void WordShape_GetLineColor(void* s, double* r, double* g, double* b, double* a) { getSolid(line(s), r, g, b, a); }
WORD_API void WordShape_SetLineColor(void* s, double r, double g, double b, double) { setSolid(line(s), hexColor(r, g, b)); }

static const char* const ANCHORS[] = {"t", "ctr", "b"};

WORD_API int64_t WordShape_GetVerticalAlignment(void* s) {
    return indexOf(ANCHORS, 3, H(s)->node.child("wps:bodyPr").attribute("anchor").value(), 0);
}

WORD_API void WordShape_SetVerticalAlignment(void* s, int64_t v) {
    if (v >= 0 && v <= 2) attr(ensure(H(s)->node, "wps:bodyPr"), "anchor", ANCHORS[v]);
}

WORD_API int64_t WordShape_GetType(void* s) {
    return indexOf(PRESETS, 18, spPr(H(s)->node).child("a:prstGeom").attribute("prst").value(), -1);
}

// Handle adjustments: a:gd named adj (or adj1) and adj2, fmla="val N".
static xml_node guide(void* s, int which, bool create) {
    xml_node list = spPr(H(s)->node).child("a:prstGeom").child("a:avLst");
    xml_node gd = list.find_child_by_attribute("a:gd", "name", which == 1 ? "adj1" : "adj2");
    if (!gd && which == 1) gd = list.find_child_by_attribute("a:gd", "name", "adj");
    if (gd || !create || !list) return gd;
    bool numbered = which == 2 || WordShape_GetType(s) == 16;
    return attr(list.append_child("a:gd"), "name", numbered ? "adj" + std::to_string(which) : "adj");
}

static int64_t getGuide(void* s, int which) {
    const char* formula = guide(s, which, false).attribute("fmla").value();
    return strncmp(formula, "val ", 4) ? 0 : atoll(formula + 4);
}

WORD_API uint8_t WordShape_HasHandleAdjustment1(void* s) { return (bool)guide(s, 1, false); }
WORD_API uint8_t WordShape_HasHandleAdjustment2(void* s) { return (bool)guide(s, 2, false); }
WORD_API int64_t WordShape_GetHandleAdjustment1(void* s) { return getGuide(s, 1); }
WORD_API int64_t WordShape_GetHandleAdjustment2(void* s) { return getGuide(s, 2); }
WORD_API void WordShape_SetHandleAdjustment1(void* s, int64_t v) { attr(guide(s, 1, true), "fmla", "val " + std::to_string(v)); }
WORD_API void WordShape_SetHandleAdjustment2(void* s, int64_t v) { attr(guide(s, 2, true), "fmla", "val " + std::to_string(v)); }

WORD_API void* WordShape_GetContainer(void* s, uint8_t create) {
    xml_node content = H(s)->node.child("wps:txbx").child("w:txbxContent");
    if (!content && create) content = ensure(ensure(H(s)->node, "wps:txbx"), "w:txbxContent");
    return same(H(s), KShapeContainer, content);
}
