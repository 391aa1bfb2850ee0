// The printer list of the afpprint stand-in (afpprint.cpp), also read by afdGetPrinterProfileName,
// which PrinterList.cs imports from the afpdocument stand-in (afpdocument/lic.cpp).
// A settings file names printer profiles, one "printer name=profile name" a line.
#pragma once
#include <fstream>
#include <string>
#include <vector>

struct AfdPrinterList { std::vector<std::string> names; };

inline bool afd_printer_profile(void* list, int index, const char* settings, std::string& profile)
{
    auto l = (AfdPrinterList*)list;
    if (!l || index < 0 || index >= (int)l->names.size() || !settings) return false;
    std::ifstream in(settings);
    std::string line, name = l->names[index] + "=";
    while (std::getline(in, line))
        if (line.compare(0, name.size(), name) == 0) return profile = line.substr(name.size()), true;
    return false;
}
