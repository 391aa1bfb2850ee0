// Simulated pens of the PenCommSdk.dll stand-in: each sub-folder of $QUABENOR_PENS is one attached
// pen, named by its serial (stubs/penserial.h). A pen's handle is a small number given out in the
// order that serials are first seen, and stays the same while the library is loaded.
#pragma once
#include <cstdio>
#include <cstdlib>
#include <map>
#include <mutex>
#include <string>
#include <vector>
#include <dirent.h>
#include <sys/stat.h>
#include "../penserial.h"

// PenAPI.PenResponseCode values that the stand-in answers
enum { LS_OK = 0, LS_ILLEGAL_ARGUMENT = -4, LS_FILE_OPEN_ERROR = -5, LS_DATA_INVALID = -6, LS_IO_ERROR = -7,
       LS_PEN_NOTFOUND = -102, LS_PEN_STATE_INVALID = -103, LS_PEN_SERVICE_INVALID = -104,
       LS_DFU_STATE_INVALID = -204, LS_DFU_FILE_INVALID = -206, LS_SERVICE_UNKNOWN_CMD = -401 };

typedef int (*ProgressCallback)(int penHandle, uint64_t total, uint64_t progress, void* userData);

// Copies text into a caller's buffer of the given size, cut to fit.
inline void copy_text(char* to, int size, const std::string& from)
{
    if (to && size > 0) snprintf(to, size, "%s", from.c_str());
}

inline std::string pens_root() { const char* r = getenv("QUABENOR_PENS"); return r ? r : ""; }

inline std::mutex& pens_lock() { static std::mutex m; return m; }
inline std::map<std::string, int>& pens_handles() { static std::map<std::string, int> h; return h; }

// The serials of the pens attached now (folders under the root whose names are pen serials).
inline std::vector<std::string> pens_attached()
{
    std::vector<std::string> out;
    std::string root = pens_root();
    DIR* d = root.empty() ? nullptr : opendir(root.c_str());
    if (!d) return out;
    while (dirent* e = readdir(d)) {
        uint64_t id;
        struct stat st;
        std::string p = root + "/" + e->d_name;
        if (pen_serial_to_id(e->d_name, &id) && stat(p.c_str(), &st) == 0 && S_ISDIR(st.st_mode)) out.push_back(e->d_name);
    }
    closedir(d);
    return out;
}

inline int pen_handle(const std::string& serial)
{
    std::lock_guard<std::mutex> g(pens_lock());
    auto& h = pens_handles();
    auto it = h.find(serial);
    if (it != h.end()) return it->second;
    int n = (int)h.size() + 1;
    h[serial] = n;
    return n;
}

// The serial of a handle, or "" when no pen has that handle.
inline std::string pen_serial(int handle)
{
    std::lock_guard<std::mutex> g(pens_lock());
    for (auto& p : pens_handles()) if (p.second == handle) return p.first;
    return "";
}

// The folder of an attached pen, or "" when the handle names no attached pen.
inline std::string pen_folder(int handle)
{
    std::string s = pen_serial(handle);
    struct stat st;
    if (s.empty()) return "";
    std::string p = pens_root() + "/" + s;
    return stat(p.c_str(), &st) == 0 && S_ISDIR(st.st_mode) ? p : "";
}

// Appends one line to the library's log while logging is on (pcConfigureLogging; in events.cpp).
void pens_log(const char* fmt, ...);
