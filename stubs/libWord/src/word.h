// Shared declarations of libWord, the project's working replacement of the native libWord that the
// C# binding calls: the document package, the handles the binding holds, and the helpers that every
// part of the library uses (schema order, units, colours, strings, errors).
#pragma once

#include <pugixml.hpp>

#include <atomic>
#include <cstdint>
#include <map>
#include <memory>
#include <string>
#include <vector>

#define WORD_API extern "C" __attribute__((visibility("default")))

using pugi::xml_node;

// Error codes handed to the binding; Word_GetErrorDescription tells them in English.
enum Error {
    ErrNone, ErrWrite, ErrNotZip, ErrNoMainPart, ErrArgument, ErrRange, ErrIdUsed, ErrNoSuchStyle,
    ErrDrawing, ErrNotField, ErrNameUsed, ErrNoPicture, ErrMediaType,
};

// The package: every part as bytes, and the XML parts parsed on first use.
struct Doc {
    std::string path;
    std::vector<std::string> order;                    // part names, in the order they are written
    std::map<std::string, std::string> raw;            // part name -> bytes (parts never parsed)
    std::map<std::string, std::unique_ptr<pugi::xml_document>> xml;
    std::string main;                                  // the main document part, e.g. word/document.xml

    bool has(const std::string& part) const { return raw.count(part) || xml.count(part); }
    pugi::xml_document& part(const std::string& name); // parsed on first use; empty when missing
    void addPart(const std::string& name, const std::string& bytes);
    std::string partOf(xml_node node) const;           // the part that holds node
    std::string bytes(const std::string& name) const;
    bool save(const std::string& to);
};

enum Kind {
    KDocument, KHeader, KFooter, KCell, KShapeContainer, KParagraph, KTable, KRun, KHyperlink, KRow,
    KBorder, KStyle, KStylePart, KSection, KListIndent, KBookmark, KDrawing, KShape, KShapeGroup, KArray,
};

// What every pointer handed to the binding is: a reference-counted view of one node of a document,
// keeping that document alive.
struct Handle {
    std::atomic<long> refs{1};
    std::shared_ptr<Doc> doc;
    Kind kind;
    xml_node node;
    int extra = 0;                 // a border's edge, a style part's kind
    std::vector<Handle*> items;    // the elements of an array
    ~Handle();
};

Handle* newHandle(const std::shared_ptr<Doc>& doc, Kind kind, xml_node node, int extra = 0);
inline Handle* H(void* p) { return static_cast<Handle*>(p); }
inline Handle* same(Handle* h, Kind kind, xml_node node, int extra = 0) {
    return node ? newHandle(h->doc, kind, node, extra) : nullptr;
}
inline void fail(int* error, int code) { if (error) *error = code; }

// Strings out are malloc'ed copies the binding frees with Word_FreeBuffer.
char* dup(const std::string& s);
inline std::string str(const char* s) { return s ? s : ""; }

// Children in schema order: a child made by ensure() goes before the first sibling that the schema
// puts after it.
xml_node ensure(xml_node parent, const char* name);
xml_node insertOrdered(xml_node parent, const char* name); // a new child, after its namesakes
void removeChild(xml_node parent, const char* name);
xml_node child(xml_node parent, const char* name); // the first such child, empty when none
std::vector<xml_node> children(xml_node parent, const char* name);
xml_node nth(xml_node parent, const char* name, int64_t index); // the index-th such child, empty when none
xml_node attr(xml_node node, const char* name, const std::string& value); // sets and returns node

// Units: Twips 0, Inches 1, CM 2; EmuUnits: EMU 0, Inches 1, CM 2.
double fromTwips(double twips, long unit);
double toTwips(double value, long unit);
double fromEmu(double emu, long unit);
double toEmu(double value, long unit);

// Colours: r, g, b, a in 0..1 against RRGGBB hex.
std::string hexColor(double r, double g, double b);
bool parseColor(const char* hex, double* r, double* g, double* b, double* a);

// Names of enumerations: the index of name in names, or fallback.
long indexOf(const char* const* names, long count, const char* name, long fallback);

// Relationships of a part (in its _rels part) and content types.
std::string relsPart(const std::string& part);
std::string addRelationship(Doc& doc, const std::string& source, const std::string& type,
                            const std::string& target, bool external = false);
std::string relationshipTarget(Doc& doc, const std::string& source, const std::string& id,
                               bool* external = nullptr);
std::string resolveTarget(const std::string& source, const std::string& target);
std::string relativeTarget(const std::string& source, const std::string& part); // part as source's rels name it
void addContentType(Doc& doc, const std::string& part, const std::string& type);
std::string contentType(Doc& doc, const std::string& part);
// A new XML part with its content type and a relationship from source; returns the relationship id.
std::string addXmlPart(Doc& doc, const std::string& name, const std::string& type, const std::string& source,
                       const std::string& relType, const std::string& xml);
std::vector<std::string> relatedParts(Doc& doc, const std::string& source, const std::string& relType);
// The root of the part that source relates to with relType, made from xml when there is none.
xml_node relatedPart(Doc& doc, const std::string& source, const std::string& relType, const std::string& name,
                     const std::string& type, const std::string& xml);
std::string ns(const char* prefix, const char* uri); // an xmlns:prefix declaration
void declareNamespace(xml_node root, const char* prefix);

extern const char* const W_NS;
extern const char* const R_NS;
extern const char* const REL_BASE; // http://schemas.openxmlformats.org/officeDocument/2006/relationships

// Shared pieces of the document model.
xml_node styles(Doc& doc); // w:styles of the styles part, made when missing
xml_node rPr(xml_node owner, bool create);
long getAlignment(xml_node owner);            // w:pPr/w:jc of a paragraph or paragraph style
void setAlignment(xml_node owner, long value);
void setPlainText(xml_node run, const char* text);
std::string plainText(xml_node run);
xml_node newParagraph(xml_node where, bool before, const char* text); // a sibling of where
xml_node newRun(xml_node parent, const char* text);                   // a new last run
xml_node appendBlock(xml_node container, const char* name);           // before a body's final sectPr
void getFill(xml_node pr, double* r, double* g, double* b, double* a, uint8_t* has);
void setFill(xml_node pr, double r, double g, double b);
// A TableBorder on an edge of a table (w:tbl), cell (w:tc), table style (w:style) or its part (w:tblStylePr).
void* borderHandle(Handle* h, long part);
xml_node finalSection(Doc& doc); // the body's final w:sectPr, made when missing
std::vector<xml_node> headerFooterRoots(Doc& doc);
