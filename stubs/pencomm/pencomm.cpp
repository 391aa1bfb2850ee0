// Stand-in for PenCommSdk.dll (the maker's pen service, not to be had here): connections, pen
// state, the pen's readings and firmware update, the pen utilities, and the registrations of
// applications and packages. Written from PenAPI.cs and its callers (ApplicationManagement,
// PenConnection, PenUtil, PenInfo). Pens are the folders of pens.h. A pen's folder holds:
//   pen.txt      its readings, key=value lines: type, battery.voltage, battery.level,
//                battery.temperature, memory.total (bytes; else the size of the disk that holds
//                the folder), software.rev, software.branch, software.svnrev, software.modified,
//                bootloader.svnrev
//   firmware.dfu the firmware last downloaded (key=value lines like pen.txt, merged into it)
//   packages/    installed packages (events.cpp), userdata/ the user's data, debug.log its debug RAM
// Registrations (apps, packages, auto-launch) are kept in memory while the library is loaded.
#include <cstdint>
#include <cstdio>
#include <ctime>
#include <filesystem>
#include <fstream>
#include <sys/statvfs.h>
#include <unistd.h>
#include "pens.h"

namespace fs = std::filesystem;

enum { PenStateNormal = 1, PenStateDfu = 3, PenStateRemoved = 6 };

typedef int (*RealtimeDebugCallback)(int penHandle, const char* buffer, int size, void* userData);

// The records of PenAPI.cs, field for field.
struct RegAppInfo { char guid[48], description[256], version[32], path[260]; int autoStart; char autoStartPens[256]; };
struct RegPackageInfo { uint64_t penId; int appHandle; char penletClass[256], name[64], version[16]; };
struct PenBatteryStatus { char voltage[7], level[5], temperature[4]; };
struct PenMemoryStatus { uint64_t penSize, memoryTotal, memoryFree, memorySystem, memoryApplication, memoryFiles; };
struct PenVersionInfo { char softwareRev[32], softwareSvnBranch[32], softwareSvnRev[32], softwareModified[32], bootloaderSvnRev[32]; };
struct PenTypeInfo { int type; };

typedef int (*RegAppCallback)(int appHandle, RegAppInfo* info, void* userData);
typedef int (*RegPenletCallback)(int packageHandle, RegPackageInfo* info, void* userData);

struct App { RegAppInfo info; void* dataCallback; void* dataUser; };
// Where a pen's new debug lines go until the connection that asked for them closes.
struct DebugSink { int pen, service; std::string file; bool filterJava; RealtimeDebugCallback callback; void* user; };

static std::mutex lk;
static std::map<int, App> apps;
static std::map<int, RegPackageInfo> packages;
static std::map<int, int> services, states;   // service -> pen, pen -> state while not normal
static std::vector<DebugSink> sinks;
static int nextApp = 1, nextPackage = 1, nextService = 1, autoLaunch;

static std::map<std::string, std::string> read_keys(const std::string& file)
{
    std::map<std::string, std::string> keys;
    std::ifstream in(file);
    for (std::string line; std::getline(in, line);) {
        if (!line.empty() && line.back() == '\r') line.pop_back();
        size_t eq = line.find('=');
        if (eq != std::string::npos) keys[line.substr(0, eq)] = line.substr(eq + 1);
    }
    return keys;
}

// A service handle that is 0 (none, where allowed) or open on this pen.
static bool service_ok(int pen, int service, bool required)
{
    std::lock_guard<std::mutex> g(lk);
    auto it = services.find(service);
    return it != services.end() ? it->second == pen : !service && !required;
}

static bool wanted(const DebugSink& s, const std::string& line)
{
    return !s.filterJava || line.compare(0, 5, "java:") == 0;
}

// Gives a debug line to a sink; false when the sink is done with (a callback answered non-zero).
static bool deliver(const DebugSink& s, const std::string& line)
{
    if (!wanted(s, line)) return true;
    if (s.callback) return s.callback(s.pen, line.c_str(), (int)line.size(), s.user) == 0;
    std::ofstream(s.file, std::ios::app) << line << '\n';
    return true;
}

// The pen writes a line into its debug RAM; realtime debug sinks of the pen get it too.
static void debug_line(int pen, const std::string& folder, const std::string& text)
{
    std::string line = "system: " + text;
    std::ofstream(folder + "/debug.log", std::ios::app) << line << '\n';
    std::vector<DebugSink> mine;
    {
        std::lock_guard<std::mutex> g(lk);
        for (auto& s : sinks) if (s.pen == pen) mine.push_back(s);
    }
    for (auto& s : mine)
        if (!deliver(s, line)) {
            std::lock_guard<std::mutex> g(lk);
            for (size_t i = 0; i < sinks.size(); i++)
                if (sinks[i].pen == s.pen && sinks[i].service == s.service && sinks[i].callback == s.callback) sinks.erase(sinks.begin() + i--);
        }
}

// Closes a connection and ends the debug sinks that it opened.
static void close_service(int service)
{
    services.erase(service);
    for (size_t i = 0; i < sinks.size(); i++)
        if (sinks[i].service == service) sinks.erase(sinks.begin() + i--);
}

static uint64_t disk_usage(const fs::path& p)
{
    std::error_code e;
    if (fs::is_regular_file(p, e)) return fs::file_size(p, e);
    uint64_t n = 0;
    if (fs::is_directory(p, e))
        for (auto& f : fs::recursive_directory_iterator(p, e))
            if (f.is_regular_file(e)) n += f.file_size(e);
    return n;
}

static int pen_state(int pen)
{
    std::lock_guard<std::mutex> g(lk);
    return pen_folder(pen).empty() ? PenStateRemoved : states.count(pen) ? states[pen] : PenStateNormal;
}

static const char* const state_texts[] = { "Unknown", "Normal", "DFU detach", "DFU", "DFU download", "Pending removal", "Removed" };

static const std::map<int, const char*> response_texts = {
    {0, "OK"}, {1, "End of file"}, {-1, "Out of memory"}, {-2, "Parse error"}, {-3, "Device error"},
    {-4, "Illegal argument"}, {-5, "File cannot be opened"}, {-6, "Data invalid"}, {-7, "I/O error"},
    {-8, "IOCTL error"}, {-9, "IOCTL response error"}, {-100, "Pen locked"}, {-101, "Pen pending removal"},
    {-102, "Pen not found"}, {-103, "Pen state invalid"}, {-104, "Pen service invalid"}, {-105, "Pen out of space"},
    {-204, "DFU state invalid"}, {-205, "DFU status invalid"}, {-206, "DFU file invalid"}, {-305, "Pipe open error"},
    {-306, "Pipe maximum reached"}, {-307, "Pipe timeout"}, {-308, "Pipe I/O error"}, {-309, "Pipe response error"},
    {-400, "Service unavailable"}, {-401, "Service unknown command"}, {-1001, "OBEX connect error"},
    {-1002, "OBEX out of memory"}, {-1003, "OBEX transfer aborted"}, {-1004, "OBEX memory error"},
    {-1005, "OBEX service error"}, {-1006, "OBEX not found"}, {-1007, "OBEX conflict"}, {-1008, "OBEX internal error"},
    {-1009, "OBEX bad request"}, {-1010, "OBEX database locked"}, {-1998, "OBEX other error"},
    {-1999, "OBEX undefined"}, {-2000, "OBEX query too long"}, {-8001, "Driver error (CDC)"},
    {-8002, "Driver error (vendor)"}, {-9999, "Unexpected error"} };

extern "C" {

// ---- Pens and connections ----

int pcGetPenCount() { return (int)pens_attached().size(); }

int pcGetPenHandles(int* penHandles, int arraySize)
{
    int n = 0;
    for (auto& s : pens_attached())
        if (penHandles && n < arraySize) penHandles[n++] = pen_handle(s);
    return n;
}

int pcGetPenStateText(int penState, char* text, int stateLen)
{
    if (penState < 0 || penState > PenStateRemoved || !text) return LS_ILLEGAL_ARGUMENT;
    copy_text(text, stateLen, state_texts[penState]);
    return LS_OK;
}

// A pen whose handle was given out but whose folder went is Removed.
int pcGetPenState(int penHandle, int* penState, char* text, int stateLen)
{
    if (pen_serial(penHandle).empty()) return LS_PEN_NOTFOUND;
    if (!penState) return LS_ILLEGAL_ARGUMENT;
    *penState = pen_state(penHandle);
    if (text) copy_text(text, stateLen, state_texts[*penState]);
    return LS_OK;
}

// The connection opens at once; the timeout is never reached.
int pcStartObex(int* serviceHandle, int penHandle, unsigned timeoutMs)
{
    if (!serviceHandle) return LS_ILLEGAL_ARGUMENT;
    if (pen_folder(penHandle).empty()) return LS_PEN_NOTFOUND;
    if (pen_state(penHandle) != PenStateNormal) return LS_PEN_STATE_INVALID;
    std::lock_guard<std::mutex> g(lk);
    services[*serviceHandle = nextService++] = penHandle;
    return LS_OK;
}

int pcStopObex(int serviceHandle)
{
    std::lock_guard<std::mutex> g(lk);
    if (!services.count(serviceHandle)) return LS_PEN_SERVICE_INVALID;
    close_service(serviceHandle);
    return LS_OK;
}

// Transfers here end within their call, so none is outstanding: aborting closes the connection.
int pcAbort(int serviceHandle) { return pcStopObex(serviceHandle); }

// ---- The pen's readings ----

int pcGetPenId(int penHandle, uint64_t* penId, int serviceHandle, char* penSerial, int penSerialLen)
{
    std::string serial = pen_serial(penHandle);
    if (pen_folder(penHandle).empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, false)) return LS_PEN_SERVICE_INVALID;
    if (!penId || (penSerial && penSerialLen <= (int)serial.size())) return LS_ILLEGAL_ARGUMENT;
    pen_serial_to_id(serial.c_str(), penId);
    copy_text(penSerial, penSerialLen, serial);
    return LS_OK;
}

int pcGetPenType(int penHandle, PenTypeInfo* penType, char* penTypeStr, int penTypeStrLen)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!penType) return LS_ILLEGAL_ARGUMENT;
    std::string type = read_keys(folder + "/pen.txt")["type"];
    penType->type = type == "Pulse" ? 1 : type == "Titanium Pulse" ? 2 : type == "Echo" ? 3 : type == "Emulator" ? 0xFFFF : 0;
    copy_text(penTypeStr, penTypeStrLen, type);
    return LS_OK;
}

int pcGetBatteryStatus(int penHandle, PenBatteryStatus* battery)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!battery) return LS_ILLEGAL_ARGUMENT;
    auto keys = read_keys(folder + "/pen.txt");
    copy_text(battery->voltage, sizeof battery->voltage, keys["battery.voltage"]);
    copy_text(battery->level, sizeof battery->level, keys["battery.level"]);
    copy_text(battery->temperature, sizeof battery->temperature, keys["battery.temperature"]);
    return LS_OK;
}

int pcGetVersionInfo(int penHandle, PenVersionInfo* v)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!v) return LS_ILLEGAL_ARGUMENT;
    auto keys = read_keys(folder + "/pen.txt");
    copy_text(v->softwareRev, sizeof v->softwareRev, keys["software.rev"]);
    copy_text(v->softwareSvnBranch, sizeof v->softwareSvnBranch, keys["software.branch"]);
    copy_text(v->softwareSvnRev, sizeof v->softwareSvnRev, keys["software.svnrev"]);
    copy_text(v->softwareModified, sizeof v->softwareModified, keys["software.modified"]);
    copy_text(v->bootloaderSvnRev, sizeof v->bootloaderSvnRev, keys["bootloader.svnrev"]);
    return LS_OK;
}

// System: firmware and readings; Application: packages; Files: all the rest of the folder.
int pcGetMemoryStatus(int penHandle, PenMemoryStatus* m, int memoryDataSize, int serviceHandle)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, false)) return LS_PEN_SERVICE_INVALID;
    if (!m || memoryDataSize != (int)sizeof *m) return LS_ILLEGAL_ARGUMENT;
    auto keys = read_keys(folder + "/pen.txt");
    uint64_t all = disk_usage(folder), app = disk_usage(folder + "/packages");
    uint64_t sys = disk_usage(folder + "/firmware.dfu") + disk_usage(folder + "/pen.txt");
    struct statvfs vfs;
    if (keys.count("memory.total")) m->memoryTotal = strtoull(keys["memory.total"].c_str(), nullptr, 10);
    else if (statvfs(folder.c_str(), &vfs) == 0) m->memoryTotal = (uint64_t)vfs.f_blocks * vfs.f_frsize;
    else return LS_IO_ERROR;
    m->memorySystem = sys;
    m->memoryApplication = app;
    m->memoryFiles = all - app - sys;
    m->penSize = m->memoryTotal > sys ? m->memoryTotal - sys : 0;
    m->memoryFree = m->memoryTotal > all ? m->memoryTotal - all : 0;
    return LS_OK;
}

// ---- Firmware update ----

// The pen comes back in DFU mode under the same handle.
int pcDfuDetach(int penHandle, int* newPenHandle, int isDebug)
{
    if (pen_folder(penHandle).empty()) return LS_PEN_NOTFOUND;
    std::lock_guard<std::mutex> g(lk);
    for (auto s = services.begin(); s != services.end();)
        if (s->second == penHandle) close_service((s++)->first); else ++s;
    states[penHandle] = PenStateDfu;
    if (newPenHandle) *newPenHandle = penHandle;
    return LS_OK;
}

// A firmware file is key=value lines and must name its software.rev; its keys go into pen.txt.
int pcDfuDownload(int penHandle, const char* firmwareFile, ProgressCallback callback, void* userData)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (pen_state(penHandle) != PenStateDfu) return LS_DFU_STATE_INVALID;
    std::error_code e;
    if (!firmwareFile || !fs::is_regular_file(firmwareFile, e)) return LS_FILE_OPEN_ERROR;
    auto firmware = read_keys(firmwareFile);
    if (firmware["software.rev"].empty()) return LS_DFU_FILE_INVALID;
    uint64_t size = fs::file_size(firmwareFile, e);
    if (!fs::copy_file(firmwareFile, folder + "/firmware.dfu", fs::copy_options::overwrite_existing, e)) return LS_IO_ERROR;
    if (callback) callback(penHandle, size, size, userData);
    auto keys = read_keys(folder + "/pen.txt");
    for (auto& k : firmware) keys[k.first] = k.second;
    std::ofstream out(folder + "/pen.txt");
    for (auto& k : keys) out << k.first << '=' << k.second << '\n';
    if (!out.flush()) return LS_IO_ERROR;
    {
        std::lock_guard<std::mutex> g(lk);
        states.erase(penHandle);
    }
    debug_line(penHandle, folder, "firmware " + firmware["software.rev"]);
    return LS_OK;
}

// ---- Pen utilities (over an open connection of the pen) ----

int pcPenMasterReset(int penHandle, int serviceHandle)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, true)) return LS_PEN_SERVICE_INVALID;
    debug_line(penHandle, folder, "reset");
    std::lock_guard<std::mutex> g(lk);   // the pen restarts: its connections drop
    for (auto s = services.begin(); s != services.end();)
        if (s->second == penHandle) close_service((s++)->first); else ++s;
    return LS_OK;
}

// getTime writes the pen's clock (ms since 1970) to outputFile; resetLog empties the debug RAM.
int pcPenCommand(int penHandle, int serviceHandle, const char* command, const char* outputFile)
{
    std::string folder = pen_folder(penHandle), cmd = command ? command : "";
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, true)) return LS_PEN_SERVICE_INVALID;
    if (cmd == "masterReset" || cmd == "resetPen") return pcPenMasterReset(penHandle, serviceHandle);
    if (cmd == "resetLog") {
        std::ofstream(folder + "/debug.log", std::ios::trunc);
        return LS_OK;
    }
    if (cmd == "getTime") {
        if (!outputFile || !*outputFile) return LS_ILLEGAL_ARGUMENT;
        timespec t;
        clock_gettime(CLOCK_REALTIME, &t);
        std::ofstream out(outputFile);
        if (!(out << (uint64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000 << '\n')) return LS_FILE_OPEN_ERROR;
    } else if (cmd != "recalibrate" && cmd != "autostart") return LS_SERVICE_UNKNOWN_CMD;
    debug_line(penHandle, folder, cmd);
    return LS_OK;
}

int pcPenRemoveUserData(int penHandle, int serviceHandle)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, true)) return LS_PEN_SERVICE_INVALID;
    std::error_code e;
    fs::remove_all(folder + "/userdata", e);
    if (e) return LS_IO_ERROR;
    debug_line(penHandle, folder, "user data removed");
    return LS_OK;
}

int pcPenFlushFS(int penHandle, int serviceHandle)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, true)) return LS_PEN_SERVICE_INVALID;
    sync();
    debug_line(penHandle, folder, "file system flushed");
    return LS_OK;
}

// The debug RAM's lines, only those of Java ("java: ...") when filterJava; with numbers when numbered.
static int write_debug(int penHandle, int serviceHandle, const char* debugFile, bool filterJava, bool numbered)
{
    std::string folder = pen_folder(penHandle);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(penHandle, serviceHandle, true)) return LS_PEN_SERVICE_INVALID;
    if (!debugFile || !*debugFile) return LS_ILLEGAL_ARGUMENT;
    std::ifstream in(folder + "/debug.log");
    std::ofstream out(debugFile);
    if (!out) return LS_FILE_OPEN_ERROR;
    int n = 0;
    for (std::string line; std::getline(in, line);)
        if (!filterJava || line.compare(0, 5, "java:") == 0) {
            if (numbered) out << ++n << ' ';
            out << line << '\n';
        }
    return out.flush() ? LS_OK : LS_IO_ERROR;
}

int pcGetDebugRam(int penHandle, int serviceHandle, const char* debugFile, int filterJava)
{
    return write_debug(penHandle, serviceHandle, debugFile, filterJava, false);
}

int pcGetDebugRamList(int penHandle, int serviceHandle, const char* debugFile)
{
    return write_debug(penHandle, serviceHandle, debugFile, false, true);
}

// Gives the debug RAM now, then each new line until the connection closes.
static int realtime(DebugSink s)
{
    std::string folder = pen_folder(s.pen);
    if (folder.empty()) return LS_PEN_NOTFOUND;
    if (!service_ok(s.pen, s.service, true)) return LS_PEN_SERVICE_INVALID;
    if (!s.callback && !std::ofstream(s.file)) return LS_FILE_OPEN_ERROR;
    std::ifstream in(folder + "/debug.log");
    for (std::string line; std::getline(in, line);)
        if (!deliver(s, line)) return LS_OK;
    std::lock_guard<std::mutex> g(lk);
    sinks.push_back(s);
    return LS_OK;
}

int pcGetRealtimeDebug(int penHandle, int serviceHandle, const char* debugFile, int filterJava)
{
    if (!debugFile || !*debugFile) return LS_ILLEGAL_ARGUMENT;
    return realtime({penHandle, serviceHandle, debugFile, filterJava != 0, nullptr, nullptr});
}

int pcRealtimeDebug(int penHandle, int serviceHandle, RealtimeDebugCallback debugCallback, void* userData)
{
    if (!debugCallback) return LS_ILLEGAL_ARGUMENT;
    return realtime({penHandle, serviceHandle, "", false, debugCallback, userData});
}

int pcLogEvent(const char* eventCategory, const char* eventText)
{
    if (!eventText) return LS_ILLEGAL_ARGUMENT;
    pens_log("event %s: %s", eventCategory ? eventCategory : "", eventText);
    return LS_OK;
}

int pcGetResponseText(int responseCode, char* respBuf, int respBufLen)
{
    auto it = response_texts.find(responseCode);
    if (it == response_texts.end() || !respBuf) return LS_ILLEGAL_ARGUMENT;
    copy_text(respBuf, respBufLen, it->second);
    return LS_OK;
}

// ---- Applications and packages ----

int pcRegisterApp(int* appHandle, RegAppInfo* info)
{
    if (!appHandle || !info) return LS_ILLEGAL_ARGUMENT;
    std::lock_guard<std::mutex> g(lk);
    apps[*appHandle = nextApp++] = App{*info, nullptr, nullptr};
    return LS_OK;
}

int pcUnRegisterApp(int appHandle)
{
    std::lock_guard<std::mutex> g(lk);
    return apps.erase(appHandle) ? LS_OK : LS_ILLEGAL_ARGUMENT;
}

int pcGetRegisteredApp(int appHandle, RegAppInfo* info)
{
    std::lock_guard<std::mutex> g(lk);
    if (!info || !apps.count(appHandle)) return LS_ILLEGAL_ARGUMENT;
    *info = apps[appHandle].info;
    return LS_OK;
}

int pcSetRegisteredApp(int appHandle, RegAppInfo* info)
{
    std::lock_guard<std::mutex> g(lk);
    if (!info || !apps.count(appHandle)) return LS_ILLEGAL_ARGUMENT;
    apps[appHandle].info = *info;
    return LS_OK;
}

int pcSetAutoStartPens(int appHandle, const char* penTypes)
{
    std::lock_guard<std::mutex> g(lk);
    if (!apps.count(appHandle)) return LS_ILLEGAL_ARGUMENT;
    copy_text(apps[appHandle].info.autoStartPens, sizeof apps[appHandle].info.autoStartPens, penTypes ? penTypes : "");
    return LS_OK;
}

int pcRegisterDataCallback(int appHandle, void* dataCallback, void* userData)
{
    std::lock_guard<std::mutex> g(lk);
    if (!apps.count(appHandle)) return LS_ILLEGAL_ARGUMENT;
    apps[appHandle].dataCallback = dataCallback;
    apps[appHandle].dataUser = userData;
    return LS_OK;
}

// Listing callbacks answer 0 to go on (as ApplicationManagement's do).
int pcListRegisteredApps(RegAppCallback callback, void* userData)
{
    if (!callback) return LS_ILLEGAL_ARGUMENT;
    std::map<int, App> list;
    {
        std::lock_guard<std::mutex> g(lk);
        list = apps;
    }
    for (auto& a : list)
        if (callback(a.first, &a.second.info, userData) != 0) break;
    return LS_OK;
}

int pcRegisterPenlet(int* packageHandle, RegPackageInfo* info)
{
    std::lock_guard<std::mutex> g(lk);
    if (!packageHandle || !info || !apps.count(info->appHandle)) return LS_ILLEGAL_ARGUMENT;
    packages[*packageHandle = nextPackage++] = *info;
    return LS_OK;
}

int pcUnRegisterPenlet(int packageHandle)
{
    std::lock_guard<std::mutex> g(lk);
    return packages.erase(packageHandle) ? LS_OK : LS_ILLEGAL_ARGUMENT;
}

int pcGetRegisteredPenlet(int packageHandle, RegPackageInfo* info)
{
    std::lock_guard<std::mutex> g(lk);
    if (!info || !packages.count(packageHandle)) return LS_ILLEGAL_ARGUMENT;
    *info = packages[packageHandle];
    return LS_OK;
}

// The packages that the application registered for the pen.
int pcListRegisteredPenlets(int appHandle, uint64_t penId, RegPenletCallback callback, void* userData)
{
    std::map<int, RegPackageInfo> list;
    {
        std::lock_guard<std::mutex> g(lk);
        if (!callback || !apps.count(appHandle)) return LS_ILLEGAL_ARGUMENT;
        for (auto& p : packages)
            if (p.second.appHandle == appHandle && p.second.penId == penId) list.insert(p);
    }
    for (auto& p : list)
        if (callback(p.first, &p.second, userData) != 0) break;
    return LS_OK;
}

int pcSetAutoLaunch(int on)
{
    std::lock_guard<std::mutex> g(lk);
    autoLaunch = on != 0;
    return LS_OK;
}

int pcGetAutoLaunch(int* on)
{
    std::lock_guard<std::mutex> g(lk);
    if (!on) return LS_ILLEGAL_ARGUMENT;
    *on = autoLaunch;
    return LS_OK;
}

}
