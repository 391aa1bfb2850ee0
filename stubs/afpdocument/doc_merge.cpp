// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not to be
// had here): merging, splitting and converting documents. Written from LSDocument.cs alone.
// Pen data is what these work on: the files below "data/<pen id in hex>/<page address>/" that
// the stroke and transaction calls write. A page address or pen id of 0 stands for all of them.
#include "doc.h"
#include <cstdio>
#include <set>
#include <unistd.h>

extern "C" void paSerializePA(char* out, uint64_t pa);
extern "C" int docSaveAndClose(void** h);

static const std::string DATA = "data/";
static const int AlreadyCurrentVersion = -1102;  // LSDocument.cs

// The pen and page address parts of a pen data file name; false for any other file.
static bool pen_data(const std::string& name, std::string& pen, std::string& pa)
{
    if (name.compare(0, DATA.size(), DATA) != 0) return false;
    size_t a = DATA.size(), b = name.find('/', a), c = b == std::string::npos ? b : name.find('/', b + 1);
    if (c == std::string::npos) return false;
    pen = name.substr(a, b - a);
    pa = name.substr(b + 1, c - b - 1);
    return true;
}

static bool wanted(const std::string& name, uint64_t pa, uint64_t penid)
{
    std::string p, a;
    char buf[64];
    if (!pen_data(name, p, a)) return false;
    if (penid) { snprintf(buf, sizeof buf, "%016llx", (unsigned long long)penid); if (p != buf) return false; }
    if (pa) { paSerializePA(buf, pa); if (a != buf) return false; }
    return true;
}

// The layout of from (page templates, ranges, info, every file but pen data) becomes to's.
static int copy_layout(Doc* from, Doc* to)
{
    Store *s = from->afd.fc.st, *t = to->afd.fc.st;
    std::string data;
    if (from == to) return LS_OK;  // a document merged into itself keeps its layout
    for (auto& p : to->pages) delete p.second;
    to->pages.clear();
    for (auto& p : from->pages) {
        PageT* c = new PageT(*p.second);
        c->parent = &to->afd; c->owner = to;
        to->pages[p.first] = c;
    }
    to->ranges = from->ranges; to->reserved = from->reserved; to->locked = from->locked; to->patternFile = from->patternFile;
    *to->info = *from->info;
    for (auto& f : s->list(""))
        if (f.compare(0, DATA.size(), DATA) && s->read(f, data) && t->write(f, data, false) != LS_OK) return LS_IO_ERROR;
    return LS_OK;
}

static int copy_pen_data(Doc* from, Doc* to, uint64_t pa, uint64_t penid)
{
    std::string data;
    for (auto& f : from->afd.fc.st->list("data"))
        if (wanted(f, pa, penid) && from->afd.fc.st->read(f, data) && to->afd.fc.st->write(f, data, false) != LS_OK) return LS_IO_ERROR;
    return LS_OK;
}

static int merge(Doc* a, Doc* b, Doc* dest, uint64_t pa, uint64_t penid)
{
    if (!a || !b || !dest) return LS_NOT_OPEN;
    if (dest->afd.fc.st->readOnly) return LS_ILLEGAL_MODE;
    int r = copy_layout(a, dest);
    if (r == LS_OK) r = copy_pen_data(a, dest, pa, penid);
    if (r == LS_OK) r = copy_pen_data(b, dest, pa, penid);
    return r == LS_OK ? doc_save(dest) : r;
}

extern "C" {

// dest gets the layout of source1 and the pen data of both, for the page address and pen given.
int docMerge(void* a, void* b, void* dest, uint64_t pa, uint64_t penid)
{
    return merge(afp_as<Doc>(a), afp_as<Doc>(b), afp_as<Doc>(dest), pa, penid) == LS_OK;
}

// The merged document as a zip archive, written to the stream.
int docMergeToStream(void* a, void* b, void* out, uint64_t pa, uint64_t penid)
{
    char path[] = "/tmp/afpmergeXXXXXX";
    int fd = mkstemp(path), e;
    if (fd < 0) return LS_IO_ERROR;
    close(fd);
    void* dest = open_doc(path, 1, true, 1, &e);
    int r = dest ? merge(afp_as<Doc>(a), afp_as<Doc>(b), afp_as<Doc>(dest), pa, penid) : e;
    if (dest) docSaveAndClose(&dest);
    std::string data;
    FILE* f = fopen(path, "rb");
    char buf[65536];
    size_t n;
    while (f && (n = fread(buf, 1, sizeof buf, f)) > 0) data.append(buf, n);
    if (f) fclose(f);
    unlink(path);
    return r == LS_OK ? afp_stream_write(out, data.data(), (int)data.size()) : r;
}

// One new document for each page address with pen data (of the pen given): BASE-<page address>,
// of the source's mount type, with the source's layout and that page's pen data.
int docSplit(void* h, const char* base, uint64_t pa, uint64_t penid, int* count)
{
    Doc* d = afp_as<Doc>(h);
    *count = 0;
    if (!d || !base) return 0;
    std::set<std::string> pages;
    std::string pen, page;
    for (auto& f : d->afd.fc.st->list("data"))
        if (wanted(f, pa, penid) && pen_data(f, pen, page)) pages.insert(page);
    for (auto& p : pages) {
        int e;
        std::string name = std::string(base) + "-" + p;
        Doc* part = open_doc(name.c_str(), d->afd.fc.st->mount, true, 1, &e);
        if (!part) return 0;
        int r = copy_layout(d, part);
        for (auto& f : d->afd.fc.st->list("data")) {
            std::string data;
            if (r == LS_OK && wanted(f, 0, penid) && pen_data(f, pen, page) && page == p && d->afd.fc.st->read(f, data))
                r = part->afd.fc.st->write(f, data, false);
        }
        void* ph = part;
        if (r != LS_OK || docSaveAndClose(&ph) != LS_OK) return 0;
        ++*count;
    }
    return 1;
}

// A document of an older version of this format (no or another version line) written again as
// the current version, of the same mount type.
int docConvertToCurrentVersion(const char* source, int mount, const char* target)
{
    int e;
    if (!target) return LS_ILLEGAL_ARGUMENT;
    Doc* s = open_doc(source, mount, false, 0, &e);
    if (!s) return e;
    if (s->version == AFP_VERSION) { delete s; return AlreadyCurrentVersion; }
    Doc* t = open_doc(target, mount, true, 1, &e);
    int r = t ? copy_layout(s, t) : e;
    if (r == LS_OK) r = copy_pen_data(s, t, 0, 0);
    if (t) t->info->values["afdversion"] = AFP_VERSION;
    void* th = t;
    if (t && docSaveAndClose(&th) != LS_OK && r == LS_OK) r = LS_IO_ERROR;
    delete s;
    return r;
}

}
