// Stand-in for afpprint_win32_dyn_2.5.0.0_20.dll (the maker's AFP print engine, not to be
// had here), written from PrinterList.cs alone.
// Printers: the environment setting QUABENOR_PRINTERS names them, a comma-separated list;
// without it there are none. The stand-in cannot talk to a printer, so it cannot tell what a
// printer supports. Printing needs pattern licences, and no licence is ever valid here:
// Print, PrintSpecified and the Postscript/PDF/EPS generators answer LicenseNotFound when
// no licence is given and InvalidLicense otherwise.
#include <cstdlib>
#include <cstring>
#include "printers.h"

enum { LicenseNotFound = -15, InvalidLicense = -16, UnableToGetPrinters = -26, PrinterCommunicationFailed = -41 };

static std::vector<std::string> printers()
{
    std::vector<std::string> names;
    const char* env = getenv("QUABENOR_PRINTERS");
    std::string all = env ? env : "", name;
    for (size_t at = 0; at <= all.size(); at++)
        if (at == all.size() || all[at] == ',') {
            if (!name.empty()) names.push_back(name);
            name.clear();
        } else name += all[at];
    return names;
}

static bool ask_printer(int index, int* error)
{
    *error = index >= 0 && index < (int)printers().size() ? PrinterCommunicationFailed : UnableToGetPrinters;
    return false;
}

static int licensed(void** licenses, int count)
{
    return count <= 0 || !licenses || !licenses[0] ? LicenseNotFound : InvalidLicense;
}

extern "C" {

void* afdPrinterListCreate() { return new AfdPrinterList{printers()}; }

void afdPrinterListDestroy(void** list)
{
    delete (AfdPrinterList*)*list;
    *list = nullptr;
}

int afdPrintGetNumberofPrinters(void* list) { return list ? (int)((AfdPrinterList*)list)->names.size() : UnableToGetPrinters; }
int afdPrintGetDefaultPrinter(void* list) { return afdPrintGetNumberofPrinters(list) > 0 ? 0 : UnableToGetPrinters; }

const char* afdPrintGetNameReference(void* list, int index)
{
    auto l = (AfdPrinterList*)list;
    return l && index >= 0 && index < (int)l->names.size() ? l->names[index].c_str() : nullptr;
}

int afdPrintIsQualified(void* list, int index, const char* settings)
{
    std::string profile;
    return afd_printer_profile(list, index, settings, profile);
}

int afdPrintHasPDLSupport(int pdl, int index, int* error) { return ask_printer(index, error); }

int afdPrintGDIDriverSupportsLSTech(int index, int* version, int* error)
{
    *version = 0;  // NoLsTechSupport
    return ask_printer(index, error);
}

int afdPrint(const char* afd, int copies, int printer, const char* params, void** lic, int n) { return licensed(lic, n); }

int afdPrintSpecified(const char* afd, int p0, int p1, int c0, int c1, int printer, const char* params, void** lic, int n)
{
    return licensed(lic, n);
}

int afdPrintGeneratePostscript(const char* afd, int p0, int p1, int c0, int c1, const char* out, const char* params, void** lic, int n)
{
    return licensed(lic, n);
}

int afdPrintGeneratePDF(const char* afd, int p0, int p1, int c0, int c1, const char* out, const char* params, void** lic, int n)
{
    return licensed(lic, n);
}

int afdPrintGenerateEPS(const char* afd, int page, int copy, const char* out, const char* params, void** lic, int n)
{
    return licensed(lic, n);
}

int afdPrintGetModuleVersion(char* buf, int size)
{
    if (!buf || size <= 10) return 0;
    strcpy(buf, "2.5.0.0_20");
    return 1;
}

}
