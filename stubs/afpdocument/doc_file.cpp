// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not to be
// had here): files, streams and string lists. Written from LSFile.cs, FileIterator.cs,
// InputStream.cs, the OutputStream and StringList classes of DesktopSDK.cs and AFPGlobal.cs alone.
// An LSFile is a name inside a document (user data under "userdata/", layout resources under
// "resources/", licences under "licenses/") or a path on disk. A stream is a read or write function
// with its context and close function (LSReadFunc, LSWriteFunc of AFPGlobal.cs); a stream over a
// document file gathers what is written and stores it when it is closed.
#include "doc.h"
#include <algorithm>
#include <cstdio>
#include <dirent.h>
#include <list>
#include <set>
#include <sys/stat.h>
#include <unistd.h>

bool dir_entries(const std::string& dir, std::vector<std::string>& names)
{
    DIR* d = opendir(dir.c_str());
    if (!d) return false;
    while (dirent* e = readdir(d))
        if (strcmp(e->d_name, ".") && strcmp(e->d_name, "..")) names.push_back(e->d_name);
    closedir(d);
    return true;
}

std::vector<std::string> Store::children(const std::string& folder)
{
    std::vector<std::string> out;
    if (mount == 0) {
        dir_entries(full(folder), out);
        std::sort(out.begin(), out.end());
    } else {
        std::set<std::string> names;
        std::string pre = folder.empty() ? "" : folder + "/";
        for (auto& f : list(folder)) names.insert(f.substr(pre.size(), f.find('/', pre.size()) - pre.size()));
        out.assign(names.begin(), names.end());
    }
    return out;
}

static Store disk;  // files on disk: names are paths

struct File : AfpObject {
    Store* st;
    std::string name;  // inside st
    bool ro;
    File(Store* s, const std::string& n, bool readOnly = false) : st(s), name(n), ro(readOnly) {
        while (name.size() > 1 && name.back() == '/') name.pop_back();
    }
    bool readOnly() { return ro || st->readOnly; }
};

struct FileIter : AfpObject { File dir; std::vector<std::string> names; size_t next = 0; FileIter(File* f) : dir(f->st, f->name, f->ro) {} };

static File* new_file(void* owner, const std::string& folder, const char* path)
{
    Store* s = store_of(owner);
    return s && path ? new File(s, folder + path) : nullptr;
}

// ---- streams ----

typedef int (*ReadFunc)(char* buf, int size, void* ctx);
typedef int (*WriteFunc)(const char* buf, int size, void* ctx);
typedef void (*CloseFunc)(void** ctx);

struct InStream : AfpObject { ReadFunc read; void* ctx; CloseFunc close; InStream(ReadFunc r, void* c, CloseFunc f) : read(r), ctx(c), close(f) {} };
struct OutStream : AfpObject { WriteFunc write; void* ctx; CloseFunc close; OutStream(WriteFunc w, void* c, CloseFunc f) : write(w), ctx(c), close(f) {} };

struct Memory { std::string data; size_t pos = 0; Store* st = nullptr; std::string name; };  // a document file

static int mem_read(char* buf, int size, void* ctx)
{
    Memory* m = (Memory*)ctx;
    int n = (int)std::min<size_t>(size, m->data.size() - m->pos);
    memcpy(buf, m->data.data() + m->pos, n);
    m->pos += n;
    return n;
}

static int mem_write(const char* buf, int size, void* ctx)
{
    ((Memory*)ctx)->data.append(buf, size);
    return size;
}

static void mem_close(void** ctx)
{
    Memory* m = (Memory*)*ctx;
    if (m->st) {
        m->st->write(m->name, m->data, m->pos != 0);  // pos marks append here
        m->st->writers.erase(std::find(m->st->writers.begin(), m->st->writers.end(), m));
    }
    delete m;
}

void flush_writers(Store* s)
{
    for (Memory* m : s->writers) { s->write(m->name, m->data, m->pos != 0); m->st = nullptr; }
    s->writers.clear();
}

static int disk_read(char* buf, int size, void* ctx) { return (int)fread(buf, 1, size, (FILE*)ctx); }
static int disk_write(const char* buf, int size, void* ctx) { return (int)fwrite(buf, 1, size, (FILE*)ctx); }
static void disk_close(void** ctx) { fclose((FILE*)*ctx); }

static InStream* in_over(File* f)
{
    if (!f) return nullptr;
    if (f->st == &disk) {
        FILE* h = fopen(f->name.c_str(), "rb");
        return h ? new InStream(disk_read, h, disk_close) : nullptr;
    }
    Memory* m = new Memory;
    if (!f->st->read(f->name, m->data)) { delete m; return nullptr; }
    return new InStream(mem_read, m, mem_close);
}

static OutStream* out_over(File* f, bool append)
{
    if (!f || f->readOnly() || f->name.empty()) return nullptr;
    if (f->st == &disk) {
        size_t slash = f->name.rfind('/');
        if (slash != std::string::npos && slash > 0) make_dirs(f->name.substr(0, slash));
        FILE* h = fopen(f->name.c_str(), append ? "ab" : "wb");
        return h ? new OutStream(disk_write, h, disk_close) : nullptr;
    }
    Memory* m = new Memory;
    m->st = f->st; m->name = f->name; m->pos = append;
    f->st->writers.push_back(m);
    if (!append) f->st->write(f->name, "", false);  // the file is there from now on
    return new OutStream(mem_write, m, mem_close);
}

int afp_stream_read(void* in, char* buf, int size)
{
    InStream* s = afp_as<InStream>(in);
    if (!s) return LS_NOT_OPEN;
    if (size <= 0) return LS_ILLEGAL_ARGUMENT;
    memset(buf, 0, size);
    int n = s->read(buf, size, s->ctx);
    return n < 0 ? LS_IO_ERROR : n;
}

int afp_stream_write(void* out, const char* buf, int size)
{
    OutStream* s = afp_as<OutStream>(out);
    if (!s) return LS_NOT_OPEN;
    if (size < 0) return LS_ILLEGAL_ARGUMENT;
    return s->write(buf, size, s->ctx) == size ? LS_OK : LS_IO_ERROR;
}

extern "C" {

// ---- files ----

void* afdCreateResourceFile(void* afd, const char* path) { return afp_as<Afd>(afd) ? new_file(afd, "resources/", path) : nullptr; }
void* afdCreateUserDataFile(void* afd, const char* path) { return afp_as<Afd>(afd) ? new_file(afd, "userdata/", path) : nullptr; }
void* afdCreateFile(void* afd, const char* path) { return afp_as<Afd>(afd) ? new_file(afd, "", path) : nullptr; }
void* affcCreateFile(void* fc, const char* path) { return afp_as<FileCtx>(fc) ? new_file(fc, "", path) : nullptr; }
void* docCreateLayoutResourceFile(void* doc, const char* path) { return afp_as<Doc>(doc) ? new_file(doc, "resources/", path) : nullptr; }
void* docCreateUserDataFile(void* doc, const char* path) { return afp_as<Doc>(doc) ? new_file(doc, "userdata/", path) : nullptr; }
void* docCreateLicenseDir(void* doc) { return afp_as<Doc>(doc) ? new_file(doc, "", "licenses") : nullptr; }
void* stdFileCreate(const char* path) { return path ? new File(&disk, path) : nullptr; }

int stdFileCreateVerbose(const char* path, int mode, void** out)
{
    *out = nullptr;
    if (!path || (mode != 0 && mode != 1)) return LS_ILLEGAL_ARGUMENT;
    *out = new File(&disk, path, mode == 0);
    return LS_OK;
}

void fileDestroy(void** h)
{
    delete afp_as<File>(*h);
    *h = nullptr;
}

const char* fileGetPath(void* h) { File* f = afp_as<File>(h); return f ? f->name.c_str() : nullptr; }

const char* fileGetFileName(void* h)
{
    File* f = afp_as<File>(h);
    return f ? f->name.c_str() + f->name.rfind('/') + 1 : nullptr;
}

int fileIsDirectory(void* h) { File* f = afp_as<File>(h); return f && f->st->isDir(f->name); }

int fileExists(void* h)
{
    File* f = afp_as<File>(h);
    if (!f) return 0;
    if (f->st->mount == 0) { struct stat st; return stat(f->st->full(f->name).c_str(), &st) == 0; }
    return f->st->files.count(f->name) || f->st->isDir(f->name);
}

int fileRemove(void* h)
{
    File* f = afp_as<File>(h);
    if (!f) return LS_NOT_OPEN;
    if (f->readOnly()) return LS_ILLEGAL_MODE;
    if (f->st->mount == 0 && f->st->isDir(f->name)) return rmdir(f->st->full(f->name).c_str()) == 0 ? LS_OK : LS_IO_ERROR;
    return f->st->remove(f->name);
}

int fileRemoveAllFilesInDir(void* h)
{
    File* f = afp_as<File>(h);
    if (!f) return LS_NOT_OPEN;
    if (f->readOnly()) return LS_ILLEGAL_MODE;
    if (!f->st->isDir(f->name)) return LS_WRONG_TYPE;
    for (auto& c : f->st->children(f->name))
        if (!f->st->isDir(join_path(f->name, c))) f->st->remove(join_path(f->name, c));
    return LS_OK;
}

int fileRemoveRecursive(void* h)
{
    File* f = afp_as<File>(h);
    if (!f) return LS_NOT_OPEN;
    if (f->readOnly()) return LS_ILLEGAL_MODE;
    if (!f->st->isDir(f->name)) return f->st->remove(f->name);
    for (auto& c : f->st->children(f->name)) {
        File child(f->st, join_path(f->name, c));
        fileRemoveRecursive(&child);
    }
    return f->st->mount == 0 ? fileRemove(h) : LS_OK;
}

int fileCopy(void* dest, void* src)
{
    File *d = afp_as<File>(dest), *s = afp_as<File>(src);
    std::string data;
    if (!d || !s) return LS_NOT_OPEN;
    if (!s->st->read(s->name, data)) return LS_NOT_FOUND;
    if (d->readOnly()) return LS_ILLEGAL_MODE;
    return d->st->write(d->name, data, false);
}

int fileMove(void* dest, void* src)
{
    File* s = afp_as<File>(src);
    if (s && s->readOnly()) return LS_ILLEGAL_MODE;
    int r = fileCopy(dest, src);
    return r == LS_OK ? s->st->remove(s->name) : r;
}

int fileMakeDirectories(void* h)
{
    File* f = afp_as<File>(h);
    if (!f) return LS_NOT_OPEN;
    if (f->readOnly()) return LS_ILLEGAL_MODE;
    if (f->st->mount == 0) make_dirs(f->st->full(f->name));  // a zip holds folders only through their files
    return LS_OK;
}

void* fileCreateLocalFile(void* h, const char* rel)
{
    File* f = afp_as<File>(h);
    return f && rel ? new File(f->st, join_path(f->name, rel), f->ro) : nullptr;
}

void* fileCreateFileIterator(void* h)
{
    File* f = afp_as<File>(h);
    if (!f || !f->st->isDir(f->name)) return nullptr;
    FileIter* it = new FileIter(f);
    it->names = f->st->children(f->name);
    return it;
}

void fileIteratorDestroy(void** h)
{
    delete afp_as<FileIter>(*h);
    *h = nullptr;
}

void* fileIteratorGetNext(void* h)
{
    FileIter* it = afp_as<FileIter>(h);
    if (!it || it->next >= it->names.size()) return nullptr;
    File* f = new File(it->dir.st, join_path(it->dir.name, it->names[it->next++]), it->dir.ro);
    it->dir.st->kept.emplace_back(f);  // C# does not own it: it lives as long as its store
    return f;
}

int fileIteratorEnd(void* h) { FileIter* it = afp_as<FileIter>(h); return !it || it->next >= it->names.size(); }

// A user data or layout resource file is a copy of the source file (on disk or in a document).
static int add_copy(void* doc, const char* folder, const char* path, void* source)
{
    if (!afp_as<Doc>(doc)) return LS_NOT_OPEN;
    File* s = afp_as<File>(source);
    std::string data;
    if (!path || !s) return LS_ILLEGAL_ARGUMENT;
    if (!s->st->read(s->name, data)) return LS_NOT_FOUND;
    return store_of(doc)->write(std::string(folder) + path, data, false);
}

static int delete_in(void* doc, const char* folder, const char* path)
{
    if (!afp_as<Doc>(doc)) return LS_NOT_OPEN;
    if (!path) return LS_ILLEGAL_ARGUMENT;
    return store_of(doc)->remove(std::string(folder) + path);
}

int docAddLayoutResource(void* doc, const char* path, void* source) { return add_copy(doc, "resources/", path, source); }
int docDeleteLayoutResource(void* doc, const char* path) { return delete_in(doc, "resources/", path); }
int docAddUserData(void* doc, const char* path, void* source) { return add_copy(doc, "userdata/", path, source); }
int docDeleteUserData(void* doc, const char* path) { return delete_in(doc, "userdata/", path); }

// ---- streams ----

void* affcOpenInputStream(void* fc, const char* path)
{
    if (!afp_as<FileCtx>(fc) || !path) return nullptr;
    File f(store_of(fc), path);
    return in_over(&f);
}

void* fileOpenInputStream(void* h) { return in_over(afp_as<File>(h)); }
void* stdFileOpenInputStream(const char* path) { if (!path) return nullptr; File f(&disk, path); return in_over(&f); }
void* istrCreate(ReadFunc read, void* ctx, CloseFunc close) { return read ? new InStream(read, ctx, close) : nullptr; }

void istrClose(void** h)
{
    InStream* s = afp_as<InStream>(*h);
    if (!s) return;
    if (s->close) s->close(&s->ctx);
    delete s;
    *h = nullptr;
}

ReadFunc istrGetReadFunc(void* h) { InStream* s = afp_as<InStream>(h); return s ? s->read : nullptr; }
void* istrGetContext(void* h) { InStream* s = afp_as<InStream>(h); return s ? s->ctx : nullptr; }
int istrRead(void* h, char* buf, int size) { return afp_stream_read(h, buf, size); }

void* affcOpenOutputStream(void* fc, const char* path)
{
    if (!afp_as<FileCtx>(fc) || !path) return nullptr;
    File f(store_of(fc), path);
    return out_over(&f, false);
}

void* fileOpenOutputStream(void* h) { return out_over(afp_as<File>(h), false); }
void* fileOpenOutputStreamAppend(void* h) { return out_over(afp_as<File>(h), true); }
void* stdFileOpenOutputStream(const char* path) { if (!path) return nullptr; File f(&disk, path); return out_over(&f, false); }
void* ostrCreate(WriteFunc write, void* ctx, CloseFunc close) { return write ? new OutStream(write, ctx, close) : nullptr; }

void ostrClose(void** h)
{
    OutStream* s = afp_as<OutStream>(*h);
    if (!s) return;
    if (s->close) s->close(&s->ctx);
    delete s;
    *h = nullptr;
}

WriteFunc ostrGetWriteFunc(void* h) { OutStream* s = afp_as<OutStream>(h); return s ? s->write : nullptr; }
void* ostrGetContext(void* h) { OutStream* s = afp_as<OutStream>(h); return s ? s->ctx : nullptr; }
int ostrWrite(void* h, const char* buf, int size) { return afp_stream_write(h, buf, size); }

// ---- string lists ----

struct StrList : AfpObject { std::list<std::string> items; };
struct StrListIter : AfpObject { StrList* list; std::list<std::string>::iterator at; StrListIter(StrList* l) : list(l), at(l->items.begin()) {} };

void* strListCreate() { return new StrList; }

int strListDestroy(void** h)
{
    StrList* l = afp_as<StrList>(*h);
    if (!l) return LS_NOT_OPEN;
    delete l;
    *h = nullptr;
    return LS_OK;
}

int strListAdd(void* h, const char* s)  // to the front
{
    StrList* l = afp_as<StrList>(h);
    if (!l) return LS_NOT_OPEN;
    if (!s) return LS_ILLEGAL_ARGUMENT;
    l->items.push_front(s);
    return LS_OK;
}

int strListAppend(void* h, const char* s)
{
    StrList* l = afp_as<StrList>(h);
    if (!l) return LS_NOT_OPEN;
    if (!s) return LS_ILLEGAL_ARGUMENT;
    l->items.push_back(s);
    return LS_OK;
}

int strListRemove(void* h, const char* s)
{
    StrList* l = afp_as<StrList>(h);
    if (!l) return LS_NOT_OPEN;
    for (auto it = l->items.begin(); s && it != l->items.end(); ++it)
        if (*it == s) { l->items.erase(it); return LS_OK; }
    return LS_NOT_FOUND;
}

int strListCreateIterator(void* h, void** out)
{
    StrList* l = afp_as<StrList>(h);
    *out = l ? new StrListIter(l) : nullptr;
    return l ? LS_OK : LS_NOT_OPEN;
}

const char* strListIterNext(void* h)
{
    StrListIter* it = afp_as<StrListIter>(h);
    if (!it || it->at == it->list->items.end()) return nullptr;
    return (it->at++)->c_str();
}

int strListIterEnd(void* h) { StrListIter* it = afp_as<StrListIter>(h); return !it || it->at == it->list->items.end(); }

int strListIterDestroy(void** h)
{
    StrListIter* it = afp_as<StrListIter>(*h);
    if (!it) return LS_NOT_OPEN;
    delete it;
    *h = nullptr;
    return LS_OK;
}

}

// Lists of names that the properties code hands to C#.
void* afp_string_list(const std::vector<std::string>& names)
{
    StrList* l = new StrList;
    l->items.assign(names.begin(), names.end());
    return l;
}
