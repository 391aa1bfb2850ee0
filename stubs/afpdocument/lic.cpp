// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not
// to be had here): pattern licences (lic*, docLoadLicense, docAddLicense*, docRemove*License*),
// key pairs (kp*) and afdGetPrinterProfileName. Written from License.cs, KeyPair.cs,
// LSDocument.cs and PrinterList.cs alone.
// Licence checks stay in force: no licence file is valid here and nothing makes one, so no
// licence object ever exists. Loading and adding licences refuse; a licence call on any other
// handle answers its failure value. A key pair is a plain object holding no key.
#include "doc.h"
#include "../afpprint/printers.h"

static const int InvalidLicenseFile = -1103;  // LSDocument.cs

struct KeyPair : AfpObject {};

#define LIC_BOOL(name, ...) int lic##name(void*, ##__VA_ARGS__) { return 0; }
#define LIC_INT(name, ...) int lic##name(void*, ##__VA_ARGS__) { return LS_ILLEGAL_ARGUMENT; }

extern "C" {

void* docLoadLicense(void* doc, const char* uniqueId) { return nullptr; }
void* licLoad(void* stream) { return nullptr; }
int licConvertToCurrentVersion(void* stream, void** license) { return InvalidLicenseFile; }
int docAddLicense2(void* doc, const char* file, int verifyAndSetGuid, void* kp) { return InvalidLicenseFile; }
int docAddLicense(void* doc, const char* file, int verifyAndSetGuid, void* kp) { return 0; }
int docRemoveLicense(void* doc, const char* uniqueId, int keepRanges) { return 0; }  // the document holds none
int docRemoveAllLicenses(void* doc, int keepRanges) { return afp_as<Doc>(doc) != nullptr; }

void licDestroy(void** license) { *license = nullptr; }
void* licGetRootLicPart(void* license) { return nullptr; }
uint64_t licGetUserId(void*) { return 0; }
uint64_t licGetAFDGUID(void*) { return 0; }
int licGetModuleVersion(void*, char* buf, int size) { return afp_copy(buf, size, "2.5.0.0_20"); }

LIC_BOOL(AskPermission, int, int) LIC_BOOL(PAInLicense, uint64_t) LIC_BOOL(GetUniqueId, char*, int)
LIC_BOOL(GetPermissionName, int, char*, int) LIC_BOOL(GetParentUniqueId, char*, int) LIC_BOOL(GetTypeName, char*, int)
LIC_BOOL(GetName, char*, int) LIC_BOOL(GetOwner, char*, int) LIC_BOOL(GetPermissions, int*, int)
LIC_BOOL(GetPageAddressRange, int, uint64_t*, uint64_t*, int*) LIC_BOOL(GetInfo, char*, int)
LIC_BOOL(GetPatternCategoryName, char*, int) LIC_BOOL(GetVersion, char*, int) LIC_BOOL(GetSignature, unsigned char*, int)
LIC_INT(Verify) LIC_INT(GetTotalNbrOfPagesLeft) LIC_INT(GetPermission, int) LIC_INT(GetNbrOfPermissions)
LIC_INT(GetExpireDate) LIC_INT(GetCreationDate) LIC_INT(GetPageHeight) LIC_INT(GetPageWidth)
LIC_INT(GetSubLicenseLevel) LIC_INT(GetNbrOfPARanges) LIC_INT(GetTotalNbrOfPages) LIC_INT(GetPagesPerBook)

void* kpCreate() { return new KeyPair; }
void kpDestroy(void** kp)
{
    delete afp_as<KeyPair>(*kp);
    *kp = nullptr;
}

// C# gives a buffer of 256 chars.
int afdGetPrinterProfileName(void* printers, int index, char* buf, const char* settings)
{
    std::string profile;
    return afd_printer_profile(printers, index, settings, profile) && afp_copy(buf, 256, profile);
}

}
