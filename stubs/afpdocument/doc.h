// Objects of the afpdocument stand-in's documents, files and streams (doc*.cpp).
#pragma once
#include "afp.h"
#include <map>
#include <memory>

#define AFP_VERSION "2.5"

struct Memory;  // an output stream over a file of a document (doc_file.cpp)

// The files of one document: a folder on disk, or the content of a zip archive held in memory.
struct Store {
    std::string path;
    int mount = 0;  // DocMountDir, DocMountZip
    bool readOnly = false, dirty = false;
    std::map<std::string, std::string> files;  // zip only
    std::vector<Memory*> writers;               // output streams not closed yet
    std::vector<std::unique_ptr<AfpObject>> kept;  // files that folder iterators handed out (doc_file.cpp)
    static Store* open(const std::string& path, int mount, bool create, bool readOnly, int* err);
    bool commit();  // writes a changed zip back
    bool read(const std::string& name, std::string& data);
    int write(const std::string& name, const std::string& data, bool append);
    int remove(const std::string& name);
    std::vector<std::string> list(const std::string& folder);
    bool isDir(const std::string& name);
    std::vector<std::string> children(const std::string& folder);  // names right inside folder
    std::string full(const std::string& name) { return path.empty() ? name : path + "/" + name; }
};

struct FileCtx : AfpObject { Store* st = nullptr; bool inAfd = false; ~FileCtx(); };
struct Doc;
struct Afd : AfpObject { FileCtx fc; Doc* doc = nullptr; Afd() { fc.inAfd = true; } };

struct DocInfo : AfpObject {
    std::map<std::string, std::string> values;  // the named fields and the custom parameters ("custom.KEY")
    uint64_t pageStart = 0, pageStop = 0;
    int currentCopy = 0, totalCopies = 0;
    bool dirty = false, inDoc = false;
};

struct PageT : AfpObject {
    int page = 0, width = 0, height = 0;
    bool hasPattern = false, hidden = false, locked = false, verbose = false;
    std::string basePath, areaFile, gfxFile;
    void* parent = nullptr;  // the AFD whose files these are
    Doc* owner = nullptr;    // set for the document's own templates
};

struct PageI : AfpObject {
    int page = 0, copy = 0;
    uint64_t pa = 0;
    std::string areaFile, gfxFile;
    void* parent = nullptr;
};

struct Doc : AfpObject {
    Afd afd;
    std::map<int, PageT*> pages;
    std::vector<std::pair<uint64_t, uint64_t>> ranges;
    int reserved = 0;
    bool locked = false;
    std::string patternFile, version;  // version: as document.txt was read
    DocInfo* info = nullptr;
    ~Doc();
};

Store* store_of(void* owner);
int doc_save(Doc* d);
std::string join_path(const std::string& base, const std::string& name);
std::vector<std::string> split_tabs(const std::string& line);
void make_dirs(const std::string& path);
bool write_disk(const std::string& path, const std::string& data, bool append);
void flush_writers(Store* s);  // stores what open output streams hold, before the document goes
bool dir_entries(const std::string& dir, std::vector<std::string>& names);
DocInfo* load_info(Store* s);           // doc_info.cpp
int save_info(Store* s, DocInfo* info);
Doc* open_doc(const char* path, int mount, bool create, int mode, int* err);
