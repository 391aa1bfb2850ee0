// Pen serial <-> 64-bit pen id, shared by the stand-ins of afpdocument and PenCommSdk.
// The stand-in's own reversible scheme: a serial is "LLL-LLL-LLL-DD" (nine capital
// letters, two digits); its id is the letters read as a base-26 number, times 100,
// plus the digits. Anything else is not a pen serial.
#pragma once
#include <cstdio>
#include <cstring>
#include <cstdint>

static inline bool pen_serial_to_id(const char* s, uint64_t* id)
{
    if (!s || strlen(s) != 14) return false;
    uint64_t v = 0;
    for (int i = 0; i < 11; i++) {
        if (i % 4 == 3) { if (s[i] != '-') return false; continue; }
        if (s[i] < 'A' || s[i] > 'Z') return false;
        v = v * 26 + (s[i] - 'A');
    }
    if (s[11] != '-' || s[12] < '0' || s[12] > '9' || s[13] < '0' || s[13] > '9') return false;
    *id = v * 100 + (s[12] - '0') * 10 + (s[13] - '0');
    return true;
}

static inline bool pen_id_to_serial(uint64_t id, char* out, int size)
{
    uint64_t v = id / 100, max = 1;
    for (int i = 0; i < 9; i++) max *= 26;
    if (v >= max || !out || size < 15) return false;
    char s[15] = "AAA-AAA-AAA-00";
    for (int i = 10; i >= 0; i--) {
        if (i % 4 == 3) continue;
        s[i] = (char)('A' + v % 26);
        v /= 26;
    }
    s[12] = (char)('0' + id % 100 / 10);
    s[13] = (char)('0' + id % 10);
    memcpy(out, s, 15);
    return true;
}
