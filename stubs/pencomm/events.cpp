// Stand-in for PenCommSdk.dll (the maker's pen service, not to be had here): library start,
// logging, pen attach/detach events and the penlets installed on a pen. Written from PenAPI.cs
// and its callers (Smartpens, Packages, Form1 of the installer). Pens are the folders of pens.h;
// a watcher thread started by pcLibraryInit looks at them every 200 ms and reports folders that
// appear or go to the registered event callback. A package installed on a pen is a copy of its
// file in <pen>/packages/, and that folder is the pen's package list.
#include <algorithm>
#include <atomic>
#include <chrono>
#include <cstdarg>
#include <cstdint>
#include <cstdio>
#include <ctime>
#include <set>
#include <thread>
#include "pens.h"

enum { PenEventAttached = 1, PenEventDetached = 2 };

typedef void (*PenEventCallback)(int penHandle, int eventType, int dataSize, void* data, void* userData);

// PackageInfo.cs field for field (MAX_PACKAGE_* of PenAPI.cs).
struct PackageInfo {
    char name[64], penletClass[256], path[128], category[256], group[128], version[16];
};

// Logging (pcConfigureLogging): one line per call, appended to the log file while logging is on.
static std::mutex log_lock;
static bool log_on;
static std::string log_file;

void pens_log(const char* fmt, ...)
{
    std::lock_guard<std::mutex> g(log_lock);
    FILE* f = log_on ? fopen(log_file.c_str(), "a") : nullptr;
    if (!f) return;
    char when[32];
    time_t t = time(nullptr);
    strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", localtime(&t));
    fprintf(f, "%s ", when);
    va_list a;
    va_start(a, fmt);
    vfprintf(f, fmt, a);
    va_end(a);
    fputc('\n', f);
    fclose(f);
}

// Events: the pens already reported, and the callback that hears of the others.
static std::mutex ev_lock;
static std::set<std::string>* known = new std::set<std::string>;   // never destroyed: the watcher outlives exit
static PenEventCallback ev_callback;
static void* ev_user;
static int ev_mask;
static std::atomic<bool> started;

static void watch()
{
    for (;;) {
        std::this_thread::sleep_for(std::chrono::milliseconds(200));
        std::vector<std::pair<std::string, int>> events;
        PenEventCallback cb;
        void* user;
        int mask;
        {
            std::lock_guard<std::mutex> g(ev_lock);
            std::vector<std::string> v = pens_attached();
            std::set<std::string> now(v.begin(), v.end());
            for (auto& s : now) if (!known->count(s)) events.push_back({s, PenEventAttached});
            for (auto& s : *known) if (!now.count(s)) events.push_back({s, PenEventDetached});
            *known = now;
            cb = ev_callback, user = ev_user, mask = ev_mask;
        }
        for (auto& e : events) {
            pens_log("%s %s", e.second == PenEventAttached ? "attached" : "detached", e.first.c_str());
            // Each call on a thread of its own that then ends: a runtime that the callback enters
            // keeps no thread of ours, and can shut down while the watcher sleeps.
            if (cb && (mask & e.second)) std::thread(cb, pen_handle(e.first), e.second, 0, nullptr, user).join();
        }
    }
}

// The files of a pen's package list, by name.
static std::vector<std::string> packages(const std::string& pen)
{
    std::vector<std::string> out;
    std::string dir = pen + "/packages";
    DIR* d = opendir(dir.c_str());
    if (!d) return out;
    while (dirent* e = readdir(d)) {
        struct stat st;
        if (stat((dir + "/" + e->d_name).c_str(), &st) == 0 && S_ISREG(st.st_mode)) out.push_back(e->d_name);
    }
    closedir(d);
    std::sort(out.begin(), out.end());
    return out;
}

extern "C" {

int pcConfigureLogging(int enable, const char* logFile)
{
    {
        std::lock_guard<std::mutex> g(log_lock);
        if (enable && (!logFile || !*logFile)) return LS_ILLEGAL_ARGUMENT;
        log_on = enable != 0;
        if (logFile) log_file = logFile;
    }
    pens_log("logging on");
    return LS_OK;
}

// Starts the service: the pens attached now are known, later changes are events.
int pcLibraryInit()
{
    std::lock_guard<std::mutex> g(ev_lock);
    if (!started.exchange(true)) {
        std::vector<std::string> v = pens_attached();
        known->insert(v.begin(), v.end());
        std::thread(watch).detach();
    }
    pens_log("library started, %d pens attached", (int)known->size());
    return LS_OK;
}

// A null callback stops the events.
int pcRegisterEventCallback(PenEventCallback callback, void* userData, int regEventBitMask)
{
    std::lock_guard<std::mutex> g(ev_lock);
    ev_callback = callback, ev_user = userData, ev_mask = regEventBitMask;
    pens_log("event callback %s, mask %d", callback ? "registered" : "removed", regEventBitMask);
    return LS_OK;
}

// Looks for attached pens now; those found are the caller's to report, not the watcher's.
int pcFindPulse(int* penCount)
{
    if (!penCount) return LS_ILLEGAL_ARGUMENT;
    std::vector<std::string> v = pens_attached();
    {
        std::lock_guard<std::mutex> g(ev_lock);
        known->insert(v.begin(), v.end());
    }
    for (auto& s : v) pen_handle(s);
    *penCount = (int)v.size();
    pens_log("found %d pens", *penCount);
    return LS_OK;
}

// An install signed with a certificate is refused: no certificate is ever valid here. An empty
// identifier and signature install the package unsigned.
int pcInstallPenlet(int penHandle, int serviceHandle, const char* penletPath, const char* certIdentifier,
                    const char* certSignature, unsigned timeoutMs, ProgressCallback callback, void* userData)
{
    std::string pen = pen_folder(penHandle);
    if (pen.empty()) return LS_PEN_NOTFOUND;
    if (!penletPath || !*penletPath) return LS_ILLEGAL_ARGUMENT;
    if ((certIdentifier && *certIdentifier) || (certSignature && *certSignature)) {
        pens_log("install of %s refused: certificate %s not valid", penletPath, certIdentifier ? certIdentifier : "");
        return LS_DATA_INVALID;
    }
    FILE* in = fopen(penletPath, "rb");
    struct stat st;
    if (!in || fstat(fileno(in), &st) != 0 || !S_ISREG(st.st_mode)) {
        if (in) fclose(in);
        pens_log("install of %s: file cannot be read", penletPath);
        return LS_FILE_OPEN_ERROR;
    }
    std::string name = penletPath, dir = pen + "/packages";
    name = name.substr(name.find_last_of("/\\") + 1);
    mkdir(dir.c_str(), 0777);
    FILE* out = fopen((dir + "/" + name).c_str(), "wb");
    if (!out) { fclose(in); return LS_IO_ERROR; }
    char buf[65536];
    uint64_t done = 0;
    size_t n;
    bool ok = true;
    while (ok && (n = fread(buf, 1, sizeof buf, in)) > 0) {
        ok = fwrite(buf, 1, n, out) == n;
        done += n;
        if (callback) callback(penHandle, (uint64_t)st.st_size, done, userData);
    }
    ok = ok && !ferror(in);
    fclose(in);
    ok = fclose(out) == 0 && ok;
    pens_log("install of %s on %s: %s", name.c_str(), pen_serial(penHandle).c_str(), ok ? "done" : "failed");
    return ok ? LS_OK : LS_IO_ERROR;
}

int pcGetPenletCount(int penHandle, int* penletCount)
{
    std::string pen = pen_folder(penHandle);
    if (pen.empty()) return LS_PEN_NOTFOUND;
    if (!penletCount) return LS_ILLEGAL_ARGUMENT;
    *penletCount = (int)packages(pen).size();
    return LS_OK;
}

// Name is the file name without its extension; Path is where the file is on the pen.
int pcGetPenletItem(int penHandle, int packageIndex, PackageInfo* info)
{
    std::string pen = pen_folder(penHandle);
    if (pen.empty()) return LS_PEN_NOTFOUND;
    std::vector<std::string> list = packages(pen);
    if (!info || packageIndex < 0 || packageIndex >= (int)list.size()) return LS_ILLEGAL_ARGUMENT;
    const std::string& file = list[packageIndex];
    *info = PackageInfo();
    copy_text(info->name, sizeof info->name, file.substr(0, file.find_last_of('.')));
    copy_text(info->path, sizeof info->path, "packages/" + file);
    return LS_OK;
}

}
