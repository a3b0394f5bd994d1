// Replaces the native libWord's text model, section 2 of ../shared/libWord.md: containers and their
// items, paragraphs, runs (a complex field counted as one logical run), tab segments and hyperlinks.
#include "word.h"

#include <algorithm>
#include <cstring>

// ---- containers ----

static bool isItem(xml_node n) { return !strcmp(n.name(), "w:p") || !strcmp(n.name(), "w:tbl"); }

static std::vector<xml_node> items(xml_node container, const char* only = nullptr) {
    std::vector<xml_node> list;
    for (xml_node n : container.children())
        if (isItem(n) && (!only || !strcmp(n.name(), only))) list.push_back(n);
    return list;
}

static xml_node itemAt(xml_node container, long index, const char* only = nullptr) {
    auto list = items(container, only);
    return index >= 0 && index < (long)list.size() ? list[index] : xml_node();
}

xml_node appendBlock(xml_node container, const char* name) {
    xml_node last = container.last_child();
    if (!strcmp(container.name(), "w:body") && !strcmp(last.name(), "w:sectPr"))
        return container.insert_child_before(name, last);
    return container.append_child(name);
}

WORD_API int64_t WordContainer_ItemCount(void* c) { return items(H(c)->node).size(); }
WORD_API int64_t WordContainer_ParagraphCount(void* c) { return items(H(c)->node, "w:p").size(); }
WORD_API int64_t WordContainer_TableCount(void* c) { return items(H(c)->node, "w:tbl").size(); }
WORD_API void* WordContainer_ParagraphAt(void* c, int64_t index) { return same(H(c), KParagraph, itemAt(H(c)->node, index, "w:p")); }
WORD_API void* WordContainer_TableAt(void* c, int64_t index) { return same(H(c), KTable, itemAt(H(c)->node, index, "w:tbl")); }

WORD_API void* WordContainer_ItemAt(void* c, int64_t index, int64_t* classType) {
    xml_node item = itemAt(H(c)->node, index);
    bool table = !strcmp(item.name(), "w:tbl");
    if (classType) *classType = table ? 1 : 0;
    return same(H(c), table ? KTable : KParagraph, item);
}

WORD_API void WordContainer_RemoveItem(void* c, void* item) {
    if (item && H(item)->node.parent() == H(c)->node) H(c)->node.remove_child(H(item)->node);
}

WORD_API void* WordContainer_AppendParagraph(void* c, const char* text, int* error) {
    fail(error, ErrNone);
    xml_node p = appendBlock(H(c)->node, "w:p");
    if (text && *text) newRun(p, text);
    return newHandle(H(c)->doc, KParagraph, p);
}

xml_node newParagraph(xml_node where, bool before, const char* text) {
    xml_node p = before ? where.parent().insert_child_before("w:p", where) : where.parent().insert_child_after("w:p", where);
    if (text && *text) newRun(p, text);
    return p;
}

WORD_API void* WordDocumentItem_InsertParagraphBefore(void* item, const char* text) {
    return same(H(item), KParagraph, newParagraph(H(item)->node, true, text));
}

WORD_API void* WordDocumentItem_InsertParagraphAfter(void* item, const char* text) {
    return same(H(item), KParagraph, newParagraph(H(item)->node, false, text));
}

// ---- run text ----

std::string plainText(xml_node run) {
    std::string text;
    for (xml_node n : run.children()) {
        if (!strcmp(n.name(), "w:t")) text += n.text().get();
        else if (!strcmp(n.name(), "w:tab")) text += '\t';
        else if (!strcmp(n.name(), "w:br") || !strcmp(n.name(), "w:cr")) text += '\n';
    }
    return text;
}

void setPlainText(xml_node run, const char* text) {
    for (xml_node n = run.first_child(); n;) {
        xml_node next = n.next_sibling();
        if (strcmp(n.name(), "w:rPr")) run.remove_child(n);
        n = next;
    }
    std::string pending;
    auto flush = [&] {
        if (!pending.empty()) attr(run.append_child("w:t"), "xml:space", "preserve").text().set(pending.c_str());
        pending.clear();
    };
    for (const char* c = text ? text : ""; *c; ++c) {
        if (*c == '\t' || *c == '\n') flush(), run.append_child(*c == '\t' ? "w:tab" : "w:br");
        else pending += *c;
    }
    flush();
}

xml_node newRun(xml_node parent, const char* text) {
    xml_node run = parent.append_child("w:r");
    setPlainText(run, text);
    return run;
}

// ---- complex fields: the runs from "begin" to the matching "end" are one logical run ----

static std::string fieldChar(xml_node run) { return run.child("w:fldChar").attribute("w:fldCharType").value(); }

static std::vector<xml_node> fieldParts(xml_node begin) {
    std::vector<xml_node> parts;
    if (fieldChar(begin) != "begin") return parts;
    int depth = 0;
    for (xml_node r = begin; r; r = r.next_sibling("w:r")) {
        parts.push_back(r);
        std::string type = fieldChar(r);
        depth += type == "begin" ? 1 : type == "end" ? -1 : 0;
        if (depth == 0) break;
    }
    return parts;
}

static std::vector<xml_node> logicalRuns(xml_node parent) {
    std::vector<xml_node> runs;
    for (xml_node r = parent.child("w:r"); r;) {
        runs.push_back(r);
        auto parts = fieldParts(r);
        r = (parts.empty() ? r : parts.back()).next_sibling("w:r");
    }
    return runs;
}

// The result runs of a field: after its own "separate", before its "end".
static std::vector<xml_node> resultRuns(const std::vector<xml_node>& parts) {
    std::vector<xml_node> result;
    int depth = 0;
    bool separated = false;
    for (size_t i = 0; i + 1 < parts.size(); ++i) {
        std::string type = fieldChar(parts[i]);
        depth += type == "begin" ? 1 : type == "end" ? -1 : 0;
        if (separated) result.push_back(parts[i]);
        if (depth == 1 && type == "separate") separated = true;
    }
    return result;
}

static std::string runText(xml_node run) {
    auto parts = fieldParts(run);
    if (parts.empty()) return plainText(run);
    std::string text;
    for (xml_node r : resultRuns(parts)) text += plainText(r);
    return text;
}

WORD_API char* WordRun_GetText(void* run) { return dup(runText(H(run)->node)); }

WORD_API void WordRun_SetText(void* run, const char* text, int* error) {
    xml_node r = H(run)->node;
    auto parts = fieldParts(r);
    if (parts.empty()) {
        if (r.child("w:drawing")) return fail(error, ErrDrawing);
        return setPlainText(r, text);
    }
    auto result = resultRuns(parts);
    if (result.empty()) {
        xml_node end = parts.back();
        if (fieldChar(parts[parts.size() - 2]) != "separate")
            r.parent().insert_child_before("w:r", end).append_child("w:fldChar").append_attribute("w:fldCharType") = "separate";
        result.push_back(r.parent().insert_child_before("w:r", end));
    }
    for (size_t i = 1; i < result.size(); ++i) r.parent().remove_child(result[i]);
    setPlainText(result[0], text);
}

// ---- paragraphs ----

static void collectText(xml_node parent, std::string& text) {
    for (xml_node n : parent.children()) {
        if (!strcmp(n.name(), "w:r")) text += plainText(n);
        else if (strcmp(n.name(), "w:pPr")) collectText(n, text);
    }
}

WORD_API char* WordParagraph_GetText(void* p) {
    std::string text;
    collectText(H(p)->node, text);
    return dup(text);
}

WORD_API int64_t WordParagraph_RunCount(void* p) { return children(H(p)->node, "w:r").size(); }
WORD_API int64_t WordParagraph_LogicalRunCount(void* p) { return logicalRuns(H(p)->node).size(); }

WORD_API int64_t WordParagraph__ParagraphItemCount(void* p) {
    return logicalRuns(H(p)->node).size() + children(H(p)->node, "w:hyperlink").size();
}

WORD_API void* WordParagraph_RunAt(void* p, int64_t index) {
    auto runs = logicalRuns(H(p)->node);
    return index >= 0 && index < (int64_t)runs.size() ? newHandle(H(p)->doc, KRun, runs[index]) : nullptr;
}

WORD_API void* WordParagraph_AppendRun(void* p, const char* text) { return same(H(p), KRun, newRun(H(p)->node, text)); }

// ---- fields: the parts of a logical run and its instruction ----

WORD_API int64_t WordRun_ComplexRunPartCount(void* run) { return fieldParts(H(run)->node).size(); }

WORD_API void* WordRun_ComplexRunPart(void* run, int64_t index, int* error) {
    auto parts = fieldParts(H(run)->node);
    if (parts.empty()) return fail(error, ErrNotField), nullptr;
    if (index < 0 || index >= (int64_t)parts.size()) return fail(error, ErrRange), nullptr;
    return newHandle(H(run)->doc, KRun, parts[index]);
}

WORD_API int64_t WordRun_GetFieldSeparator(void* run) {
    static const char* const TYPES[] = {"begin", "end", "separate"};
    return indexOf(TYPES, 3, fieldChar(H(run)->node).c_str(), -1);
}

WORD_API uint8_t WordRun_GetFieldSeparatorLock(void* run) { return H(run)->node.child("w:fldChar").attribute("w:fldLock").as_bool(); }
WORD_API char* WordRun_GetInstrText(void* run) { return dup(H(run)->node.child("w:instrText").text().get()); }

// The field's own instruction: the instrText of its runs before its "separate", nested fields left out.
static std::string instruction(const std::vector<xml_node>& parts) {
    std::string text;
    int depth = 0;
    for (xml_node r : parts) {
        std::string type = fieldChar(r);
        depth += type == "begin" ? 1 : type == "end" ? -1 : 0;
        if (depth == 1 && type == "separate") break;
        if (depth == 1) text += r.child("w:instrText").text().get();
    }
    size_t first = text.find_first_not_of(" \t"), last = text.find_last_not_of(" \t");
    return first == std::string::npos ? "" : text.substr(first, last - first + 1);
}

static std::string firstWord(const std::string& text, size_t from = 0) {
    size_t start = text.find_first_not_of(" \t", from);
    if (start == std::string::npos) return "";
    return text.substr(start, text.find_first_of(" \t", start) - start);
}

WORD_API int64_t WordRun_ComplexRunFieldType(void* run) {
    static const char* const TYPES[] = {"", "DATE", "TIME", "HYPERLINK", "PAGE", "NUMPAGES"};
    auto parts = fieldParts(H(run)->node);
    return parts.empty() ? 0 : indexOf(TYPES, 6, firstWord(instruction(parts)).c_str(), -2);
}

WORD_API char* WordRun_ComplexRunFieldData(void* run) {
    auto parts = fieldParts(H(run)->node);
    return parts.empty() ? nullptr : dup(instruction(parts));
}

// ---- mail merge ----

static bool isMergeField(const std::string& instr, const char* fieldName) {
    std::string keyword = firstWord(instr);
    if (strcasecmp(keyword.c_str(), "MERGEFIELD")) return false;
    std::string name = firstWord(instr, instr.find(keyword) + keyword.size());
    name.erase(std::remove(name.begin(), name.end(), '"'), name.end());
    return !strcasecmp(name.c_str(), str(fieldName).c_str());
}

// Replaces the field (its runs, or a w:fldSimple) with one plain run holding data, formatted as model.
static xml_node mergeInto(const std::vector<xml_node>& field, xml_node model, const char* data) {
    xml_node run = field[0].parent().insert_child_before("w:r", field[0]);
    if (xml_node format = model.child("w:rPr")) run.append_copy(format);
    setPlainText(run, data);
    for (xml_node n : field) n.parent().remove_child(n);
    return run;
}

static xml_node mergeComplex(xml_node begin, const char* fieldName, const char* data) {
    auto parts = fieldParts(begin);
    if (parts.empty() || !isMergeField(instruction(parts), fieldName)) return xml_node();
    auto result = resultRuns(parts);
    return mergeInto(parts, result.empty() ? begin : result[0], data);
}

WORD_API void WordDocument_ApplyFieldData(void* d, const char* fieldName, const char* data) {
    std::vector<xml_node> roots = headerFooterRoots(*H(d)->doc);
    roots.push_back(H(d)->node);
    for (xml_node root : roots) {
        for (const auto& simple : root.select_nodes(".//w:fldSimple"))
            if (isMergeField(simple.node().attribute("w:instr").value(), fieldName))
                mergeInto({simple.node()}, simple.node().child("w:r"), data);
        for (const auto& parent : root.select_nodes(".//w:p | .//w:hyperlink"))
            for (xml_node run : logicalRuns(parent.node())) mergeComplex(run, fieldName, data);
    }
}

WORD_API void WordRun_ApplyFieldData(void* run, const char* fieldName, const char* data, int* error) {
    if (fieldParts(H(run)->node).empty()) return fail(error, ErrNotField);
    if (xml_node merged = mergeComplex(H(run)->node, fieldName, data)) H(run)->node = merged;
}

// ---- bookmarks ----

static std::vector<xml_node> bookmarks(Doc& doc) {
    std::vector<xml_node> list;
    for (const auto& found : doc.part(doc.main).select_nodes("//w:body//w:bookmarkStart")) list.push_back(found.node());
    return list;
}

WORD_API void* WordDocument_GetBookmarks(void* d) {
    Handle* array = newHandle(H(d)->doc, KArray, xml_node());
    for (xml_node start : bookmarks(*H(d)->doc)) array->items.push_back(newHandle(H(d)->doc, KBookmark, start));
    return array;
}

WORD_API char* WordBookmark_GetName(void* b) { return dup(H(b)->node.attribute("w:name").value()); }

WORD_API void WordBookmark_SetName(void* b, const char* name, int* error) {
    if (str(name).empty()) return fail(error, ErrArgument);
    for (xml_node other : bookmarks(*H(b)->doc))
        if (other != H(b)->node && str(name) == other.attribute("w:name").value()) return fail(error, ErrNameUsed);
    attr(H(b)->node, "w:name", name);
}

WORD_API void WordDocument_RemoveBookmark(void* d, void* b) {
    xml_node start = H(b)->node;
    std::string id = start.attribute("w:id").value();
    for (const auto& end : H(d)->doc->part(H(d)->doc->main).select_nodes("//w:bookmarkEnd"))
        if (id == end.node().attribute("w:id").value()) end.node().parent().remove_child(end.node());
    start.parent().remove_child(start);
}
