// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not
// to be had here): page addresses and pen ids. Written from PageAddress.cs and PenId
// (AFPDocument.cs) alone. A page address packs series (bits 52-63), segment (40-51),
// shelf (24-39), book (12-23) and page (0-11); its text form is
// "series.segment.shelf.book.page". Arithmetic counts pages through the packed fields,
// so adding past the last page of a book goes on in the next book.
#include <cstdint>
#include <cstdio>
#include "../penserial.h"

static const int bits[5] = {12, 12, 16, 12, 12};   // series, segment, shelf, book, page
static const int pos[5] = {52, 40, 24, 12, 0};

extern "C" {

// The permission is carried in the series: permission p is granted when bit p of the series is set.
bool paCheckPermission(uint64_t pa, int permission)
{
    if (permission < 0 || permission >= 12) return 0;
    return (pa >> (pos[0] + permission)) & 1;
}

// The pages below the series are one linear count: segment, shelf, book and page are its digits.
int paSubtract(uint64_t stop, uint64_t start)
{
    const uint64_t below = (1ULL << pos[0]) - 1;
    return (int)((int64_t)(stop & below) - (int64_t)(start & below));
}

uint64_t paAdd(uint64_t pa, int offset)
{
    const uint64_t below = (1ULL << pos[0]) - 1;
    return (pa & ~below) | (((pa & below) + (int64_t)offset) & below);
}

void paSerializePA(char* out, uint64_t pa)
{
    unsigned long long f[5];
    for (int i = 0; i < 5; i++) f[i] = (pa >> pos[i]) & ((1ULL << bits[i]) - 1);
    sprintf(out, "%llu.%llu.%llu.%llu.%llu", f[0], f[1], f[2], f[3], f[4]);
}

bool paDeserializePA(const char* in, uint64_t* pa)
{
    unsigned long long f[5];
    int n = 0;
    if (!in || sscanf(in, "%llu.%llu.%llu.%llu.%llu%n", &f[0], &f[1], &f[2], &f[3], &f[4], &n) != 5 || in[n]) return 0;
    uint64_t v = 0;
    for (int i = 0; i < 5; i++) {
        if (f[i] >= (1ULL << bits[i])) return 0;
        v |= (uint64_t)f[i] << pos[i];
    }
    *pa = v;
    return 1;
}

int penSerialToId(const char* serial, uint64_t* id)
{
    *id = 0;
    return pen_serial_to_id(serial, id) ? 0 : -1;
}

int penIdToSerial(uint64_t id, char* serial, int size)
{
    return pen_id_to_serial(id, serial, size) ? 0 : -1;
}

}
