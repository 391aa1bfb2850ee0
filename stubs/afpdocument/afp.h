// Common declarations of the afpdocument_win32_dyn_2.5.0.0_20.dll stand-in (stubs/afpdocument/*.cpp).
// Every handle that the stand-in hands to C# points to an AfpObject, so each file can tell a
// handle's kind with afp_as<T>(). The shared functions below are defined in doc.cpp.
#pragma once
#include <cstdint>
#include <cstring>
#include <string>
#include <vector>

// LScommon.cs error codes
enum {
    LS_OK = 0, LS_ERROR = -1, LS_OUT_OF_MEMORY = -2, LS_PARSE_ERROR = -3, LS_NOT_OPEN = -4,
    LS_ALREADY_OPEN = -5, LS_ILLEGAL_MODE = -6, LS_ILLEGAL_ARGUMENT = -7, LS_EOF = -8,
    LS_WRONG_TYPE = -10, LS_ALREADY_EXIST = -12, LS_NOT_FOUND = -13, LS_IO_ERROR = -100
};

struct AfpObject { virtual ~AfpObject() {} };

template <class T> T* afp_as(void* handle) { return handle ? dynamic_cast<T*>((AfpObject*)handle) : nullptr; }

// Copies s into a caller's buffer of the given size (a C# StringBuilder); false when it does not fit.
inline bool afp_copy(char* dst, int size, const std::string& s)
{
    if (!dst || size <= 0) return false;
    size_t n = s.size() < (size_t)size ? s.size() : (size_t)size - 1;
    memcpy(dst, s.data(), n);
    dst[n] = 0;
    return n == s.size();
}

// Files inside the document that a handle belongs to: an LSDocument, AFDCoreDoc, AFFileContext,
// PageTemplate or PageInstance handle. Names are relative to the document root, '/'-separated.
bool afp_file_read(void* owner, const std::string& name, std::string& data);
int afp_file_write(void* owner, const std::string& name, const std::string& data); // LS_OK, LS_ILLEGAL_MODE when read-only
bool afp_file_remove(void* owner, const std::string& name);
std::vector<std::string> afp_file_list(void* owner, const std::string& folder); // every file below folder
void* afp_file_context(void* owner); // the AFFileContext handle of the document that owner belongs to

// The page behind a PageTemplate or PageInstance handle (copy is 0 for a template); its area
// (region) and graphics files are names inside the document.
struct AfpPageInfo { int page; int copy; uint64_t pa; std::string areaFile, gfxFile, basePath; };
bool afp_page_info(void* pageHandle, AfpPageInfo* info);

// Streams: an InputStream or OutputStream handle of any kind (document file, disk file, callbacks).
int afp_stream_read(void* in, char* buf, int size);         // bytes read, 0 at the end, < 0 an LS_ error
int afp_stream_write(void* out, const char* buf, int size); // LS_OK or an LS_ error
