// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not
// to be had here): graphics elements (gfxe*), graphics collections and their iterators
// (gfxc*, pt/piLoadGraphicsCollection, ptSaveGraphicsCollection) and unit conversion (met*).
// Written from GfxElement.cs, its kinds (GfxImage, GfxText, GfxBox, ...), GraphicsCollection,
// GfxElementIterator and Metrics.cs alone.
// An element keeps every value it was made or set with. A collection maps graphics ids to
// elements, in id order, and is saved in the stand-in's own text format: a header with the
// version and the resource base path, then one line per element (numbers, and strings as
// LEN:BYTES). Names under the saved base path move to the base path given on load.
// Units: 1 au = 0.0375 mm (A4Width 5600 au = 210 mm), 1 ad = 8 au (a 0.3 mm dot), 1 pt = 1/72 in.
#include "afp.h"
#include <cstdio>
#include <cstdlib>
#include <map>

enum { GRAPHICS, TEXT, IMAGE, BOX, PIDGETBOX, RGBCOLOR, CMYKCOLOR, SCALE, DRAWINGAREA, PATTERN, PIDGET,
       CLEARPATTERN, DOTCODE };
enum { TYPE, AREA, SRCAREA, IMGPAGE, PAGE, COPY, FILL, MSGTYPE, TRANSPOSE, SIZE, ACTTYPE, ACTVAL, NI };
enum { X, Y, W, H, ANGLE, MARGIN, FONTSIZE, RED, GREEN, BLUE, CYAN, MAGENTA, YELLOW, KEY, THICK, NF };
enum { IMAGEFILE, FONT, FONTENC, TEXTS, SCALES, SRCAFD, ENCODING, DATA, NS };

struct GfxElem : AfpObject {
    long long i[NI];
    float f[NF] = {};
    std::string s[NS];
    GfxElem(int type) { for (auto& v : i) v = -1; i[TYPE] = type; }
};

struct GfxColl : AfpObject {
    std::map<long long, GfxElem*> elems;
    ~GfxColl() { for (auto& e : elems) delete e.second; }
};

struct GfxIter : AfpObject {
    GfxColl* c;
    bool started = false;
    long long last = 0;
    GfxIter(GfxColl* c) : c(c) {}
    std::map<long long, GfxElem*>::iterator next() { return started ? c->elems.upper_bound(last) : c->elems.begin(); }
};

// AU in one unit of each of Metrics.cs's unit names.
static double au_per(const std::string& unit)
{
    static const std::map<std::string, double> units = {
        {"mm", 80.0 / 3}, {"cm", 800.0 / 3}, {"in", 2032.0 / 3}, {"pt", 2032.0 / 216}, {"ad", 8}, {"au", 1}};
    auto u = units.find(unit);
    return u == units.end() ? 0 : u->second;
}

// Whole AU, cut off like the paper sizes of Metrics.cs (Letter 11 in = 7450 au); the small
// factor keeps a float input such as 4.2f from falling just below a whole number.
static int to_au(float v, const char* unit) { return (int)(v * au_per(unit) * (1 + 1e-6)); }
static float from_au(int au, const char* unit) { return (float)(au / au_per(unit)); }

static GfxElem* make(int type, float x, float y, float w, float h, long long area)
{
    GfxElem* e = new GfxElem(type);
    e->f[X] = x, e->f[Y] = y, e->f[W] = w, e->f[H] = h;
    e->i[AREA] = area;
    return e;
}

static GfxElem* pattern(int type, float x, float y, long long area, int page, int copy, long long srcArea, float margin)
{
    GfxElem* e = make(type, x, y, 0, 0, area);
    e->i[PAGE] = page, e->i[COPY] = copy, e->i[SRCAREA] = srcArea;
    e->f[MARGIN] = margin;
    return e;
}

// ---- the saved form ----

static std::string folder(std::string base)
{
    while (!base.empty() && base.back() == '/') base.pop_back();
    return base;
}

static void put_str(std::string& out, const std::string& s) { out += " " + std::to_string(s.size()) + ":" + s; }

static std::string save(GfxColl* c, const std::string& base)
{
    std::string out = "gfx 1.1";
    put_str(out, folder(base));
    out += "\n" + std::to_string(c->elems.size()) + "\n";
    char num[32];
    for (auto& p : c->elems) {
        out += std::to_string(p.first);
        for (long long v : p.second->i) out += " " + std::to_string(v);
        for (float v : p.second->f) snprintf(num, sizeof num, " %.9g", v), out += num;
        for (auto& s : p.second->s) put_str(out, s);
        out += "\n";
    }
    return out;
}

struct Reader {
    const std::string& d;
    size_t at = 0;
    bool ok = true;
    const char* cur() { return d.c_str() + at; }
    long long num()
    {
        char* end;
        long long v = strtoll(cur(), &end, 10);
        ok = ok && end != cur();
        at = end - d.c_str();
        return v;
    }
    float flt()
    {
        char* end;
        float v = strtof(cur(), &end);
        ok = ok && end != cur();
        at = end - d.c_str();
        return v;
    }
    std::string str()
    {
        long long n = num();
        if (!ok || n < 0 || at >= d.size() || d[at] != ':' || at + 1 + n > d.size()) return ok = false, "";
        at += 1 + n;
        return d.substr(at - n, n);
    }
};

static GfxColl* load(const std::string& data, const std::string& dir)
{
    std::string base = folder(dir);
    if (data.compare(0, 8, "gfx 1.1 ") != 0) return nullptr;
    Reader r{data, 7};
    std::string saved = r.str();
    long long n = r.num();
    GfxColl* c = new GfxColl;
    for (long long k = 0; k < n && r.ok; k++) {
        long long id = r.num();
        GfxElem* e = new GfxElem(0);
        for (auto& v : e->i) v = r.num();
        for (auto& v : e->f) v = r.flt();
        for (auto& s : e->s) s = r.str();
        for (int m : {IMAGEFILE, SRCAFD})
            if (!saved.empty() && e->s[m].compare(0, saved.size() + 1, saved + "/") == 0)
                e->s[m] = (base.empty() ? "" : base + "/") + e->s[m].substr(saved.size() + 1);
        if (!c->elems.emplace(id, e).second) delete e, r.ok = false;
    }
    if (!r.ok) delete c, c = nullptr;
    return c;
}

static GfxColl* load_page(void* page)
{
    AfpPageInfo info;
    std::string data;
    if (!afp_page_info(page, &info)) return nullptr;
    if (!afp_file_read(page, info.gfxFile, data)) return new GfxColl;  // a page without graphics yet
    return load(data, info.basePath);
}

static int save_page(void* page, void* gc)
{
    AfpPageInfo info;
    GfxColl* c = afp_as<GfxColl>(gc);
    return c && afp_page_info(page, &info) && !info.gfxFile.empty() &&
           afp_file_write(page, info.gfxFile, save(c, info.basePath)) == LS_OK;
}

#define ELEM(h, fail) GfxElem* e = afp_as<GfxElem>(h); if (!e) return fail
#define GETF(name, k) float gfxeGet##name(void* h) { ELEM(h, -1); return e->f[k]; } \
    int gfxeSet##name(void* h, float v) { ELEM(h, 0); e->f[k] = v; return 1; }
#define GETI(name, k, T) int gfxeGet##name(void* h) { ELEM(h, -1); return (int)e->i[k]; } \
    int gfxeSet##name(void* h, T v) { ELEM(h, 0); e->i[k] = v; return 1; }
#define GETS(name, k) int gfxeGet##name(void* h, char* buf, int size) { ELEM(h, 0); return afp_copy(buf, size, e->s[k]); } \
    int gfxeSet##name(void* h, const char* v) { ELEM(h, 0); if (!v) return 0; e->s[k] = v; return 1; }
#define SUPER(name, type) void* gfxeGetSuperFor##name(void* h) { ELEM(h, nullptr); return e->i[TYPE] == type ? e : nullptr; }

extern "C" {

// ---- elements ----

void* gfxeCreateImage(float x, float y, float w, float h, int page, const char* file, long long area)
{
    if (!file) return nullptr;
    GfxElem* e = make(IMAGE, x, y, w, h, area);
    e->i[IMGPAGE] = page;
    e->s[IMAGEFILE] = file;
    return e;
}

void* gfxeCreateText(float x, float y, float angle, const char* font, const char* enc, const char* text, float size, long long area)
{
    if (!font || !enc || !text) return nullptr;
    GfxElem* e = make(TEXT, x, y, 0, 0, area);
    e->f[ANGLE] = angle, e->f[FONTSIZE] = size;
    e->s[FONT] = font, e->s[FONTENC] = enc, e->s[TEXTS] = text;
    return e;
}

void* gfxeCreateBox(float x, float y, float w, float h, float thickness, int fill, long long area)
{
    GfxElem* e = make(BOX, x, y, w, h, area);
    e->f[THICK] = thickness;
    e->i[FILL] = fill;
    return e;
}

void* gfxeCreatePidgetBox(float x, float y, float w, float h, long long area) { return make(PIDGETBOX, x, y, w, h, area); }
void* gfxeCreateDrawingArea(float x, float y, float w, float h, long long area) { return make(DRAWINGAREA, x, y, w, h, area); }
void* gfxeCreateClearPattern(float x, float y, float w, float h, long long area) { return make(CLEARPATTERN, x, y, w, h, area); }

void* gfxeCreateRGBColor(float r, float g, float b)
{
    GfxElem* e = new GfxElem(RGBCOLOR);
    e->f[RED] = r, e->f[GREEN] = g, e->f[BLUE] = b;
    return e;
}

void* gfxeCreateCMYKColor(float c, float m, float y, float k)
{
    GfxElem* e = new GfxElem(CMYKCOLOR);
    e->f[CYAN] = c, e->f[MAGENTA] = m, e->f[YELLOW] = y, e->f[KEY] = k;
    return e;
}

void* gfxeCreateScale(const char* unit)
{
    if (!unit || !au_per(unit)) return nullptr;
    GfxElem* e = new GfxElem(SCALE);
    e->s[SCALES] = unit;
    return e;
}

void* gfxeCreatePattern(float x, float y, long long area, int page, int copy, long long srcArea, float margin)
{
    return pattern(PATTERN, x, y, area, page, copy, srcArea, margin);
}

void* gfxeCreatePidget(float x, float y, long long area, int page, int copy, long long srcArea, const char* afd, float margin)
{
    if (!afd) return nullptr;
    GfxElem* e = pattern(PIDGET, x, y, area, page, copy, srcArea, margin);
    e->s[SRCAFD] = afd;
    return e;
}

void* gfxeCreateDotcode(float x, float y, float w, float h, long long area, unsigned char type, int transpose,
                        const char* encoding, const char* data, int len)
{
    if (!encoding || len < 0 || (len && !data)) return nullptr;
    GfxElem* e = make(DOTCODE, x, y, w, h, area);
    e->i[MSGTYPE] = type, e->i[TRANSPOSE] = transpose;
    e->s[ENCODING] = encoding;
    e->s[DATA].assign(data ? data : "", len);
    return e;
}

SUPER(Image, IMAGE) SUPER(Text, TEXT) SUPER(Box, BOX) SUPER(PidgetBox, PIDGETBOX) SUPER(RGBColor, RGBCOLOR)
SUPER(CMYKColor, CMYKCOLOR) SUPER(Scale, SCALE) SUPER(DrawingArea, DRAWINGAREA) SUPER(Pattern, PATTERN)
SUPER(Pidget, PIDGET) SUPER(ClearPattern, CLEARPATTERN) SUPER(DotCode, DOTCODE)

void* gfxeCreateCopy(void* h) { ELEM(h, nullptr); return new GfxElem(*e); }

void gfxeDestroy(void** h)
{
    delete afp_as<GfxElem>(*h);
    *h = nullptr;
}

int gfxeGetMemSize(void* h)
{
    ELEM(h, -1);
    size_t n = sizeof *e;
    for (auto& s : e->s) n += s.size();
    return (int)n;
}

int gfxeGetType(void* h) { ELEM(h, -1); return (int)e->i[TYPE]; }
long long gfxeGetAreaId(void* h) { ELEM(h, -1); return e->i[AREA]; }
int gfxeSetAreaId(void* h, long long v) { ELEM(h, 0); e->i[AREA] = v; return 1; }
long long gfxeGetSourceAreaId(void* h) { ELEM(h, -1); return e->i[SRCAREA]; }
int gfxeSetSourceAreaId(void* h, long long v) { ELEM(h, 0); e->i[SRCAREA] = v; return 1; }

GETF(X, X) GETF(Y, Y) GETF(Width, W) GETF(Height, H) GETF(Angle, ANGLE) GETF(Margin, MARGIN)
GETF(FontSize, FONTSIZE) GETF(Red, RED) GETF(Green, GREEN) GETF(Blue, BLUE) GETF(Cyan, CYAN)
GETF(Magenta, MAGENTA) GETF(Yellow, YELLOW) GETF(K, KEY) GETF(Thickness, THICK)
GETI(ImagePage, IMGPAGE, int) GETI(Page, PAGE, int) GETI(Copy, COPY, int) GETI(Fill, FILL, int)
GETI(MessageType, MSGTYPE, unsigned char) GETI(Transpose, TRANSPOSE, int) GETI(Size, SIZE, unsigned char)
GETI(ActionAreaType, ACTTYPE, unsigned char) GETI(ActionAreaValue, ACTVAL, unsigned short)
GETS(ImageFilename, IMAGEFILE) GETS(Font, FONT) GETS(FontEncoding, FONTENC) GETS(Text, TEXTS)
GETS(SourceAFD, SRCAFD) GETS(Encoding, ENCODING)

int gfxeGetScale(void* h, char* buf, int size) { ELEM(h, 0); return afp_copy(buf, size, e->s[SCALES]); }
int gfxeSetScale(void* h, const char* unit)
{
    ELEM(h, 0);
    if (!unit || !au_per(unit)) return 0;
    e->s[SCALES] = unit;
    return 1;
}

int gfxeGetScaleToAu(void* h) { ELEM(h, -1); return e->s[SCALES].empty() ? -1 : to_au(1, e->s[SCALES].c_str()); }

int gfxeGetDataSize(void* h) { ELEM(h, -1); return (int)e->s[DATA].size(); }
int gfxeGetData(void* h, char* buf) { ELEM(h, 0); return afp_copy(buf, (int)e->s[DATA].size() + 1, e->s[DATA]); }  // C# gives gfxeGetDataSize + 1 chars
int gfxeSetData(void* h, const char* data, int len)
{
    ELEM(h, 0);
    if (len < 0 || (len && !data)) return 0;
    e->s[DATA].assign(data ? data : "", len);
    return 1;
}

// ---- collections ----

void* gfxcCreate() { return new GfxColl; }

void* gfxcCreateCopy(void* h)
{
    GfxColl* c = afp_as<GfxColl>(h);
    if (!c) return nullptr;
    GfxColl* copy = new GfxColl;
    for (auto& p : c->elems) copy->elems[p.first] = new GfxElem(*p.second);
    return copy;
}

void gfxcDestroy(void** h)
{
    delete afp_as<GfxColl>(*h);
    *h = nullptr;
}

// The source's elements move into the target (an id in both takes the source's element).
void gfxcMerge(void* target, void** source)
{
    GfxColl *t = afp_as<GfxColl>(target), *s = afp_as<GfxColl>(*source);
    if (!t || !s || t == s) return;
    for (auto& p : s->elems) {
        delete t->elems[p.first];
        t->elems[p.first] = p.second;
    }
    s->elems.clear();
    delete s;
    *source = nullptr;
}

// The collection takes the element: the caller's handle is cleared.
int gfxcAddElement(void* h, void** elem, long long id)
{
    GfxColl* c = afp_as<GfxColl>(h);
    GfxElem* e = afp_as<GfxElem>(*elem);
    if (!c || !e || !c->elems.emplace(id, e).second) return 0;
    *elem = nullptr;
    return 1;
}

// The element leaves the collection and belongs to the caller.
void* gfxcRemoveElement(void* h, long long id)
{
    GfxColl* c = afp_as<GfxColl>(h);
    if (!c) return nullptr;
    auto p = c->elems.find(id);
    if (p == c->elems.end()) return nullptr;
    GfxElem* e = p->second;
    c->elems.erase(p);
    return e;
}

int gfxcGetNumberOfElements(void* h)
{
    GfxColl* c = afp_as<GfxColl>(h);
    return c ? (int)c->elems.size() : LS_NOT_OPEN;
}

void* gfxcLoad(const char* base, void* stream)
{
    std::string data;
    char buf[4096];
    int n;
    while ((n = afp_stream_read(stream, buf, sizeof buf)) > 0) data.append(buf, n);
    return n < 0 ? nullptr : load(data, base ? base : "");
}

int gfxcSave(void* h, const char* base, void* stream)
{
    GfxColl* c = afp_as<GfxColl>(h);
    if (!c) return LS_ILLEGAL_ARGUMENT;
    std::string data = save(c, base ? base : "");
    return afp_stream_write(stream, data.data(), (int)data.size());
}

void* ptLoadGraphicsCollection(void* pt) { return load_page(pt); }
void* piLoadGraphicsCollection(void* pi) { return load_page(pi); }
int ptSaveGraphicsCollection(void* pt, void* gc) { return save_page(pt, gc); }

// ---- iterators: elements in id order ----

void* gfxcElementIteratorCreate(void* h)
{
    GfxColl* c = afp_as<GfxColl>(h);
    return c ? new GfxIter(c) : nullptr;
}

void gfxcElementIteratorDestroy(void** h)
{
    delete afp_as<GfxIter>(*h);
    *h = nullptr;
}

void gfxcIteratorStart(void* h) { if (GfxIter* it = afp_as<GfxIter>(h)) it->started = false; }

int gfxcIteratorEnd(void* h)
{
    GfxIter* it = afp_as<GfxIter>(h);
    return !it || it->next() == it->c->elems.end();
}

void* gfxcIteratorGetNextElement(void* h, long long* id)
{
    GfxIter* it = afp_as<GfxIter>(h);
    if (!it || it->next() == it->c->elems.end()) return nullptr;
    auto p = it->next();
    it->started = true;
    it->last = *id = p->first;
    return p->second;
}

// ---- Metrics ----

int metMM2AU(float v) { return to_au(v, "mm"); }
int metIN2AU(float v) { return to_au(v, "in"); }
int metPT2AU(float v) { return to_au(v, "pt"); }
int metAD2AU(float v) { return to_au(v, "ad"); }
float metAU2MM(int au) { return from_au(au, "mm"); }
float metAU2IN(int au) { return from_au(au, "in"); }
float metAU2PT(int au) { return from_au(au, "pt"); }
float metAU2AD(int au) { return from_au(au, "ad"); }

}
