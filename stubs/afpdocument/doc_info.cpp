// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not to be
// had here): document info and property collections. Written from DocumentInfo.cs, PropertyCollection.cs,
// PropertyIterator.cs, PageTemplate.cs and PageInstance.cs alone. Both are saved as text, one
// "key<TAB>value" a line (newlines and backslashes in values escaped): the document's info is
// "info.txt" inside it; the property collection NAME of a page is "properties/NAME.txt" in the
// page's folder (the template's base path, the instance's area file folder).
#include "doc.h"
#include <list>

void* afp_string_list(const std::vector<std::string>& names);  // doc_file.cpp

static const int MAXSTR = 255;  // DocumentInfo.MaxStrLen

static std::string escape(const std::string& s)
{
    std::string r;
    for (char c : s) r += c == '\n' ? "\\n" : c == '\t' ? "\\t" : c == '\\' ? "\\\\" : std::string(1, c);
    return r;
}

static std::string unescape(const std::string& s)
{
    std::string r;
    for (size_t i = 0; i < s.size(); i++)
        if (s[i] == '\\' && i + 1 < s.size()) { char c = s[++i]; r += c == 'n' ? '\n' : c == 't' ? '\t' : c; }
        else r += s[i];
    return r;
}

// key<TAB>value lines; false when a line is not of that form
static bool parse(const std::string& text, std::vector<std::pair<std::string, std::string>>& out)
{
    size_t a = 0;
    while (a < text.size()) {
        size_t b = text.find('\n', a);
        if (b == std::string::npos) b = text.size();
        std::string line = text.substr(a, b - a);
        a = b + 1;
        size_t tab = line.find('\t');
        if (tab == std::string::npos) return false;
        out.push_back({line.substr(0, tab), unescape(line.substr(tab + 1))});
    }
    return true;
}

static bool read_stream(void* in, std::string& data)
{
    char buf[4096];
    int n;
    while ((n = afp_stream_read(in, buf, sizeof buf)) > 0) data.append(buf, n);
    return n == 0;
}

// ---- document info ----

static const char* INFOFILE = "info.txt";
static const char* FIELDS[] = {"filetype", "afdversion", "infoversion", "guid", "targeturi", "owner", "title", "author", "backgrounds"};

static std::string info_text(DocInfo* d)
{
    std::string s = "pagestart\t" + std::to_string(d->pageStart) + "\npagestop\t" + std::to_string(d->pageStop) +
                    "\ncurrentcopy\t" + std::to_string(d->currentCopy) + "\ntotalcopies\t" + std::to_string(d->totalCopies) + "\n";
    for (auto& v : d->values) s += v.first + "\t" + escape(v.second) + "\n";
    return s;
}

static DocInfo* info_parse(const std::string& text)
{
    std::vector<std::pair<std::string, std::string>> kv;
    if (!parse(text, kv)) return nullptr;
    DocInfo* d = new DocInfo;
    for (auto& p : kv) {
        if (p.first == "pagestart") d->pageStart = strtoull(p.second.c_str(), 0, 10);
        else if (p.first == "pagestop") d->pageStop = strtoull(p.second.c_str(), 0, 10);
        else if (p.first == "currentcopy") d->currentCopy = atoi(p.second.c_str());
        else if (p.first == "totalcopies") d->totalCopies = atoi(p.second.c_str());
        else d->values[p.first] = p.second;
    }
    return d;
}

static DocInfo* new_info()
{
    DocInfo* d = new DocInfo;
    d->values["afdversion"] = AFP_VERSION;
    d->values["infoversion"] = "1.0";  // DocumentInfo.Version
    return d;
}

DocInfo* load_info(Store* s)
{
    std::string text;
    DocInfo* d = s && s->read(INFOFILE, text) ? info_parse(text) : nullptr;
    return d ? d : new_info();
}

int save_info(Store* s, DocInfo* info)
{
    int r = s->write(INFOFILE, info_text(info), false);
    if (r == LS_OK) info->dirty = false;
    return r;
}

static int get_field(void* h, int field, char* buf, int size)
{
    DocInfo* d = afp_as<DocInfo>(h);
    if (!d || !d->values.count(FIELDS[field])) return 0;
    return afp_copy(buf, size, d->values[FIELDS[field]]);
}

static int set_field(void* h, const std::string& key, const char* v)
{
    DocInfo* d = afp_as<DocInfo>(h);
    if (!d || !v || strlen(v) > MAXSTR) return 0;
    d->values[key] = v;
    d->dirty = true;
    return 1;
}

extern "C" {

void* diCreate() { return new_info(); }

void diDestroy(void** h)
{
    DocInfo* d = afp_as<DocInfo>(*h);
    if (!d || d->inDoc) return;  // a document's own info goes with the document
    delete d;
    *h = nullptr;
}

void* afdLoadInfo(void* afd)
{
    std::string text;
    if (!afp_as<Afd>(afd) || !afp_file_read(afd, INFOFILE, text)) return nullptr;
    return info_parse(text);
}

int afdSaveInfo(void* afd, void* di)
{
    DocInfo* d = afp_as<DocInfo>(di);
    Store* s = afp_as<Afd>(afd) ? store_of(afd) : nullptr;
    if (!s || !d) return LS_ILLEGAL_ARGUMENT;
    int r = save_info(s, d);
    return r == LS_OK && !s->commit() ? LS_IO_ERROR : r;
}

int diIsDirty(void* h) { DocInfo* d = afp_as<DocInfo>(h); return d && d->dirty; }
void diSetDirty(void* h) { if (DocInfo* d = afp_as<DocInfo>(h)) d->dirty = true; }

int diGetFileType(void* h, char* b, int n) { return get_field(h, 0, b, n); }
int diGetAFDVersion(void* h, char* b, int n) { return get_field(h, 1, b, n); }
int diGetInfoVersion(void* h, char* b, int n) { return get_field(h, 2, b, n); }
int diGetGUID(void* h, char* b, int n) { return get_field(h, 3, b, n); }
int diGetTargetURI(void* h, char* b, int n) { return get_field(h, 4, b, n); }
int diGetOwner(void* h, char* b, int n) { return get_field(h, 5, b, n); }
int diGetTitle(void* h, char* b, int n) { return get_field(h, 6, b, n); }
int diGetAuthor(void* h, char* b, int n) { return get_field(h, 7, b, n); }
int diGetBackgrounds(void* h, char* b, int n) { return get_field(h, 8, b, n); }

int diSetFileType(void* h, const char* v) { return set_field(h, FIELDS[0], v); }
int diSetInfoVersion(void* h, const char* v) { return set_field(h, FIELDS[2], v); }
int diSetGUID(void* h, const char* v) { return set_field(h, FIELDS[3], v); }
int diSetTargetURI(void* h, const char* v) { return set_field(h, FIELDS[4], v); }
int diSetOwner(void* h, const char* v) { return set_field(h, FIELDS[5], v); }
int diSetTitle(void* h, const char* v) { return set_field(h, FIELDS[6], v); }
int diSetAuthor(void* h, const char* v) { return set_field(h, FIELDS[7], v); }
int diSetBackgrounds(void* h, const char* v) { return set_field(h, FIELDS[8], v); }

uint64_t diGetPageStart(void* h) { DocInfo* d = afp_as<DocInfo>(h); return d ? d->pageStart : 0; }
uint64_t diGetPageStop(void* h) { DocInfo* d = afp_as<DocInfo>(h); return d ? d->pageStop : 0; }
int diGetCurrentCopy(void* h) { DocInfo* d = afp_as<DocInfo>(h); return d ? d->currentCopy : LS_NOT_OPEN; }
int diGetTotalCopies(void* h) { DocInfo* d = afp_as<DocInfo>(h); return d ? d->totalCopies : LS_NOT_OPEN; }
int diSetPageStart(void* h, uint64_t v) { DocInfo* d = afp_as<DocInfo>(h); if (!d) return 0; d->pageStart = v; d->dirty = true; return 1; }
int diSetPageStop(void* h, uint64_t v) { DocInfo* d = afp_as<DocInfo>(h); if (!d) return 0; d->pageStop = v; d->dirty = true; return 1; }
int diSetCurrentCopy(void* h, int v) { DocInfo* d = afp_as<DocInfo>(h); if (!d || v < 0) return 0; d->currentCopy = v; d->dirty = true; return 1; }
int diSetTotalCopies(void* h, int v) { DocInfo* d = afp_as<DocInfo>(h); if (!d || v < 0) return 0; d->totalCopies = v; d->dirty = true; return 1; }

int diSetCustomParameter(void* h, const char* key, const char* v)
{
    if (!afp_as<DocInfo>(h)) return LS_NOT_OPEN;
    if (!key || !*key || strchr(key, '\t') || strchr(key, '\n')) return LS_ILLEGAL_ARGUMENT;
    return set_field(h, std::string("custom.") + key, v) ? LS_OK : LS_ILLEGAL_ARGUMENT;
}

int diRemoveCustomParameter(void* h, const char* key)
{
    DocInfo* d = afp_as<DocInfo>(h);
    if (!d) return LS_NOT_OPEN;
    if (!key || !d->values.erase(std::string("custom.") + key)) return LS_NOT_FOUND;
    d->dirty = true;
    return LS_OK;
}

void* diLoad(void* in)
{
    std::string text;
    return read_stream(in, text) ? info_parse(text) : nullptr;
}

int diSave(void* h, void* out)
{
    DocInfo* d = afp_as<DocInfo>(h);
    if (!d) return LS_NOT_OPEN;
    std::string s = info_text(d);
    int r = afp_stream_write(out, s.data(), (int)s.size());
    if (r == LS_OK) d->dirty = false;
    return r;
}

}

// ---- property collections ----

struct Props : AfpObject {
    std::map<int64_t, std::string> items;
    std::list<std::string> removed;  // values handed out by pcRemoveProperty stay readable
};

struct PropsIter : AfpObject { Props* pc; std::map<int64_t, std::string>::iterator at; PropsIter(Props* p) : pc(p), at(p->items.begin()) {} };

static std::string props_text(Props* pc)
{
    std::string s;
    for (auto& p : pc->items) s += std::to_string(p.first) + "\t" + escape(p.second) + "\n";
    return s;
}

static Props* props_parse(const std::string& text)
{
    std::vector<std::pair<std::string, std::string>> kv;
    if (!parse(text, kv)) return nullptr;
    Props* pc = new Props;
    for (auto& p : kv) pc->items[strtoll(p.first.c_str(), 0, 10)] = p.second;
    return pc;
}

// The folder of a page's property files.
static bool props_dir(void* page, std::string& dir)
{
    AfpPageInfo info;
    if (!afp_page_info(page, &info)) return false;
    if (afp_as<PageT>(page)) dir = info.basePath.empty() ? "pages/" + std::to_string(info.page) + "/" : info.basePath;
    else {
        size_t slash = info.areaFile.rfind('/');
        dir = slash == std::string::npos ? "pages/" + std::to_string(info.page) + "/copy" + std::to_string(info.copy) + "/" : info.areaFile.substr(0, slash + 1);
    }
    dir = join_path(dir, "properties/");
    return true;
}

static Props* page_load(void* page, const char* name)
{
    std::string dir, text;
    if (!name || !props_dir(page, dir) || !afp_file_read(page, dir + name + ".txt", text)) return nullptr;
    return props_parse(text);
}

static int page_save(void* page, Props* pc, const char* name)
{
    std::string dir;
    if (!pc || !name || !*name || strchr(name, '/')) return LS_ILLEGAL_ARGUMENT;
    if (!props_dir(page, dir)) return LS_NOT_OPEN;
    return afp_file_write(page, dir + name + ".txt", props_text(pc));
}

static int page_get(void* page, int64_t id, const char* name, char* buf, int size)
{
    Props* pc = page_load(page, name);
    int r = !pc ? LS_NOT_FOUND : !pc->items.count(id) ? LS_NOT_FOUND : afp_copy(buf, size, pc->items[id]) ? LS_OK : LS_OUT_OF_MEMORY;
    delete pc;
    return r;
}

static int page_set(void* page, int64_t id, const char* name, const char* value)
{
    if (!value) return LS_ILLEGAL_ARGUMENT;
    Props* pc = page_load(page, name);
    if (!pc) pc = new Props;
    pc->items[id] = value;
    int r = page_save(page, pc, name);
    delete pc;
    return r;
}

static void* page_names(void* page)
{
    std::string dir;
    std::vector<std::string> names;
    if (!props_dir(page, dir)) return nullptr;
    for (auto& f : afp_file_list(page, dir))
        if (f.size() > dir.size() + 4 && f.find('/', dir.size()) == std::string::npos && f.compare(f.size() - 4, 4, ".txt") == 0)
            names.push_back(f.substr(dir.size(), f.size() - dir.size() - 4));
    return afp_string_list(names);
}

extern "C" {

void* pcCreate() { return new Props; }

void pcDestroy(void** h)
{
    delete afp_as<Props>(*h);
    *h = nullptr;
}

void pcMerge(void* target, void** source)
{
    Props *t = afp_as<Props>(target), *s = afp_as<Props>(*source);
    if (!t || !s) return;
    for (auto& p : s->items) t->items[p.first] = p.second;
    pcDestroy(source);
}

int pcAddProperty(void* h, const char* value, int64_t id)
{
    Props* pc = afp_as<Props>(h);
    if (!pc || !value || pc->items.count(id)) return 0;
    pc->items[id] = value;
    return 1;
}

const char* pcRemoveProperty(void* h, int64_t id)
{
    Props* pc = afp_as<Props>(h);
    if (!pc || !pc->items.count(id)) return nullptr;
    pc->removed.push_back(pc->items[id]);
    pc->items.erase(id);
    return pc->removed.back().c_str();
}

const char* pcGetReferencetoProperty(void* h, int64_t id)
{
    Props* pc = afp_as<Props>(h);
    return pc && pc->items.count(id) ? pc->items[id].c_str() : nullptr;
}

int pcGetMemSize(void* h)
{
    Props* pc = afp_as<Props>(h);
    if (!pc) return LS_NOT_OPEN;
    size_t n = sizeof(Props);
    for (auto& p : pc->items) n += sizeof(p.first) + p.second.size() + 1;
    return (int)n;
}

int pcGetNumberOfProperties(void* h) { Props* pc = afp_as<Props>(h); return pc ? (int)pc->items.size() : LS_NOT_OPEN; }

void* pcLoad(void* in)
{
    std::string text;
    return read_stream(in, text) ? props_parse(text) : nullptr;
}

int pcSave(void* h, void* out)
{
    Props* pc = afp_as<Props>(h);
    if (!pc) return LS_NOT_OPEN;
    std::string s = props_text(pc);
    return afp_stream_write(out, s.data(), (int)s.size());
}

void* pcPropertyIteratorCreate(void* h) { Props* pc = afp_as<Props>(h); return pc ? new PropsIter(pc) : nullptr; }

void pcPropertyIteratorDestroy(void** h)
{
    delete afp_as<PropsIter>(*h);
    *h = nullptr;
}

const char* pcPropertyIteratorGetNextProperty(void* h, int64_t* id)
{
    PropsIter* it = afp_as<PropsIter>(h);
    *id = 0;
    if (!it || it->at == it->pc->items.end()) return nullptr;
    *id = it->at->first;
    return (it->at++)->second.c_str();
}

void pcPropertyIteratorStart(void* h) { if (PropsIter* it = afp_as<PropsIter>(h)) it->at = it->pc->items.begin(); }
int pcPropertyIteratorEnd(void* h) { PropsIter* it = afp_as<PropsIter>(h); return !it || it->at == it->pc->items.end(); }

void* ptLoadPropertyCollection(void* pt, const char* name) { return afp_as<PageT>(pt) ? page_load(pt, name) : nullptr; }
int ptSavePropertyCollection(void* pt, void* pc, const char* name) { return afp_as<PageT>(pt) && page_save(pt, afp_as<Props>(pc), name) == LS_OK; }
int ptGetProperty(void* pt, int64_t id, const char* name, char* buf, int size) { return afp_as<PageT>(pt) ? page_get(pt, id, name, buf, size) : LS_NOT_OPEN; }
int ptSetProperty(void* pt, int64_t id, const char* name, const char* value) { return afp_as<PageT>(pt) ? page_set(pt, id, name, value) : LS_NOT_OPEN; }
void* ptGetPropertyNames(void* pt) { return afp_as<PageT>(pt) ? page_names(pt) : nullptr; }

void* piLoadPropertyCollection(void* pi, const char* suffix) { return afp_as<PageI>(pi) ? page_load(pi, suffix) : nullptr; }
int piSavePropertyCollection(void* pi, void* pc, const char* suffix) { return afp_as<PageI>(pi) && page_save(pi, afp_as<Props>(pc), suffix) == LS_OK; }
int piGetProperty(void* pi, int64_t id, const char* name, char* buf, int size) { return afp_as<PageI>(pi) ? page_get(pi, id, name, buf, size) : LS_NOT_OPEN; }
int piSetProperty(void* pi, int64_t id, const char* name, const char* value) { return afp_as<PageI>(pi) ? page_set(pi, id, name, value) : LS_NOT_OPEN; }
void* piGetPropertyNames(void* pi) { return afp_as<PageI>(pi) ? page_names(pi) : nullptr; }

}
