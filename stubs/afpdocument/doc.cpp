// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not to be
// had here): documents and their files. Written from LSDocument.cs, AFPDocument.cs (AFDCoreDoc),
// AFFileContext.cs, PageTemplate.cs and PageInstance.cs alone. A document is a folder (DocMountDir)
// or a zip archive (DocMountZip, through libzip: read whole at open, written back whole when it is
// saved or closed). The document's own description (page templates, PA ranges, lock, pattern file)
// is the text file "document.txt" inside it, one tab-separated record a line.
#include "doc.h"
#include <algorithm>
#include <cstdio>
#include <map>
#include <sys/stat.h>
#include <zip.h>

extern "C" int paSubtract(uint64_t stop, uint64_t start);
extern "C" uint64_t paAdd(uint64_t pa, int offset);

static const int OverlappingPages = -1104;  // LSDocument.cs

// ---- the files of a document ----

static bool read_disk(const std::string& path, std::string& data)
{
    FILE* f = fopen(path.c_str(), "rb");
    if (!f) return false;
    data.clear();
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, f)) > 0) data.append(buf, n);
    fclose(f);
    return true;
}

void make_dirs(const std::string& path)
{
    for (size_t i = 1; i < path.size(); i++)
        if (path[i] == '/') mkdir(path.substr(0, i).c_str(), 0777);
    mkdir(path.c_str(), 0777);
}

bool write_disk(const std::string& path, const std::string& data, bool append)
{
    size_t slash = path.rfind('/');
    if (slash != std::string::npos && slash > 0) make_dirs(path.substr(0, slash));
    FILE* f = fopen(path.c_str(), append ? "ab" : "wb");
    if (!f) return false;
    bool ok = fwrite(data.data(), 1, data.size(), f) == data.size();
    return fclose(f) == 0 && ok;
}

static void list_disk(const std::string& root, const std::string& rel, std::vector<std::string>& out)
{
    std::vector<std::string> names;
    if (dir_entries(root.empty() ? rel : root + "/" + rel, names))
        for (auto& n : names) {
            std::string r = rel.empty() ? n : rel + "/" + n;
            struct stat st;
            if (stat((root.empty() ? r : root + "/" + r).c_str(), &st) == 0 && S_ISDIR(st.st_mode)) list_disk(root, r, out);
            else out.push_back(r);
        }
}

Store* Store::open(const std::string& path, int mount, bool create, bool readOnly, int* err)
{
    *err = LS_OK;
    struct stat st;
    bool exists = stat(path.c_str(), &st) == 0;
    if (mount != 0 && mount != 1) { *err = LS_ILLEGAL_ARGUMENT; return nullptr; }
    if (!create && !exists) { *err = LS_NOT_FOUND; return nullptr; }
    if (exists && S_ISDIR(st.st_mode) != (mount == 0)) { *err = LS_WRONG_TYPE; return nullptr; }
    Store* s = new Store;
    s->path = path; s->mount = mount; s->readOnly = readOnly;
    if (mount == 0) {
        if (create) make_dirs(path);
    } else if (exists && !create) {
        int ze = 0;
        zip_t* z = zip_open(path.c_str(), ZIP_RDONLY, &ze);
        if (!z) { delete s; *err = LS_PARSE_ERROR; return nullptr; }
        for (zip_int64_t i = 0, n = zip_get_num_entries(z, 0); i < n; i++) {
            zip_stat_t zs;
            zip_file_t* f;
            if (zip_stat_index(z, i, 0, &zs) != 0 || !(f = zip_fopen_index(z, i, 0))) continue;
            std::string d(zs.size, '\0');
            zip_fread(f, &d[0], zs.size);
            zip_fclose(f);
            std::string name = zs.name;
            if (!name.empty() && name.back() != '/') s->files[name] = d;
        }
        zip_discard(z);
    }
    if (create && mount == 1) s->dirty = true;
    if (create && !s->commit()) { delete s; *err = LS_IO_ERROR; return nullptr; }
    return s;
}

bool Store::commit()
{
    if (mount == 0 || !dirty || readOnly) return true;
    int ze = 0;
    zip_t* z = zip_open(path.c_str(), ZIP_CREATE | ZIP_TRUNCATE, &ze);
    if (!z) return false;
    for (auto& f : files) {
        zip_source_t* src = zip_source_buffer(z, f.second.data(), f.second.size(), 0);
        if (!src || zip_file_add(z, f.first.c_str(), src, ZIP_FL_OVERWRITE) < 0) { zip_source_free(src); zip_discard(z); return false; }
    }
    if (files.empty()) zip_dir_add(z, "afd", 0);  // libzip writes no file for an empty archive
    if (zip_close(z) != 0) { zip_discard(z); return false; }
    dirty = false;
    return true;
}

bool Store::read(const std::string& name, std::string& data)
{
    if (mount == 0) return read_disk(full(name), data);
    auto it = files.find(name);
    if (it == files.end()) return false;
    data = it->second;
    return true;
}

int Store::write(const std::string& name, const std::string& data, bool append)
{
    if (readOnly) return LS_ILLEGAL_MODE;
    if (name.empty()) return LS_ILLEGAL_ARGUMENT;
    if (mount == 0) return write_disk(full(name), data, append) ? LS_OK : LS_IO_ERROR;
    if (append) files[name] += data; else files[name] = data;
    dirty = true;
    return LS_OK;
}

int Store::remove(const std::string& name)
{
    if (readOnly) return LS_ILLEGAL_MODE;
    bool found = false;
    if (mount == 0) {
        found = ::remove(full(name).c_str()) == 0;
    } else {
        found = files.erase(name) > 0;
        dirty |= found;
    }
    return found ? LS_OK : LS_NOT_FOUND;
}

std::vector<std::string> Store::list(const std::string& folder)
{
    std::vector<std::string> out;
    std::string pre = folder.empty() || folder.back() == '/' ? folder : folder + "/";
    if (mount == 0) {
        list_disk(path, pre.empty() ? pre : pre.substr(0, pre.size() - 1), out);
    } else {
        for (auto& f : files)
            if (f.first.compare(0, pre.size(), pre) == 0) out.push_back(f.first);
    }
    std::sort(out.begin(), out.end());
    return out;
}

bool Store::isDir(const std::string& name)
{
    if (mount == 0) {
        struct stat st;
        return stat(full(name).c_str(), &st) == 0 && S_ISDIR(st.st_mode);
    }
    return name.empty() || !list(name).empty();
}

// ---- owners: document, AFD, file context, page template, page instance ----

void* afp_file_context(void* owner)
{
    if (auto fc = afp_as<FileCtx>(owner)) return fc;
    if (auto afd = afp_as<Afd>(owner)) return &afd->fc;
    if (auto doc = afp_as<Doc>(owner)) return &doc->afd.fc;
    if (auto pt = afp_as<PageT>(owner)) return afp_file_context(pt->parent);
    if (auto pi = afp_as<PageI>(owner)) return afp_file_context(pi->parent);
    return nullptr;
}

Store* store_of(void* owner)
{
    FileCtx* fc = (FileCtx*)afp_file_context(owner);
    return fc ? fc->st : nullptr;
}

bool afp_file_read(void* owner, const std::string& name, std::string& data)
{
    Store* s = store_of(owner);
    return s && s->read(name, data);
}

int afp_file_write(void* owner, const std::string& name, const std::string& data)
{
    Store* s = store_of(owner);
    return s ? s->write(name, data, false) : LS_NOT_OPEN;
}

bool afp_file_remove(void* owner, const std::string& name)
{
    Store* s = store_of(owner);
    return s && s->remove(name) == LS_OK;
}

std::vector<std::string> afp_file_list(void* owner, const std::string& folder)
{
    Store* s = store_of(owner);
    return s ? s->list(folder) : std::vector<std::string>();
}

FileCtx::~FileCtx()
{
    if (st) flush_writers(st);
    if (st) st->commit();
    delete st;
}

std::string join_path(const std::string& base, const std::string& name)
{
    if (base.empty() || name.empty() || name[0] == '/') return name;
    return base.back() == '/' ? base + name : base + "/" + name;
}

bool afp_page_info(void* pageHandle, AfpPageInfo* info)
{
    if (auto pt = afp_as<PageT>(pageHandle)) {
        *info = AfpPageInfo{pt->page, 0, 0, join_path(pt->basePath, pt->areaFile), join_path(pt->basePath, pt->gfxFile), pt->basePath};
        return true;
    }
    if (auto pi = afp_as<PageI>(pageHandle)) {
        *info = AfpPageInfo{pi->page, pi->copy, pi->pa, pi->areaFile, pi->gfxFile, ""};
        return true;
    }
    return false;
}

// ---- the document description ----

static const char* DOCFILE = "document.txt";

std::vector<std::string> split_tabs(const std::string& line)
{
    std::vector<std::string> f;
    size_t a = 0, b;
    while ((b = line.find('\t', a)) != std::string::npos) { f.push_back(line.substr(a, b - a)); a = b + 1; }
    f.push_back(line.substr(a));
    return f;
}

static std::string describe(Doc* d)
{
    std::string s = "version\t" AFP_VERSION "\nlocked\t" + std::to_string(d->locked) + "\nreserved\t" +
                    std::to_string(d->reserved) + "\npattern\t" + d->patternFile + "\n";
    for (auto& r : d->ranges) s += "range\t" + std::to_string(r.first) + "\t" + std::to_string(r.second) + "\n";
    for (auto& p : d->pages) {
        PageT* t = p.second;
        s += "page\t" + std::to_string(t->page) + "\t" + std::to_string(t->width) + "\t" + std::to_string(t->height) + "\t" +
             std::to_string(t->hasPattern) + "\t" + std::to_string(t->hidden) + "\t" + std::to_string(t->verbose) + "\t" +
             t->basePath + "\t" + t->areaFile + "\t" + t->gfxFile + "\n";
    }
    return s;
}

static bool load_description(Doc* d)
{
    std::string text, line;
    if (!d->afd.fc.st->read(DOCFILE, text)) return false;
    size_t a = 0;
    while (a < text.size()) {
        size_t b = text.find('\n', a);
        if (b == std::string::npos) b = text.size();
        auto f = split_tabs(text.substr(a, b - a));
        a = b + 1;
        if (f[0] == "version" && f.size() > 1) d->version = f[1];
        else if (f[0] == "locked" && f.size() > 1) d->locked = atoi(f[1].c_str());
        else if (f[0] == "reserved" && f.size() > 1) d->reserved = atoi(f[1].c_str());
        else if (f[0] == "pattern" && f.size() > 1) d->patternFile = f[1];
        else if (f[0] == "range" && f.size() > 2) d->ranges.push_back({strtoull(f[1].c_str(), 0, 10), strtoull(f[2].c_str(), 0, 10)});
        else if (f[0] == "page" && f.size() > 9) {
            PageT* t = new PageT;
            t->page = atoi(f[1].c_str()); t->width = atoi(f[2].c_str()); t->height = atoi(f[3].c_str());
            t->hasPattern = atoi(f[4].c_str()); t->hidden = atoi(f[5].c_str()); t->verbose = atoi(f[6].c_str());
            t->basePath = f[7]; t->areaFile = f[8]; t->gfxFile = f[9];
            t->parent = &d->afd; t->owner = d;
            d->pages[t->page] = t;
        }
    }
    return true;
}

Doc::~Doc()
{
    for (auto& p : pages) delete p.second;
    delete info;
}

Doc* open_doc(const char* path, int mount, bool create, int mode, int* err)
{
    Store* s = path ? Store::open(path, mount, create, mode == 0, err) : nullptr;
    if (!path) *err = LS_ILLEGAL_ARGUMENT;
    if (!s) return nullptr;
    Doc* d = new Doc;
    d->afd.fc.st = s;
    d->afd.doc = d;
    if (!create && !load_description(d)) { delete d; *err = LS_WRONG_TYPE; return nullptr; }
    d->info = create ? load_info(nullptr) : load_info(s);
    d->info->inDoc = true;
    if (create && doc_save(d) != LS_OK) { delete d; *err = LS_IO_ERROR; return nullptr; }
    return d;
}

int doc_save(Doc* d)
{
    Store* s = d->afd.fc.st;
    if (s->readOnly) return LS_ILLEGAL_MODE;
    int r = s->write(DOCFILE, describe(d), false);
    if (r == LS_OK) r = save_info(s, d->info);
    if (r == LS_OK && !s->commit()) r = LS_IO_ERROR;
    return r;
}

// Pattern pages of one copy: the page templates with a pattern, by page number, or the reserved count if larger.
static std::vector<int> pattern_pages(Doc* d)
{
    std::vector<int> v;
    for (auto& p : d->pages) if (p.second->hasPattern) v.push_back(p.first);
    return v;
}

static int stride(Doc* d)
{
    return std::max<int>(d->reserved, pattern_pages(d).size());
}

static uint64_t pa_count(Doc* d)
{
    uint64_t n = 0;
    for (auto& r : d->ranges) n += paSubtract(r.second, r.first) + 1;
    return n;
}

extern "C" {

void* docCreateNewDoc(const char* path, int mount) { int e; return open_doc(path, mount, true, 1, &e); }
void* docOpen(const char* path, int mount) { int e; return open_doc(path, mount, false, 1, &e); }

int docOpenVerbose(const char* path, int mount, int mode, void** doc)
{
    int e;
    *doc = open_doc(path, mount, false, mode, &e);
    return e;
}

int docSave(void* h)
{
    Doc* d = afp_as<Doc>(h);
    return d ? doc_save(d) : LS_NOT_OPEN;
}

int docClose(void** h)
{
    Doc* d = afp_as<Doc>(*h);
    if (!d) return 0;
    delete d;
    *h = nullptr;
    return 1;
}

int docSaveAndClose(void** h)
{
    Doc* d = afp_as<Doc>(*h);
    if (!d) return LS_NOT_OPEN;
    int r = doc_save(d);
    docClose(h);
    return r;
}

void* docGetReferenceToPageTemplate(void* h, int page)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || !d->pages.count(page)) return nullptr;
    return d->pages[page];
}

static int add_page(Doc* d, int page, const char* base, const char* area, const char* gfx, int w, int h, int pattern, int hidden, bool verbose)
{
    if (!d) return LS_NOT_OPEN;
    if (d->afd.fc.st->readOnly || d->locked) return LS_ILLEGAL_MODE;
    if (d->pages.count(page)) return LS_ALREADY_EXIST;
    if (page < 0 || w < 0 || h < 0) return LS_ILLEGAL_ARGUMENT;
    PageT* t = new PageT;
    std::string dir = "pages/" + std::to_string(page) + "/";
    t->page = page; t->width = w; t->height = h; t->hasPattern = pattern != 0; t->hidden = hidden != 0; t->verbose = verbose;
    t->basePath = verbose && base ? base : dir;
    t->areaFile = verbose && area ? area : "regions.txt";
    t->gfxFile = verbose && gfx ? gfx : "graphics.txt";
    t->parent = &d->afd; t->owner = d;
    d->pages[page] = t;
    return LS_OK;
}

int docAddPageTemplate(void* h, int page, int w, int ht, int pattern, int hidden)
{
    return add_page(afp_as<Doc>(h), page, 0, 0, 0, w, ht, pattern, hidden, false);
}

int docAddPageTemplateVerbose(void* h, int page, const char* base, const char* area, const char* gfx, int w, int ht, int pattern, int hidden)
{
    return add_page(afp_as<Doc>(h), page, base, area, gfx, w, ht, pattern, hidden, true);
}

// The page's files go with it; a verbose page's files are the caller's and stay unless asked.
int docDeletePageTemplate(void* h, int page, int usingVerbose)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || !d->pages.count(page) || d->afd.fc.st->readOnly || d->locked) return 0;
    PageT* t = d->pages[page];
    if (!t->verbose || usingVerbose) {
        d->afd.fc.st->remove(join_path(t->basePath, t->areaFile));
        d->afd.fc.st->remove(join_path(t->basePath, t->gfxFile));
    }
    delete t;
    d->pages.erase(page);
    return 1;
}

int docSetReservedPatternPages(void* h, int n)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || n < 0 || d->afd.fc.st->readOnly) return 0;
    d->reserved = n;
    return 1;
}

int docGetReservedPatternPages(void* h) { Doc* d = afp_as<Doc>(h); return d ? d->reserved : LS_NOT_OPEN; }

int docGetPageSizeBoundingBox(void* h, int* w, int* ht)
{
    Doc* d = afp_as<Doc>(h);
    *w = *ht = 0;
    if (!d) return LS_NOT_OPEN;
    if (d->pages.empty()) return LS_NOT_FOUND;
    for (auto& p : d->pages) { *w = std::max(*w, p.second->width); *ht = std::max(*ht, p.second->height); }
    return LS_OK;
}

int docGetNumberOfPageTemplates(void* h) { Doc* d = afp_as<Doc>(h); return d ? (int)d->pages.size() : LS_NOT_OPEN; }
int docGetNumberOfPatternPageTemplates(void* h) { Doc* d = afp_as<Doc>(h); return d ? (int)pattern_pages(d).size() : LS_NOT_OPEN; }

// A copy of the document uses one page address per pattern page; the PA ranges hold as many copies as fit.
int docGetNumberOfCopies(void* h)
{
    Doc* d = afp_as<Doc>(h);
    if (!d) return LS_NOT_OPEN;
    int s = stride(d);
    return s ? (int)(pa_count(d) / s) : 0;
}

int docGetTotalNumberOfPageInstances(void* h)
{
    Doc* d = afp_as<Doc>(h);
    return d ? docGetNumberOfCopies(h) * (int)d->pages.size() : LS_NOT_OPEN;
}

int docIsLocked(void* h) { Doc* d = afp_as<Doc>(h); return d && d->locked; }
void docLock(void* h) { if (Doc* d = afp_as<Doc>(h)) d->locked = true; }
void docUnLock(void* h) { if (Doc* d = afp_as<Doc>(h)) d->locked = false; }

int docGetPABoundingBox(void* h, uint64_t* lo, uint64_t* hi)
{
    Doc* d = afp_as<Doc>(h);
    *lo = *hi = 0;
    if (!d) return LS_NOT_OPEN;
    if (d->ranges.empty()) return LS_NOT_FOUND;
    *lo = UINT64_MAX;
    for (auto& r : d->ranges) { *lo = std::min(*lo, r.first); *hi = std::max(*hi, r.second); }
    return LS_OK;
}

int docAddPARange2(void* h, uint64_t start, uint64_t stop)
{
    Doc* d = afp_as<Doc>(h);
    if (!d) return LS_NOT_OPEN;
    if (d->afd.fc.st->readOnly) return LS_ILLEGAL_MODE;
    if (paSubtract(stop, start) < 0 || (stop ^ start) >> 52) return LS_ILLEGAL_ARGUMENT;
    for (auto& r : d->ranges)
        if (!((stop ^ r.first) >> 52) && paSubtract(r.second, start) >= 0 && paSubtract(stop, r.first) >= 0) return OverlappingPages;
    d->ranges.push_back({start, stop});
    return LS_OK;
}

int docAddPARange(void* h, uint64_t start, uint64_t stop) { return docAddPARange2(h, start, stop) == LS_OK; }

int docDeletePARange(void* h, uint64_t start)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || d->afd.fc.st->readOnly) return 0;
    for (size_t i = 0; i < d->ranges.size(); i++)
        if (d->ranges[i].first == start) { d->ranges.erase(d->ranges.begin() + i); return 1; }
    return 0;
}

int docSetPatternFilename(void* h, const char* name)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || !name || d->afd.fc.st->readOnly) return 0;
    d->patternFile = name;
    return 1;
}

int docGetPatternFilename(void* h, char* buf, int size)
{
    Doc* d = afp_as<Doc>(h);
    return d && !d->patternFile.empty() && afp_copy(buf, size, d->patternFile);
}

void* docGetReferenceToAFD(void* h) { Doc* d = afp_as<Doc>(h); return d ? &d->afd : nullptr; }
void* docGetReferenceToInfo(void* h) { Doc* d = afp_as<Doc>(h); return d ? d->info : nullptr; }

// Copy c of the document takes the page addresses c*stride ... c*stride+stride-1 counted through the ranges.
uint64_t docGetPAFromPageAndCopy(void* h, int page, int copy)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || copy < 0 || copy >= docGetNumberOfCopies(h)) return 0;
    auto pp = pattern_pages(d);
    auto it = std::find(pp.begin(), pp.end(), page);
    if (it == pp.end()) return 0;
    uint64_t n = (uint64_t)copy * stride(d) + (it - pp.begin());
    for (auto& r : d->ranges) {
        uint64_t len = paSubtract(r.second, r.first) + 1;
        if (n < len) return paAdd(r.first, (int)n);
        n -= len;
    }
    return 0;
}

int docGetPageNumberFromPA(void* h, uint64_t pa, int* copy, int* page)
{
    Doc* d = afp_as<Doc>(h);
    *copy = *page = -1;
    if (!d) return 0;
    uint64_t n = 0;
    auto pp = pattern_pages(d);
    int s = stride(d);
    for (auto& r : d->ranges) {
        uint64_t len = paSubtract(r.second, r.first) + 1;
        if (!((pa ^ r.first) >> 52) && paSubtract(pa, r.first) >= 0 && paSubtract(r.second, pa) >= 0) {
            n += paSubtract(pa, r.first);
            if (!s || n % s >= pp.size() || n / s >= pa_count(d) / s) return 0;
            *copy = (int)(n / s);
            *page = pp[n % s];
            return 1;
        }
        n += len;
    }
    return 0;
}

// FNV-1a over the document's description and info: the same document content gives the same GUID.
uint64_t docCalculateGUID(void* h)
{
    Doc* d = afp_as<Doc>(h);
    if (!d) return 0;
    std::string s = describe(d), text;
    for (auto& f : d->afd.fc.st->list("")) if (f != DOCFILE && d->afd.fc.st->read(f, text)) s += f + text;
    uint64_t g = 1469598103934665603ULL;
    for (unsigned char c : s) g = (g ^ c) * 1099511628211ULL;
    return g;
}

int docGetModuleVersion(void* h, char* buf, int size) { return afp_as<Doc>(h) && afp_copy(buf, size, "2.5.0.0_20"); }
int docGetMountType(void* h) { Doc* d = afp_as<Doc>(h); return d ? d->afd.fc.st->mount : LS_NOT_OPEN; }

// ---- AFD and file context ----

void* afdCreateNewAFD(const char* path, int mount)
{
    int e;
    Store* s = path ? Store::open(path, mount, true, false, &e) : nullptr;
    if (!s) return nullptr;
    Afd* a = new Afd;
    a->fc.st = s;
    return a;
}

int afdOpenVerbose(const char* path, int mount, int mode, void** out)
{
    int e = LS_ILLEGAL_ARGUMENT;
    Store* s = path ? Store::open(path, mount, false, mode == 0, &e) : nullptr;
    *out = nullptr;
    if (!s) return e;
    Afd* a = new Afd;
    a->fc.st = s;
    *out = a;
    return LS_OK;
}

void* afdOpen(const char* path, int mount) { void* a; afdOpenVerbose(path, mount, 1, &a); return a; }

void afdClose(void** h)
{
    Afd* a = afp_as<Afd>(*h);
    if (!a || a->doc) return;  // the AFD of a document goes with the document
    delete a;
    *h = nullptr;
}

void* afdGetFileContext(void* h) { Afd* a = afp_as<Afd>(h); return a ? &a->fc : nullptr; }

int affcOpenContextVerbose(const char* path, int mount, int mode, void** out)
{
    int e = LS_ILLEGAL_ARGUMENT;
    Store* s = path ? Store::open(path, mount, false, mode == 0, &e) : nullptr;
    *out = nullptr;
    if (!s) return e;
    FileCtx* fc = new FileCtx;
    fc->st = s;
    *out = fc;
    return LS_OK;
}

int affcOpenContext(const char* path, int mount, int mode, void** out) { return affcOpenContextVerbose(path, mount, mode, out); }

void* affcCreateContext(const char* path, int mount)
{
    int e;
    Store* s = path ? Store::open(path, mount, true, false, &e) : nullptr;
    if (!s) return nullptr;
    FileCtx* fc = new FileCtx;
    fc->st = s;
    return fc;
}

void affcCloseContext(void** h)
{
    FileCtx* fc = afp_as<FileCtx>(*h);
    if (!fc || fc->inAfd) return;  // the context of an AFD goes with the AFD
    delete fc;
    *h = nullptr;
}

int affcGetOpenMode(void* h) { FileCtx* fc = afp_as<FileCtx>(h); return fc && !fc->st->readOnly ? 1 : 0; }

// ---- page templates ----

void* ptCreate(int page, int w, int h, int pattern, int hidden, const char* base, const char* area, const char* gfx, int locked, void* parent)
{
    PageT* t = new PageT;
    t->page = page; t->width = w; t->height = h; t->hasPattern = pattern; t->hidden = hidden; t->locked = locked;
    t->basePath = base ? base : ""; t->areaFile = area ? area : ""; t->gfxFile = gfx ? gfx : "";
    t->verbose = true;
    t->parent = parent;
    return t;
}

void ptDestroy(void** h)
{
    PageT* t = afp_as<PageT>(*h);
    if (!t || t->owner) return;  // the document's own templates go with the document
    delete t;
    *h = nullptr;
}

void* ptCreateCopy(void* h)
{
    PageT* t = afp_as<PageT>(h);
    if (!t) return nullptr;
    PageT* c = new PageT(*t);
    c->owner = nullptr;
    return c;
}

int ptGetWidth(void* h) { PageT* t = afp_as<PageT>(h); return t ? t->width : LS_NOT_OPEN; }
int ptGetHeight(void* h) { PageT* t = afp_as<PageT>(h); return t ? t->height : LS_NOT_OPEN; }
int ptGetPageNbr(void* h) { PageT* t = afp_as<PageT>(h); return t ? t->page : LS_NOT_OPEN; }
int ptIsLocked(void* h) { PageT* t = afp_as<PageT>(h); return t && (t->locked || (t->owner && t->owner->locked)); }
int ptHasPattern(void* h) { PageT* t = afp_as<PageT>(h); return t && t->hasPattern; }
int ptIsHidden(void* h) { PageT* t = afp_as<PageT>(h); return t && t->hidden; }
int ptGetAreaFileName(void* h, char* b, int n) { PageT* t = afp_as<PageT>(h); return t && afp_copy(b, n, t->areaFile); }
int ptGetGfxFileName(void* h, char* b, int n) { PageT* t = afp_as<PageT>(h); return t && afp_copy(b, n, t->gfxFile); }
int ptGetBasePath(void* h, char* b, int n) { PageT* t = afp_as<PageT>(h); return t && afp_copy(b, n, t->basePath); }
int ptGetAbsoluteAreaFileName(void* h, char* b, int n) { PageT* t = afp_as<PageT>(h); return t && afp_copy(b, n, join_path(t->basePath, t->areaFile)); }
int ptGetAbsoluteGfxFileName(void* h, char* b, int n) { PageT* t = afp_as<PageT>(h); return t && afp_copy(b, n, join_path(t->basePath, t->gfxFile)); }

// A template of a locked document keeps its layout.
static PageT* changeable(void* h)
{
    PageT* t = afp_as<PageT>(h);
    return t && !ptIsLocked(h) ? t : nullptr;
}

int ptSetWidth(void* h, int v) { PageT* t = changeable(h); if (!t || v < 0) return 0; t->width = v; return 1; }
int ptSetHeight(void* h, int v) { PageT* t = changeable(h); if (!t || v < 0) return 0; t->height = v; return 1; }
int ptSetHasPattern(void* h, int v) { PageT* t = changeable(h); if (!t) return 0; t->hasPattern = v; return 1; }
int ptSetHidden(void* h, int v) { PageT* t = changeable(h); if (!t) return 0; t->hidden = v; return 1; }
int ptSetBasePath(void* h, const char* v) { PageT* t = changeable(h); if (!t || !v) return 0; t->basePath = v; t->verbose = true; return 1; }
int ptSetAreaFileName(void* h, const char* v) { PageT* t = changeable(h); if (!t || !v) return 0; t->areaFile = v; t->verbose = true; return 1; }
int ptSetGfxFileName(void* h, const char* v) { PageT* t = changeable(h); if (!t || !v) return 0; t->gfxFile = v; t->verbose = true; return 1; }

// ---- page instances: copy c of page p keeps its own files beside the template's ----

void* piCreate(int page, int copy, uint64_t pa, const char* area, const char* gfx, void* parent)
{
    PageI* i = new PageI;
    i->page = page; i->copy = copy; i->pa = pa;
    i->areaFile = area ? area : ""; i->gfxFile = gfx ? gfx : "";
    i->parent = parent;
    return i;
}

void* docCreatePageInstance(void* h, int page, int copy)
{
    Doc* d = afp_as<Doc>(h);
    if (!d || !d->pages.count(page) || copy < 0) return nullptr;
    uint64_t pa = docGetPAFromPageAndCopy(h, page, copy);
    PageT* t = d->pages[page];
    if (t->hasPattern && !pa) return nullptr;
    std::string dir = join_path(t->basePath, "copy" + std::to_string(copy) + "/");
    return piCreate(page, copy, pa, (dir + "regions.txt").c_str(), (dir + "graphics.txt").c_str(), &d->afd);
}

void* docCreatePageInstanceFromPA(void* h, uint64_t pa)
{
    int copy, page;
    return docGetPageNumberFromPA(h, pa, &copy, &page) ? docCreatePageInstance(h, page, copy) : nullptr;
}

void piDestroy(void** h)
{
    delete afp_as<PageI>(*h);
    *h = nullptr;
}

int piGetPageNbr(void* h) { PageI* i = afp_as<PageI>(h); return i ? i->page : LS_NOT_OPEN; }
int piGetCopyNbr(void* h) { PageI* i = afp_as<PageI>(h); return i ? i->copy : LS_NOT_OPEN; }
uint64_t piGetPageAddress(void* h) { PageI* i = afp_as<PageI>(h); return i ? i->pa : 0; }
int piGetAreaFileName(void* h, char* b, int n) { PageI* i = afp_as<PageI>(h); return i && afp_copy(b, n, i->areaFile); }
int piSetAreaFileName(void* h, const char* v) { PageI* i = afp_as<PageI>(h); if (!i || !v) return 0; i->areaFile = v; return 1; }
int piSetGfxFileName(void* h, const char* v) { PageI* i = afp_as<PageI>(h); if (!i || !v) return 0; i->gfxFile = v; return 1; }

// The graphics file of an instance is written as a template's is (gfx.cpp), from afp_page_info.
int ptSaveGraphicsCollection(void* pt, void* gc);
int piSaveGraphicsCollection(void* h, void* gc) { return afp_as<PageI>(h) && ptSaveGraphicsCollection(h, gc); }

}
