// Replaces the native libWord's package layer: handles and arrays, errors, the .docx package read
// and written through libzip, relationships and content types, the shared helpers (schema order,
// units, colours) and section 1 of ../shared/libWord.md: create, open, save, core properties.
#include "word.h"

#include <zip.h>

#include <algorithm>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <sstream>

const char* const W_NS = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
const char* const R_NS = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
const char* const REL_BASE = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
static const char* const PKG_REL_NS = "http://schemas.openxmlformats.org/package/2006/relationships";
static const char* const CORE_REL = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
static const char* const XML_DECL = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n";

// ---- handles, arrays, errors ----

Handle* newHandle(const std::shared_ptr<Doc>& doc, Kind kind, xml_node node, int extra) {
    Handle* h = new Handle();
    h->doc = doc;
    h->kind = kind;
    h->node = node;
    h->extra = extra;
    return h;
}

static void unref(Handle* h) {
    if (h && --h->refs == 0) delete h;
}

Handle::~Handle() {
    for (Handle* item : items) unref(item);
}

WORD_API void Word_UnRefObject(void* instance) { unref(H(instance)); }

WORD_API void Word_FreeBuffer(void* buffer) { free(buffer); }

WORD_API int64_t Word_ArrayCount(void* instance) { return instance ? (int64_t)H(instance)->items.size() : 0; }

WORD_API void* WordArrayElementAt(void* instance, int64_t index) {
    if (!instance || index < 0 || index >= (int64_t)H(instance)->items.size()) return nullptr;
    Handle* item = H(instance)->items[index];
    ++item->refs;
    return item;
}

WORD_API const char* Word_GetErrorDescription(int error) {
    static const char* const text[] = {
        "No error",
        "The file could not be written",
        "The file is not a Word document: it could not be read as a ZIP package",
        "The file is not a Word document: it has no main document part",
        "An argument is empty or outside its allowed values",
        "The index is out of range",
        "A style with this id already exists",
        "The style id names no style of the document",
        "The run holds a drawing",
        "The run is not a field",
        "Another bookmark already has this name",
        "The picture part is missing",
        "The media type is not supported",
    };
    return error >= 0 && error < (int)(sizeof text / sizeof *text) ? text[error] : "Unknown error";
}

char* dup(const std::string& s) {
    char* p = static_cast<char*>(malloc(s.size() + 1));
    memcpy(p, s.c_str(), s.size() + 1);
    return p;
}

// ---- schema order ----

static const std::map<std::string, std::vector<std::string>>& schema() {
    static const std::map<std::string, std::vector<std::string>> order = [] {
        std::map<std::string, std::vector<std::string>> m;
        std::vector<std::string> borders = {"w:top", "w:left", "w:start", "w:bottom", "w:right", "w:end",
                                            "w:insideH", "w:insideV", "w:tl2br", "w:tr2bl"};
        m["w:r"] = {"w:rPr"};
        m["w:p"] = {"w:pPr"};
        m["w:tc"] = {"w:tcPr"};
        m["w:tr"] = {"w:tblPrEx", "w:trPr"};
        m["w:tbl"] = {"w:tblPr", "w:tblGrid"};
        m["w:rPr"] = {"w:rStyle", "w:rFonts", "w:b", "w:bCs", "w:i", "w:iCs", "w:caps", "w:smallCaps",
                      "w:strike", "w:dstrike", "w:outline", "w:shadow", "w:emboss", "w:imprint", "w:noProof",
                      "w:snapToGrid", "w:vanish", "w:webHidden", "w:color", "w:spacing", "w:w", "w:kern",
                      "w:position", "w:sz", "w:szCs", "w:highlight", "w:u", "w:effect", "w:bdr", "w:shd",
                      "w:fitText", "w:vertAlign", "w:rtl", "w:cs", "w:em", "w:lang", "w:eastAsianLayout",
                      "w:specVanish", "w:oMath", "w:rPrChange"};
        m["w:pPr"] = {"w:pStyle", "w:keepNext", "w:keepLines", "w:pageBreakBefore", "w:framePr",
                      "w:widowControl", "w:numPr", "w:suppressLineNumbers", "w:pBdr", "w:shd", "w:tabs",
                      "w:suppressAutoHyphens", "w:kinsoku", "w:wordWrap", "w:overflowPunct", "w:topLinePunct",
                      "w:autoSpaceDE", "w:autoSpaceDN", "w:bidi", "w:adjustRightInd", "w:snapToGrid",
                      "w:spacing", "w:ind", "w:contextualSpacing", "w:mirrorIndents", "w:suppressOverlap",
                      "w:jc", "w:textDirection", "w:textAlignment", "w:textboxTightWrap", "w:outlineLvl",
                      "w:divId", "w:cnfStyle", "w:rPr", "w:sectPr", "w:pPrChange"};
        m["w:tblPr"] = {"w:tblStyle", "w:tblpPr", "w:tblOverlap", "w:bidiVisual", "w:tblStyleRowBandSize",
                        "w:tblStyleColBandSize", "w:tblW", "w:jc", "w:tblCellSpacing", "w:tblInd",
                        "w:tblBorders", "w:shd", "w:tblLayout", "w:tblCellMar", "w:tblLook",
                        "w:tblCaption", "w:tblDescription", "w:tblPrChange"};
        m["w:trPr"] = {"w:cnfStyle", "w:divId", "w:gridBefore", "w:gridAfter", "w:wBefore", "w:wAfter",
                       "w:cantSplit", "w:trHeight", "w:tblHeader", "w:tblCellSpacing", "w:jc", "w:hidden"};
        m["w:tcPr"] = {"w:cnfStyle", "w:tcW", "w:gridSpan", "w:hMerge", "w:vMerge", "w:tcBorders", "w:shd",
                       "w:noWrap", "w:tcMar", "w:textDirection", "w:tcFitText", "w:vAlign", "w:hideMark",
                       "w:headers", "w:cellIns", "w:cellDel", "w:cellMerge", "w:tcPrChange"};
        m["w:sectPr"] = {"w:headerReference", "w:footerReference", "w:footnotePr", "w:endnotePr", "w:type",
                         "w:pgSz", "w:pgMar", "w:paperSrc", "w:pgBorders", "w:lnNumType", "w:pgNumType",
                         "w:cols", "w:formProt", "w:vAlign", "w:noEndnote", "w:titlePg", "w:textDirection",
                         "w:bidi", "w:rtlGutter", "w:docGrid", "w:printerSettings", "w:sectPrChange"};
        m["w:style"] = {"w:name", "w:aliases", "w:basedOn", "w:next", "w:link", "w:autoRedefine",
                        "w:hidden", "w:uiPriority", "w:semiHidden", "w:unhideWhenUsed", "w:qFormat",
                        "w:locked", "w:personal", "w:personalCompose", "w:personalReply", "w:rsid", "w:pPr",
                        "w:rPr", "w:tblPr", "w:trPr", "w:tcPr", "w:tblStylePr"};
        m["w:styles"] = {"w:docDefaults", "w:latentStyles", "w:style"};
        m["w:docDefaults"] = {"w:rPrDefault", "w:pPrDefault"};
        m["w:numPr"] = {"w:ilvl", "w:numId"};
        m["w:tblStylePr"] = {"w:pPr", "w:rPr", "w:tblPr", "w:trPr", "w:tcPr"};
        m["w:tblBorders"] = borders;
        m["w:tcBorders"] = borders;
        m["w:settings"] = {"w:writeProtection", "w:view", "w:zoom", "w:removePersonalInformation",
                           "w:removeDateAndTime", "w:doNotDisplayPageBoundaries", "w:displayBackgroundShape",
                           "w:printPostScriptOverText", "w:printFractionalCharacterWidth", "w:printFormsData",
                           "w:embedTrueTypeFonts", "w:embedSystemFonts", "w:saveSubsetFonts",
                           "w:saveFormsData", "w:mirrorMargins", "w:alignBordersAndEdges",
                           "w:bordersDoNotSurroundHeader", "w:bordersDoNotSurroundFooter", "w:gutterAtTop",
                           "w:hideSpellingErrors", "w:hideGrammaticalErrors", "w:activeWritingStyle",
                           "w:proofState", "w:formsDesign", "w:attachedTemplate", "w:linkStyles",
                           "w:stylePaneFormatFilter", "w:stylePaneSortMethod", "w:documentType",
                           "w:mailMerge", "w:revisionView", "w:trackRevisions", "w:doNotTrackMoves",
                           "w:doNotTrackFormatting", "w:documentProtection", "w:autoFormatOverride",
                           "w:styleLockTheme", "w:styleLockQFSet", "w:defaultTabStop", "w:autoHyphenation",
                           "w:consecutiveHyphenLimit", "w:hyphenationZone", "w:doNotHyphenateCaps",
                           "w:showEnvelope", "w:summaryLength", "w:clickAndTypeStyle",
                           "w:defaultTableStyle", "w:evenAndOddHeaders"};
        m["wps:spPr"] = {"a:xfrm", "a:custGeom", "a:prstGeom", "a:noFill", "a:solidFill", "a:gradFill",
                         "a:blipFill", "a:pattFill", "a:grpFill", "a:ln", "a:effectLst", "a:effectDag",
                         "a:scene3d", "a:sp3d", "a:extLst"};
        m["a:ln"] = {"a:noFill", "a:solidFill", "a:gradFill", "a:pattFill", "a:prstDash", "a:custDash",
                     "a:round", "a:bevel", "a:miter", "a:headEnd", "a:tailEnd", "a:extLst"};
        m["wps:wsp"] = {"wps:cNvPr", "wps:cNvSpPr", "wps:cNvCnPr", "wps:spPr", "wps:style", "wps:extLst",
                        "wps:txbx", "wps:linkedTxbx", "wps:bodyPr"};
        m["wp:anchor"] = {"wp:simplePos", "wp:positionH", "wp:positionV", "wp:extent", "wp:effectExtent",
                          "wp:wrapNone", "wp:wrapSquare", "wp:wrapTight", "wp:wrapThrough",
                          "wp:wrapTopAndBottom", "wp:docPr", "wp:cNvGraphicFramePr", "a:graphic"};
        return m;
    }();
    return order;
}

xml_node child(xml_node parent, const char* name) { return parent ? parent.child(name) : xml_node(); }

std::vector<xml_node> children(xml_node parent, const char* name) {
    std::vector<xml_node> list;
    for (xml_node n = parent.child(name); n; n = n.next_sibling(name)) list.push_back(n);
    return list;
}

xml_node nth(xml_node parent, const char* name, int64_t index) {
    auto list = children(parent, name);
    return index >= 0 && index < (int64_t)list.size() ? list[index] : xml_node();
}

xml_node insertOrdered(xml_node parent, const char* name) {
    auto known = schema().find(parent.name());
    if (known != schema().end()) {
        const auto& order = known->second;
        auto rank = [&](const char* n) { return std::find(order.begin(), order.end(), n) - order.begin(); };
        long mine = rank(name);
        for (xml_node sibling = parent.first_child(); sibling; sibling = sibling.next_sibling())
            if (sibling.type() == pugi::node_element && rank(sibling.name()) > mine)
                return parent.insert_child_before(name, sibling);
    }
    return parent.append_child(name);
}

xml_node ensure(xml_node parent, const char* name) {
    xml_node found = parent.child(name);
    return found ? found : insertOrdered(parent, name);
}

void removeChild(xml_node parent, const char* name) {
    if (parent) parent.remove_child(name);
}

xml_node attr(xml_node node, const char* name, const std::string& value) {
    xml_node n = node;
    (n.attribute(name) ? n.attribute(name) : n.append_attribute(name)).set_value(value.c_str());
    return node;
}

// ---- units and colours ----

static double perInch(long unit, double inch, double cm) { return unit == 1 ? inch : unit == 2 ? cm : 1; }

double fromTwips(double twips, long unit) { return twips / perInch(unit, 1440, 1440 / 2.54); }
double toTwips(double value, long unit) { return std::round(value * perInch(unit, 1440, 1440 / 2.54)); }
double fromEmu(double emu, long unit) { return emu / perInch(unit, 914400, 360000); }
double toEmu(double value, long unit) { return std::round(value * perInch(unit, 914400, 360000)); }

std::string hexColor(double r, double g, double b) {
    char buffer[8];
    auto byte = [](double v) { return (int)std::lround(std::clamp(v, 0.0, 1.0) * 255); };
    snprintf(buffer, sizeof buffer, "%02X%02X%02X", byte(r), byte(g), byte(b));
    return buffer;
}

bool parseColor(const char* hex, double* r, double* g, double* b, double* a) {
    unsigned int value = 0;
    if (!hex || strlen(hex) != 6 || sscanf(hex, "%6x", &value) != 1) return false;
    *r = ((value >> 16) & 255) / 255.0;
    *g = ((value >> 8) & 255) / 255.0;
    *b = (value & 255) / 255.0;
    *a = 0.0;
    return true;
}

long indexOf(const char* const* names, long count, const char* name, long fallback) {
    for (long i = 0; i < count; ++i)
        if (name && strcmp(names[i], name) == 0) return i;
    return fallback;
}

// ---- the package ----

static const unsigned PARSE = pugi::parse_default | pugi::parse_declaration | pugi::parse_ws_pcdata_single;

pugi::xml_document& Doc::part(const std::string& name) {
    auto found = xml.find(name);
    if (found != xml.end()) return *found->second;
    auto& parsed = xml[name] = std::make_unique<pugi::xml_document>();
    auto bytes = raw.find(name);
    if (bytes != raw.end()) {
        parsed->load_buffer(bytes->second.data(), bytes->second.size(), PARSE);
        raw.erase(bytes);
    }
    return *parsed;
}

void Doc::addPart(const std::string& name, const std::string& bytes) {
    if (std::find(order.begin(), order.end(), name) == order.end()) order.push_back(name);
    xml.erase(name);
    raw[name] = bytes;
}

std::string Doc::partOf(xml_node node) const {
    xml_node root = node.root();
    for (const auto& entry : xml)
        if (*entry.second == root) return entry.first;
    return main;
}

std::string Doc::bytes(const std::string& name) const {
    auto parsed = xml.find(name);
    if (parsed != xml.end()) {
        std::ostringstream out;
        parsed->second->save(out, "", pugi::format_raw | pugi::format_no_declaration);
        return out.str();
    }
    auto found = raw.find(name);
    return found == raw.end() ? std::string() : found->second;
}

static void fillEmpty(pugi::xml_document& part);

bool Doc::save(const std::string& to) {
    int error = 0;
    zip_t* archive = zip_open(to.c_str(), ZIP_CREATE | ZIP_TRUNCATE, &error);
    if (!archive) return false;
    std::vector<std::string> contents;
    contents.reserve(order.size());
    for (const auto& name : order) {
        if (xml.count(name)) fillEmpty(*xml[name]);
        contents.push_back(bytes(name));
        zip_source_t* source = zip_source_buffer(archive, contents.back().data(), contents.back().size(), 0);
        if (!source || zip_file_add(archive, name.c_str(), source, ZIP_FL_OVERWRITE | ZIP_FL_ENC_UTF_8) < 0) {
            zip_source_free(source);
            zip_discard(archive);
            return false;
        }
    }
    if (zip_close(archive) == 0) return true;
    zip_discard(archive);
    return false;
}

// Word wants a paragraph in every header, footer and table cell.
static void fillEmpty(pugi::xml_document& part) {
    for (const char* name : {"//w:tc", "//w:hdr", "//w:ftr", "//w:txbxContent"})
        for (auto& found : part.select_nodes(name))
            if (!found.node().child("w:p")) found.node().append_child("w:p");
}

static bool load(Doc& doc, const std::string& path, int* error) {
    int code = 0;
    zip_t* archive = zip_open(path.c_str(), ZIP_RDONLY, &code);
    if (!archive) return fail(error, ErrNotZip), false;
    zip_int64_t count = zip_get_num_entries(archive, 0);
    for (zip_int64_t i = 0; i < count; ++i) {
        zip_stat_t stat;
        if (zip_stat_index(archive, i, 0, &stat) != 0 || !stat.name || stat.name[strlen(stat.name) - 1] == '/')
            continue;
        zip_file_t* file = zip_fopen_index(archive, i, 0);
        if (!file) continue;
        std::string bytes(stat.size, '\0');
        zip_int64_t read = zip_fread(file, bytes.data(), stat.size);
        zip_fclose(file);
        if (read == (zip_int64_t)stat.size) doc.addPart(stat.name, bytes);
    }
    zip_close(archive);
    for (xml_node rel : doc.part("_rels/.rels").child("Relationships").children("Relationship")) {
        std::string type = rel.attribute("Type").value();
        if (type == std::string(REL_BASE) + "/officeDocument")
            doc.main = resolveTarget("", rel.attribute("Target").value());
    }
    if (doc.main.empty() || !doc.has(doc.main) || !doc.part(doc.main).child("w:document").child("w:body"))
        return fail(error, ErrNoMainPart), false;
    return true;
}

// ---- relationships and content types ----

std::string relsPart(const std::string& part) {
    size_t slash = part.rfind('/');
    std::string dir = slash == std::string::npos ? "" : part.substr(0, slash + 1);
    std::string file = slash == std::string::npos ? part : part.substr(slash + 1);
    return dir + "_rels/" + file + ".rels";
}

std::string resolveTarget(const std::string& source, const std::string& target) {
    std::string path = target;
    if (!path.empty() && path[0] == '/') path = path.substr(1);
    else {
        size_t slash = source.rfind('/');
        path = (slash == std::string::npos ? "" : source.substr(0, slash + 1)) + path;
    }
    std::vector<std::string> segments;
    std::stringstream parts(path);
    for (std::string segment; std::getline(parts, segment, '/');) {
        if (segment == "..") { if (!segments.empty()) segments.pop_back(); }
        else if (!segment.empty() && segment != ".") segments.push_back(segment);
    }
    std::string result;
    for (const auto& segment : segments) result += (result.empty() ? "" : "/") + segment;
    return result;
}

static xml_node relationships(Doc& doc, const std::string& source) {
    std::string name = relsPart(source);
    if (!doc.has(name))
        doc.addPart(name, std::string(XML_DECL) + "<Relationships xmlns=\"" + PKG_REL_NS + "\"/>");
    return doc.part(name).child("Relationships");
}

std::string addRelationship(Doc& doc, const std::string& source, const std::string& type,
                            const std::string& target, bool external) {
    xml_node rels = relationships(doc, source);
    std::string id;
    for (int n = 1; id.empty() || rels.find_child_by_attribute("Id", id.c_str()); ++n) id = "rId" + std::to_string(n);
    xml_node rel = rels.append_child("Relationship");
    attr(attr(attr(rel, "Id", id), "Type", type), "Target", target);
    if (external) attr(rel, "TargetMode", "External");
    return id;
}

std::string relationshipTarget(Doc& doc, const std::string& source, const std::string& id, bool* external) {
    xml_node rel = relationships(doc, source).find_child_by_attribute("Id", id.c_str());
    bool isExternal = std::string(rel.attribute("TargetMode").value()) == "External";
    if (external) *external = isExternal;
    if (!rel) return "";
    return isExternal ? rel.attribute("Target").value() : resolveTarget(source, rel.attribute("Target").value());
}

void addContentType(Doc& doc, const std::string& part, const std::string& type) {
    xml_node types = doc.part("[Content_Types].xml").child("Types");
    std::string name = "/" + part;
    if (!types.find_child_by_attribute("Override", "PartName", name.c_str()))
        attr(attr(types.append_child("Override"), "PartName", name), "ContentType", type);
}

std::string contentType(Doc& doc, const std::string& part) {
    xml_node types = doc.part("[Content_Types].xml").child("Types");
    std::string name = "/" + part;
    if (xml_node over = types.find_child_by_attribute("Override", "PartName", name.c_str()))
        return over.attribute("ContentType").value();
    std::string extension = part.substr(part.rfind('.') + 1);
    for (xml_node def : types.children("Default"))
        if (strcasecmp(def.attribute("Extension").value(), extension.c_str()) == 0)
            return def.attribute("ContentType").value();
    return "";
}

std::string addXmlPart(Doc& doc, const std::string& name, const std::string& type, const std::string& source,
                       const std::string& relType, const std::string& xml) {
    doc.addPart(name, XML_DECL + xml);
    addContentType(doc, name, type);
    return addRelationship(doc, source, relType, relativeTarget(source, name));
}

std::string relativeTarget(const std::string& source, const std::string& part) {
    size_t slash = source.rfind('/');
    std::string dir = slash == std::string::npos ? "" : source.substr(0, slash + 1);
    return part.compare(0, dir.size(), dir) == 0 ? part.substr(dir.size()) : "/" + part;
}

std::vector<std::string> relatedParts(Doc& doc, const std::string& source, const std::string& relType) {
    std::vector<std::string> parts;
    for (xml_node rel : relationships(doc, source).children("Relationship")) {
        std::string part = resolveTarget(source, rel.attribute("Target").value());
        if (relType == rel.attribute("Type").value() && doc.has(part)) parts.push_back(part);
    }
    return parts;
}

xml_node relatedPart(Doc& doc, const std::string& source, const std::string& relType, const std::string& name,
                     const std::string& type, const std::string& xml) {
    auto parts = relatedParts(doc, source, relType);
    std::string found = parts.empty() ? "" : parts[0];
    if (found.empty()) addXmlPart(doc, found = name, type, source, relType, xml);
    return doc.part(found).document_element();
}

std::string ns(const char* prefix, const char* uri) { return std::string(" xmlns:") + prefix + "=\"" + uri + "\""; }

void declareNamespace(xml_node root, const char* prefix) {
    static const std::map<std::string, std::string> uris = {
        {"w", W_NS}, {"r", R_NS},
        {"wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing"},
        {"a", "http://schemas.openxmlformats.org/drawingml/2006/main"},
        {"pic", "http://schemas.openxmlformats.org/drawingml/2006/picture"},
        {"wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape"},
        {"wpg", "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup"},
    };
    std::string name = std::string("xmlns:") + prefix;
    if (!root.attribute(name.c_str())) root.append_attribute(name.c_str()).set_value(uris.at(prefix).c_str());
}

// ---- section 1: create, open, save ----


WORD_API void* WordDocument_Create(const char* path, int* error) {
    auto doc = std::make_shared<Doc>();
    doc->path = str(path);
    doc->main = "word/document.xml";
    doc->addPart("[Content_Types].xml", std::string(XML_DECL) +
        "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
        "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
        "<Default Extension=\"xml\" ContentType=\"application/xml\"/></Types>");
    addXmlPart(*doc, doc->main, "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml",
               "", std::string(REL_BASE) + "/officeDocument",
               "<w:document" + ns("w", W_NS) + ns("r", R_NS) + "><w:body><w:sectPr>"
               "<w:pgSz w:w=\"11906\" w:h=\"16838\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\""
               " w:left=\"1440\" w:header=\"720\" w:footer=\"720\" w:gutter=\"0\"/></w:sectPr></w:body></w:document>");
    styles(*doc);
    if (!doc->save(doc->path)) return fail(error, ErrWrite), nullptr;
    return newHandle(doc, KDocument, doc->part(doc->main).child("w:document").child("w:body"));
}

WORD_API void* WordDocument_OpenDocument(const char* path, int* error) {
    auto doc = std::make_shared<Doc>();
    doc->path = str(path);
    if (!load(*doc, doc->path, error)) return nullptr;
    return newHandle(doc, KDocument, doc->part(doc->main).child("w:document").child("w:body"));
}

WORD_API void WordDocument_Save(void* instance) { H(instance)->doc->save(H(instance)->doc->path); }

WORD_API void WordDocument_SaveAs(void* instance, const char* path) {
    if (H(instance)->doc->save(str(path))) H(instance)->doc->path = str(path);
}

// ---- section 1: core properties ----

static xml_node coreProperties(Doc& doc) {
    return relatedPart(doc, "", CORE_REL, "docProps/core.xml", "application/vnd.openxmlformats-package.core-properties+xml",
                       "<cp:coreProperties" + ns("cp", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties") +
                       ns("dc", "http://purl.org/dc/elements/1.1/") + ns("dcterms", "http://purl.org/dc/terms/") +
                       ns("dcmitype", "http://purl.org/dc/dcmitype/") +
                       ns("xsi", "http://www.w3.org/2001/XMLSchema-instance") + "/>");
}

static char* getCore(void* instance, const char* name, int* error) {
    fail(error, ErrNone);
    xml_node element = coreProperties(*H(instance)->doc).child(name);
    return element ? dup(element.text().get()) : nullptr;
}

static void setCore(void* instance, const char* name, const char* value) {
    ensure(coreProperties(*H(instance)->doc), name).text().set(str(value).c_str());
}

#define CORE_PROPERTY(Name, element) \
    WORD_API char* WordDocument_Get##Name(void* instance, int* error) { return getCore(instance, element, error); } \
    WORD_API void WordDocument_Set##Name(void* instance, const char* value) { setCore(instance, element, value); }

CORE_PROPERTY(Creator, "dc:creator")
CORE_PROPERTY(LastModifiedBy, "cp:lastModifiedBy")
CORE_PROPERTY(Subject, "dc:subject")
CORE_PROPERTY(Title, "dc:title")
CORE_PROPERTY(Keywords, "cp:keywords")
CORE_PROPERTY(Description, "dc:description")

static uint8_t getDate(void* instance, const char* name, int16_t* year, uint8_t* month, uint8_t* day,
                       uint8_t* hour, uint8_t* minute, uint8_t* second, int32_t* offset) {
    const char* text = coreProperties(*H(instance)->doc).child(name).text().get();
    int y, mo, d, h, mi, s, used = 0;
    if (sscanf(text, "%d-%d-%dT%d:%d:%d%n", &y, &mo, &d, &h, &mi, &s, &used) != 6) return 0;
    const char* zone = text + used;
    if (*zone == '.') while (*++zone >= '0' && *zone <= '9') {}
    int zoneHours = 0, zoneMinutes = 0;
    if ((*zone == '+' || *zone == '-') && sscanf(zone + 1, "%d:%d", &zoneHours, &zoneMinutes) != 2) return 0;
    *offset = (*zone == '-' ? -1 : 1) * (zoneHours * 3600 + zoneMinutes * 60);
    *year = y, *month = mo, *day = d, *hour = h, *minute = mi, *second = s;
    return 1;
}

static void setDate(void* instance, const char* name, int16_t year, uint8_t month, uint8_t day, uint8_t hour,
                    uint8_t minute, uint8_t second, int32_t offset) {
    xml_node core = coreProperties(*H(instance)->doc);
    if (!core.attribute("xmlns:dcterms")) core.append_attribute("xmlns:dcterms") = "http://purl.org/dc/terms/";
    if (!core.attribute("xmlns:xsi")) core.append_attribute("xmlns:xsi") = "http://www.w3.org/2001/XMLSchema-instance";
    char text[40];
    int n = snprintf(text, sizeof text, "%04d-%02d-%02dT%02d:%02d:%02d", year, month, day, hour, minute, second);
    int magnitude = offset < 0 ? -offset : offset;
    if (offset == 0) snprintf(text + n, sizeof text - n, "Z");
    else snprintf(text + n, sizeof text - n, "%c%02d:%02d", offset < 0 ? '-' : '+', magnitude / 3600, magnitude % 3600 / 60);
    xml_node element = ensure(core, name);
    attr(element, "xsi:type", "dcterms:W3CDTF").text().set(text);
}

#define CORE_DATE(Name, element) \
    WORD_API uint8_t WordDocument_Get##Name(void* instance, int16_t* year, uint8_t* month, uint8_t* day, \
                                            uint8_t* hour, uint8_t* minute, uint8_t* second, int32_t* offset) { \
        return getDate(instance, element, year, month, day, hour, minute, second, offset); } \
    WORD_API void WordDocument_Set##Name(void* instance, int16_t year, uint8_t month, uint8_t day, uint8_t hour, \
                                         uint8_t minute, uint8_t second, int32_t offset) { \
        setDate(instance, element, year, month, day, hour, minute, second, offset); }

CORE_DATE(CreatedDate, "dcterms:created")
CORE_DATE(ModifiedDate, "dcterms:modified")
