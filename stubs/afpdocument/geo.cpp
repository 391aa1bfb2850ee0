// Stand-in for afpdocument_win32_dyn_2.5.0.0_20.dll (the maker's AFP document engine, not to
// be had here): shapes, region collections, strokes, stroke collections and streams,
// transactions and transaction lists. Written from Shape.cs, Point.cs, Rectangle.cs,
// Ellipse.cs, Polygon.cs, Polyline.cs, LineSegment.cs, Stroke.cs, Region*.cs, Stroke*.cs,
// Intersect.cs and the transaction classes (AFPDocument.cs, DesktopSDK.cs) alone.
// - A shape is a kind (Shape.Point..Stroke) and vertices (x, y: ushort; f, d: byte). A rectangle
//   and an ellipse keep two corners (left, top) and (right, bottom); other kinds keep their points.
// - Geometry is computed: bounding boxes, areas and centres of mass (shoelace, pi*a*b), translate,
//   scale and transform (10-bit fixed point; refused when a vertex would leave 0..65535), and
//   intersect: outlines are crossed segment by segment (an ellipse as a 64-gon) and a point is
//   tested inside; the Intersect codes say IntInternal1 = the given shape lies inside the region,
//   IntInternal2 = the region lies inside the given shape, IntClip = their outlines meet.
// - A collection maps ids to shapes; in a stroke collection the id of a stroke is its start time.
//   Adding hands the shape over (the caller's pointer is set to 0), removing hands it back.
// - Saved form, one line per shape: "S kind vertextype id n x y f d ...". A collection starts with
//   "AC 1.2 n", a stroke collection with "STC n"; a stroke stream and a transaction file are lines only.
// - A transaction (pen, page address, timestamps low/high, type) is the document file
//   data/<pen id, 16 hex digits>/<page address>/0x<low>-0x<high>.<type>; a filter leaves pen, page or
//   time open and matches type "*" (any) or "*STF" (stf and xtf). Strokes saved for a page and pen
//   without a transaction go into one whose timestamps are the low 32 bits of their first and last
//   times, merged with the strokes already there.
#include "afp.h"
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <map>
#include <strings.h>

extern "C" void paSerializePA(char* out, uint64_t pa);
extern "C" bool paDeserializePA(const char* in, uint64_t* pa);

enum { SH_POINT, SH_LINE, SH_RECT, SH_ELLIPSE, SH_POLYGON, SH_POLYLINE, SH_STROKE, SH_KINDS };
enum { INT_EXTERNAL, INT_INTERNAL1, INT_INTERNAL2, INT_CLIP, INT_UNKNOWN };

struct V { uint16_t x, y; uint8_t f, d; };
struct Shape : AfpObject { int type; uint8_t vtype = 0; std::vector<V> v; };
struct Coll : AfpObject {
    std::map<int64_t, Shape*> shapes;
    ~Coll() { for (auto& s : shapes) delete s.second; }
};
struct CollIter : AfpObject { Coll* c; bool started = false; int64_t last = 0; };

typedef int (*WriteFunc)(const char*, int, void*);
typedef int (*SeekFunc)(int, int, void*);
struct StrokeStream : AfpObject { void* in = nullptr; void* out = nullptr; WriteFunc w = nullptr; SeekFunc s = nullptr; void* user = nullptr; bool seeked = false; };

struct Trans : AfpObject {
    uint64_t pen = 0, page = 0; uint32_t lo = 0, hi = 0; std::string type = "*";
    bool anyPen = false, anyPage = false, anyTime = false;
};
struct TList : AfpObject { void* fc = nullptr; std::vector<Trans*> list; ~TList() { for (auto t : list) delete t; } };
struct TIter : AfpObject { TList* tl; size_t pos = 0; };

// ---------------------------------------------------------------- geometry
struct P { double x, y; };

static uint16_t clamp16(long long v) { return (uint16_t)(v < 0 ? 0 : v > 65535 ? 65535 : v); }
static bool is_area(int type) { return type == SH_RECT || type == SH_ELLIPSE || type == SH_POLYGON; }

static Shape* make(int type, int n) { Shape* s = new Shape; s->type = type; s->v.assign(n < 0 ? 0 : n, V{0, 0, 0, 0}); return s; }
static Shape* make_box(int type, int l, int t, int r, int b)
{
    Shape* s = make(type, 2);
    s->v[0] = V{clamp16(std::min(l, r)), clamp16(std::min(t, b)), 0, 0};
    s->v[1] = V{clamp16(std::max(l, r)), clamp16(std::max(t, b)), 0, 0};
    return s;
}

static bool bbox(const Shape* s, int& l, int& t, int& r, int& b)
{
    if (s->v.empty()) return false;
    l = r = s->v[0].x; t = b = s->v[0].y;
    for (auto& p : s->v) { l = std::min(l, (int)p.x); r = std::max(r, (int)p.x); t = std::min(t, (int)p.y); b = std::max(b, (int)p.y); }
    return true;
}

// The outline of a shape as points; closed for areas.
static std::vector<P> outline(const Shape* s)
{
    std::vector<P> o;
    int l, t, r, b;
    if ((s->type == SH_RECT || s->type == SH_ELLIPSE) && bbox(s, l, t, r, b)) {
        if (s->type == SH_RECT) return {{(double)l, (double)t}, {(double)r, (double)t}, {(double)r, (double)b}, {(double)l, (double)b}};
        for (int i = 0; i < 64; i++) {
            double a = i * M_PI / 32;
            o.push_back({(l + r) / 2.0 + (r - l) / 2.0 * cos(a), (t + b) / 2.0 + (b - t) / 2.0 * sin(a)});
        }
        return o;
    }
    for (auto& p : s->v) o.push_back({(double)p.x, (double)p.y});
    return o;
}

static double area(const Shape* s)
{
    if (!is_area(s->type)) return 0;
    int l, t, r, b;
    if (s->type == SH_ELLIPSE && bbox(s, l, t, r, b)) return M_PI * (r - l) / 2 * (b - t) / 2;
    std::vector<P> o = outline(s);
    double a = 0;
    for (size_t i = 0; i < o.size(); i++) { const P &p = o[i], &q = o[(i + 1) % o.size()]; a += p.x * q.y - q.x * p.y; }
    return fabs(a) / 2;
}

static bool centroid(const Shape* s, P& c)
{
    std::vector<P> o = outline(s);
    if (o.empty()) return false;
    double a = 0, cx = 0, cy = 0, len = 0, lx = 0, ly = 0;
    size_t n = o.size(), segs = is_area(s->type) ? n : n - 1;
    for (size_t i = 0; i < segs; i++) {
        const P &p = o[i], &q = o[(i + 1) % n];
        double cr = p.x * q.y - q.x * p.y, l = hypot(q.x - p.x, q.y - p.y);
        a += cr; cx += (p.x + q.x) * cr; cy += (p.y + q.y) * cr;
        len += l; lx += (p.x + q.x) / 2 * l; ly += (p.y + q.y) / 2 * l;
    }
    if (is_area(s->type) && fabs(a) > 1e-9) c = {cx / (3 * a), cy / (3 * a)};
    else if (len > 1e-9) c = {lx / len, ly / len};
    else { c = {0, 0}; for (auto& p : o) { c.x += p.x / n; c.y += p.y / n; } }
    return true;
}

static bool inside(const Shape* s, P p)
{
    int l, t, r, b;
    if (!is_area(s->type) || !bbox(s, l, t, r, b)) return false;
    if (s->type == SH_RECT) return p.x >= l && p.x <= r && p.y >= t && p.y <= b;
    if (s->type == SH_ELLIPSE) {
        double rx = (r - l) / 2.0, ry = (b - t) / 2.0;
        if (rx <= 0 || ry <= 0) return false;
        double dx = (p.x - (l + r) / 2.0) / rx, dy = (p.y - (t + b) / 2.0) / ry;
        return dx * dx + dy * dy <= 1;
    }
    bool in = false;
    const auto& v = s->v;
    for (size_t i = 0, j = v.size() - 1; i < v.size(); j = i++)
        if ((v[i].y > p.y) != (v[j].y > p.y) && p.x < (double)(v[j].x - v[i].x) * (p.y - v[i].y) / ((double)v[j].y - v[i].y) + v[i].x)
            in = !in;
    return in;
}

static double orient(P a, P b, P c) { return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x); }
static bool on_seg(P a, P b, P c) { return std::min(a.x, b.x) - 1e-9 <= c.x && c.x <= std::max(a.x, b.x) + 1e-9 && std::min(a.y, b.y) - 1e-9 <= c.y && c.y <= std::max(a.y, b.y) + 1e-9; }
static int sgn(double d) { return d > 1e-9 ? 1 : d < -1e-9 ? -1 : 0; }
static bool seg_cross(P a, P b, P c, P d)
{
    int o1 = sgn(orient(a, b, c)), o2 = sgn(orient(a, b, d)), o3 = sgn(orient(c, d, a)), o4 = sgn(orient(c, d, b));
    if (o1 != o2 && o3 != o4) return true;
    return (!o1 && on_seg(a, b, c)) || (!o2 && on_seg(a, b, d)) || (!o3 && on_seg(c, d, a)) || (!o4 && on_seg(c, d, b));
}

static std::vector<std::pair<P, P>> segments(const Shape* s)
{
    std::vector<P> o = outline(s);
    std::vector<std::pair<P, P>> r;
    if (o.size() == 1) r.push_back({o[0], o[0]});
    for (size_t i = 0; i + 1 < o.size(); i++) r.push_back({o[i], o[i + 1]});
    if (is_area(s->type) && o.size() > 2) r.push_back({o.back(), o[0]});
    return r;
}

// Where shape a lies against shape b, as an Intersect code.
static int classify(const Shape* a, const Shape* b)
{
    if (a->v.empty() || b->v.empty()) return INT_UNKNOWN;
    auto sa = segments(a), sb = segments(b);
    for (auto& p : sa)
        for (auto& q : sb)
            if (seg_cross(p.first, p.second, q.first, q.second)) return INT_CLIP;
    if (inside(b, sa[0].first)) return INT_INTERNAL1;
    if (inside(a, sb[0].first)) return INT_INTERNAL2;
    return INT_EXTERNAL;
}

// Moves every vertex by f, or none when one would leave the ushort range.
template <class F> static bool move_all(Shape* s, F f)
{
    std::vector<V> nv = s->v;
    for (auto& p : nv) {
        long long x = p.x, y = p.y;
        f(x, y);
        if (x < 0 || y < 0 || x > 65535 || y > 65535) return false;
        p.x = (uint16_t)x; p.y = (uint16_t)y;
    }
    s->v = nv;
    if ((s->type == SH_RECT || s->type == SH_ELLIPSE) && s->v.size() == 2) {
        V& a = s->v[0]; V& b = s->v[1];
        if (a.x > b.x) std::swap(a.x, b.x);
        if (a.y > b.y) std::swap(a.y, b.y);
    }
    return true;
}
static auto translate_f(int dx, int dy) { return [=](long long& x, long long& y) { x += dx; y += dy; }; }
static auto scale_f(int ox, int oy, int sx, int sy)
{
    return [=](long long& x, long long& y) { x = ox + llround((x - ox) * (double)sx / 1024); y = oy + llround((y - oy) * (double)sy / 1024); };
}
static auto transform_f(int ox, int oy, const int* m)
{
    return [=](long long& x, long long& y) {
        double rx = x - ox, ry = y - oy;
        x = ox + m[0] + llround((m[2] * rx + m[3] * ry) / 1024);
        y = oy + m[1] + llround((m[4] * rx + m[5] * ry) / 1024);
    };
}

// ---------------------------------------------------------------- saved form
static std::string shape_line(const Shape* s, int64_t id)
{
    std::string r = "S " + std::to_string(s->type) + " " + std::to_string(s->vtype) + " " + std::to_string(id) + " " + std::to_string(s->v.size());
    for (auto& p : s->v) r += " " + std::to_string(p.x) + " " + std::to_string(p.y) + " " + std::to_string(p.f) + " " + std::to_string(p.d);
    return r + "\n";
}

static Shape* parse_shape(const std::string& line, int64_t& id)
{
    std::vector<long long> n;
    const char* c = line.c_str();
    if (c[0] != 'S' || c[1] != ' ') return nullptr;
    for (char* e = (char*)(c += 2); *(c += strspn(c, " ")); c = e) {
        n.push_back(strtoll(c, &e, 10));
        if (e == c) return nullptr;
    }
    if (n.size() < 4 || n[0] < 0 || n[0] >= SH_KINDS || n[3] < 0 || n.size() != 4 + 4 * (size_t)n[3]) return nullptr;
    Shape* s = make((int)n[0], (int)n[3]);
    s->vtype = (uint8_t)n[1];
    id = n[2];
    for (long long i = 0; i < n[3]; i++) s->v[i] = V{(uint16_t)n[4 + 4 * i], (uint16_t)n[5 + 4 * i], (uint8_t)n[6 + 4 * i], (uint8_t)n[7 + 4 * i]};
    return s;
}

// Reads lines from a string or, one byte at a time, from an InputStream handle.
struct Reader {
    void* in = nullptr; const std::string* s = nullptr; size_t pos = 0;
    bool line(std::string& out)
    {
        out.clear();
        if (s) {
            if (pos >= s->size()) return false;
            size_t e = s->find('\n', pos);
            if (e == std::string::npos) e = s->size();
            out = s->substr(pos, e - pos);
            pos = e + 1;
            return true;
        }
        char c;
        int got = 0;
        while (afp_stream_read(in, &c, 1) == 1) { got = 1; if (c == '\n') break; out += c; }
        return got;
    }
};

static bool read_shapes(Reader& rd, Coll* c, long count) // count < 0: up to the end
{
    std::string l;
    for (long i = 0; count < 0 || i < count; i++) {
        if (!rd.line(l)) return count < 0;
        int64_t id;
        Shape* s = parse_shape(l, id);
        if (!s) return false;
        if (!c->shapes.emplace(id, s).second) delete s;
    }
    return true;
}

static std::string coll_text(Coll* c, const char* head)
{
    std::string r = head ? std::string(head) + " " + std::to_string(c->shapes.size()) + "\n" : "";
    for (auto& s : c->shapes) r += shape_line(s.second, s.first);
    return r;
}

static int put(void* out, const std::string& d)
{
    int r = afp_stream_write(out, d.data(), (int)d.size());
    return r < 0 ? r : (int)d.size();
}

static Coll* load_coll(Reader& rd, bool strokes)
{
    std::string l;
    char head[8], ver[8];
    long n;
    if (!rd.line(l)) return nullptr;
    if (strokes ? sscanf(l.c_str(), "%7s %ld", head, &n) != 2 || strcmp(head, "STC")
                : sscanf(l.c_str(), "%7s %7s %ld", head, ver, &n) != 3 || strcmp(head, "AC")) return nullptr;
    Coll* c = new Coll;
    if (!read_shapes(rd, c, n)) { delete c; return nullptr; }
    return c;
}

// ---------------------------------------------------------------- transactions in a document
static std::string trans_path(const Trans* t)
{
    char pa[64], name[128];
    paSerializePA(pa, t->page);
    snprintf(name, sizeof name, "data/%016llx/%s/0x%08x-0x%08x.", (unsigned long long)t->pen, pa, t->lo, t->hi);
    return name + t->type;
}

static Trans* parse_path(const std::string& path)
{
    unsigned long long pen;
    char pa[64], type[16];
    unsigned lo, hi;
    int n = 0;
    Trans* t = new Trans;
    if (sscanf(path.c_str(), "data/%16llx/%63[0-9.]/0x%8x-0x%8x.%15[^/]%n", &pen, pa, &lo, &hi, type, &n) != 5 || path[n] || !paDeserializePA(pa, &t->page)) { delete t; return nullptr; }
    t->pen = pen; t->lo = lo; t->hi = hi; t->type = type;
    return t;
}

static bool same_type(const std::string& a, const std::string& b) { return strcasecmp(a.c_str(), b.c_str()) == 0; }
static bool is_stroke_type(const std::string& t) { return same_type(t, "stf") || same_type(t, "xtf"); }

static bool matches(const Trans* f, const Trans* t)
{
    bool type = f->type == "*" || (same_type(f->type, "*STF") ? is_stroke_type(t->type) : same_type(f->type, t->type));
    return type && (f->anyPen || f->pen == t->pen) && (f->anyPage || f->page == t->page) && (f->anyTime || (f->lo == t->lo && f->hi == t->hi));
}
static bool concrete(const Trans* t) { return !t->anyPen && !t->anyPage && !t->anyTime && t->type.find('*') == std::string::npos; }

static Trans* filter(bool anyPen, uint64_t pen, bool anyPage, uint64_t page, const char* type)
{
    Trans* t = new Trans;
    t->anyPen = anyPen; t->pen = pen; t->anyPage = anyPage; t->page = page; t->anyTime = true; t->type = type;
    return t;
}

static TList* load_list(void* fc, const Trans* f)
{
    TList* tl = new TList;
    tl->fc = afp_file_context(fc);
    for (auto& name : afp_file_list(fc, "data")) {
        Trans* t = parse_path(name.compare(0, 5, "data/") ? "data/" + name : name);
        if (t && (!f || matches(f, t))) tl->list.push_back(t);
        else delete t;
    }
    return tl;
}

// Adds the strokes of every stroke transaction of tl that matches (or, with keep false, does not match) f.
static void gather(TList* tl, const Trans* f, bool keep, Coll* c)
{
    for (auto t : tl->list) {
        std::string data;
        if (!is_stroke_type(t->type) || (f && matches(f, t) != keep) || !afp_file_read(tl->fc, trans_path(t), data)) continue;
        Reader rd;
        rd.s = &data;
        read_shapes(rd, c, -1);
    }
}

static Coll* load_strokes(void* owner, const Trans* f)
{
    TList* tl = load_list(owner, f);
    Coll* c = new Coll;
    gather(tl, nullptr, true, c);
    delete tl;
    return c;
}

static bool save_strokes(void* owner, const Trans* t, Coll* sc)
{
    if (!t || !sc || !concrete(t)) return false;
    std::string path = trans_path(t), data;
    Coll all;
    if (afp_file_read(owner, path, data)) { Reader rd; rd.s = &data; read_shapes(rd, &all, -1); }
    for (auto& s : sc->shapes)
        if (!all.shapes.count(s.first)) all.shapes[s.first] = new Shape(*s.second);
    return afp_file_write(owner, path, coll_text(&all, nullptr)) == LS_OK;
}

static bool save_page_strokes(void* owner, uint64_t pa, Coll* sc, uint64_t pen)
{
    if (!sc) return false;
    Trans t;
    t.pen = pen; t.page = pa; t.type = "stf";
    if (!sc->shapes.empty()) { t.lo = (uint32_t)sc->shapes.begin()->first; t.hi = (uint32_t)sc->shapes.rbegin()->first; }
    return save_strokes(owner, &t, sc);
}

static Coll* load_area(void* page)
{
    AfpPageInfo info;
    std::string data;
    if (!afp_page_info(page, &info)) return nullptr;
    if (!afp_file_read(page, info.areaFile, data)) return new Coll; // a page without regions yet
    Reader rd;
    rd.s = &data;
    return load_coll(rd, false);
}

template <class F> static int move_coll(void* p, F f)
{
    Coll* c = afp_as<Coll>(p);
    if (!c) return 0;
    Coll moved;
    for (auto& s : c->shapes) {
        Shape* n = new Shape(*s.second);
        moved.shapes[s.first] = n;
        if (!move_all(n, f)) return 0;
    }
    for (auto& s : c->shapes) *s.second = *moved.shapes[s.first];
    return 1;
}
extern "C" {

// ---------------------------------------------------------------- shapes
void* shpCreatePoint(int x, int y) { Shape* s = make(SH_POINT, 1); s->v[0] = V{clamp16(x), clamp16(y), 0, 0}; return s; }
void* shpCreatePointXYFD(int x, int y, uint8_t f, uint8_t d) { Shape* s = make(SH_POINT, 1); s->v[0] = V{clamp16(x), clamp16(y), f, d}; return s; }
void* shpCreateLineSegment(int x1, int y1, int x2, int y2)
{
    Shape* s = make(SH_LINE, 2);
    s->v[0] = V{clamp16(x1), clamp16(y1), 0, 0};
    s->v[1] = V{clamp16(x2), clamp16(y2), 0, 0};
    return s;
}
void* shpCreateRectangle(int l, int t, int r, int b) { return make_box(SH_RECT, l, t, r, b); }
void* shpCreateEllipse(int l, int t, int r, int b) { return make_box(SH_ELLIPSE, l, t, r, b); }
void* shpCreatePolygon(int n) { return n > 0 ? make(SH_POLYGON, n) : nullptr; }
void* shpCreatePolyline(int n) { return n > 0 ? make(SH_POLYLINE, n) : nullptr; }
void* shpCreateStroke(int n, uint8_t vtype) { if (n < 0) return nullptr; Shape* s = make(SH_STROKE, n); s->vtype = vtype; return s; }
void* shpCreateCopy(void* p) { Shape* s = afp_as<Shape>(p); return s ? new Shape(*s) : nullptr; }
void shpDestroy(void** pp) { if (pp) { delete afp_as<Shape>(*pp); *pp = nullptr; } }

static void* super_of(void* p, int type) { Shape* s = afp_as<Shape>(p); return s && s->type == type ? s : nullptr; }
void* shpGetSuperForPoint(void* p) { return super_of(p, SH_POINT); }
void* shpGetSuperForLine(void* p) { return super_of(p, SH_LINE); }
void* shpGetSuperForRectangle(void* p) { return super_of(p, SH_RECT); }
void* shpGetSuperForEllipse(void* p) { return super_of(p, SH_ELLIPSE); }
void* shpGetSuperForPolygon(void* p) { return super_of(p, SH_POLYGON); }
void* shpGetSuperForPolyline(void* p) { return super_of(p, SH_POLYLINE); }
void* shpGetSuperForStroke(void* p) { return super_of(p, SH_STROKE); }

int shpGetType(void* p) { Shape* s = afp_as<Shape>(p); return s ? s->type : LS_WRONG_TYPE; }
int shpGetNbrVertices(void* p) { Shape* s = afp_as<Shape>(p); return s ? (int)s->v.size() : 0; }
int shpGetMemSize(void* p) { Shape* s = afp_as<Shape>(p); return s ? (int)(sizeof(Shape) + s->v.size() * sizeof(V)) : 0; }
// The number of bytes the shape takes when saved.
int shpGetSize(void* p) { Shape* s = afp_as<Shape>(p); return s ? (int)shape_line(s, 0).size() - 1 : 0; }

static V* vertex(void* p, int i) { Shape* s = afp_as<Shape>(p); return s && i >= 0 && i < (int)s->v.size() ? &s->v[i] : nullptr; }
void shpGetXYFD(void* p, int i, uint16_t* x, uint16_t* y, char* f, uint8_t* d)
{
    V* v = vertex(p, i);
    V z{0, 0, 0, 0};
    if (!v) v = &z;
    if (x) *x = v->x;
    if (y) *y = v->y;
    if (f) *f = (char)v->f;
    if (d) *d = v->d;
}
void shpGetXY(void* p, int i, uint16_t* x, uint16_t* y) { shpGetXYFD(p, i, x, y, nullptr, nullptr); }
void shpGetXYF(void* p, int i, uint16_t* x, uint16_t* y, char* f) { shpGetXYFD(p, i, x, y, f, nullptr); }
void shpSetXY(void* p, int i, uint16_t x, uint16_t y) { if (V* v = vertex(p, i)) { v->x = x; v->y = y; } }
void shpSetXYF(void* p, int i, uint16_t x, uint16_t y, char f) { if (V* v = vertex(p, i)) { v->x = x; v->y = y; v->f = (uint8_t)f; } }
void shpSetXYFD(void* p, int i, uint16_t x, uint16_t y, char f, uint8_t d) { if (V* v = vertex(p, i)) *v = V{x, y, (uint8_t)f, d}; }

static bool editable(Shape* s) { return s && (s->type == SH_LINE || s->type == SH_POLYGON || s->type == SH_POLYLINE || s->type == SH_STROKE); }
int shpAddVertex(void** pp, int i, uint16_t x, uint16_t y)
{
    Shape* s = pp ? afp_as<Shape>(*pp) : nullptr;
    if (!editable(s) || i < 0 || i > (int)s->v.size()) return 0;
    s->v.insert(s->v.begin() + i, V{x, y, 0, 0});
    return 1;
}
int shpRemoveVertex(void** pp, int i)
{
    Shape* s = pp ? afp_as<Shape>(*pp) : nullptr;
    if (!editable(s) || i < 0 || i >= (int)s->v.size()) return 0;
    s->v.erase(s->v.begin() + i);
    return 1;
}

int shpTranslate(void* p, int dx, int dy) { Shape* s = afp_as<Shape>(p); return s && move_all(s, translate_f(dx, dy)); }
int shpScale(void* p, uint16_t ox, uint16_t oy, int sx, int sy) { Shape* s = afp_as<Shape>(p); return s && move_all(s, scale_f(ox, oy, sx, sy)); }
int shpTransform(void* p, uint16_t ox, uint16_t oy, int* m) { Shape* s = afp_as<Shape>(p); return s && m && move_all(s, transform_f(ox, oy, m)); }

// Puts the corners of a rectangle or an ellipse in order (left <= right, top <= bottom).
void shpFixSquare(void* p) { Shape* s = afp_as<Shape>(p); if (s) move_all(s, translate_f(0, 0)); }

// 0 = no intersection, 1 = intersection, -1 = error.
int shpIntersect(void* p1, void* p2)
{
    Shape *a = afp_as<Shape>(p1), *b = afp_as<Shape>(p2);
    if (!a || !b) return -1;
    int c = classify(a, b);
    return c == INT_UNKNOWN ? -1 : c != INT_EXTERNAL;
}

void* shpCreateBoundingBox(void* p)
{
    Shape* s = afp_as<Shape>(p);
    int l, t, r, b;
    return s && bbox(s, l, t, r, b) ? make_box(SH_RECT, l, t, r, b) : nullptr;
}
void shpIncreaseBB(void* p, int x, int y)
{
    Shape* s = afp_as<Shape>(p);
    int l, t, r, b;
    if (!s || !bbox(s, l, t, r, b)) return;
    Shape* n = make_box(SH_RECT, std::min(l, x), std::min(t, y), std::max(r, x), std::max(b, y));
    s->v = n->v;
    delete n;
}
void shpIncreaseBBwithBB(void* p, void* q)
{
    Shape* o = afp_as<Shape>(q);
    int l, t, r, b;
    if (o && bbox(o, l, t, r, b)) { shpIncreaseBB(p, l, t); shpIncreaseBB(p, r, b); }
}
void* shpCreateCenterOfMass(void* p)
{
    Shape* s = afp_as<Shape>(p);
    P c;
    return s && centroid(s, c) ? shpCreatePoint((int)lround(c.x), (int)lround(c.y)) : nullptr;
}

// Transposed as its comment says: x' = y, y' = Ws - x with Ws the right edge of the shape;
// rectangles and ellipses then grow by the margin.
int docUtilCreateTransposedShape(void* p, void* gfx, void* ac, int margin, void** out)
{
    Shape* s = afp_as<Shape>(p);
    int l, t, r, b;
    if (!s || !out || !bbox(s, l, t, r, b)) return 0;
    Shape* n = new Shape(*s);
    for (auto& v : n->v) { uint16_t x = v.x; v.x = v.y; v.y = (uint16_t)(r - x); }
    if ((n->type == SH_RECT || n->type == SH_ELLIPSE) && n->v.size() == 2) {
        move_all(n, translate_f(0, 0));
        n->v[0].x = clamp16(n->v[0].x - margin); n->v[0].y = clamp16(n->v[0].y - margin);
        n->v[1].x = clamp16(n->v[1].x + margin); n->v[1].y = clamp16(n->v[1].y + margin);
    }
    *out = n;
    return 1;
}

int shpSave(void* p, int64_t id, void* out)
{
    Shape* s = afp_as<Shape>(p);
    return s ? put(out, shape_line(s, id)) : LS_WRONG_TYPE;
}
void* shpLoad(int64_t* id, void* in)
{
    Reader rd;
    rd.in = in;
    std::string l;
    *id = 0;
    return rd.line(l) ? parse_shape(l, *id) : nullptr;
}

// ---------------------------------------------------------------- region collections
void* acCreate() { return new Coll; }
void* acCreateCopy(void* p)
{
    Coll* c = afp_as<Coll>(p);
    if (!c) return nullptr;
    Coll* n = new Coll;
    for (auto& s : c->shapes) n->shapes[s.first] = new Shape(*s.second);
    return n;
}
void acDestroy(void** pp) { if (pp) { delete afp_as<Coll>(*pp); *pp = nullptr; } }

// Moves the shapes whose ids the target lacks into it; the source is destroyed.
void acMerge(void* target, void** source)
{
    Coll *t = afp_as<Coll>(target), *s = source ? afp_as<Coll>(*source) : nullptr;
    if (!t || !s || t == s) return;
    for (auto it = s->shapes.begin(); it != s->shapes.end();)
        if (t->shapes.emplace(it->first, it->second).second) it = s->shapes.erase(it);
        else ++it;
    delete s;
    *source = nullptr;
}

int acAddShape(void* p, void** shape, int64_t id)
{
    Coll* c = afp_as<Coll>(p);
    Shape* s = shape ? afp_as<Shape>(*shape) : nullptr;
    if (!c || !s || !c->shapes.emplace(id, s).second) return 0;
    *shape = nullptr;
    return 1;
}
void* acRemoveShape(void* p, int64_t id)
{
    Coll* c = afp_as<Coll>(p);
    if (!c || !c->shapes.count(id)) return nullptr;
    Shape* s = c->shapes[id];
    c->shapes.erase(id);
    return s;
}
void* acGetReferenceToShape(void* p, int64_t id)
{
    Coll* c = afp_as<Coll>(p);
    return c && c->shapes.count(id) ? c->shapes[id] : nullptr;
}
int acGetMemSize(void* p)
{
    Coll* c = afp_as<Coll>(p);
    int n = c ? (int)sizeof(Coll) : 0;
    if (c) for (auto& s : c->shapes) n += shpGetMemSize(s.second);
    return n;
}
int acGetNumberOfShapes(void* p) { Coll* c = afp_as<Coll>(p); return c ? (int)c->shapes.size() : 0; }
int acGetSize(void* p) { return acGetNumberOfShapes(p); }
int64_t acGetMinId(void* p) { Coll* c = afp_as<Coll>(p); return c && !c->shapes.empty() ? c->shapes.begin()->first : 0; }
int64_t acGetMaxId(void* p) { Coll* c = afp_as<Coll>(p); return c && !c->shapes.empty() ? c->shapes.rbegin()->first : 0; }

int acIntersect(void* p, void* shape, int64_t* ids, int* types, int max)
{
    Coll* c = afp_as<Coll>(p);
    Shape* s = afp_as<Shape>(shape);
    if (!c || !s) return LS_ILLEGAL_ARGUMENT;
    int n = 0;
    for (auto it = c->shapes.begin(); it != c->shapes.end() && n < max; ++it) {
        int k = classify(s, it->second);
        if (k == INT_EXTERNAL) continue;
        ids[n] = it->first;
        types[n++] = k;
    }
    return n;
}

int acTranslate(void* p, int dx, int dy) { return move_coll(p, translate_f(dx, dy)); }
int acScale(void* p, uint16_t ox, uint16_t oy, int sx, int sy) { return move_coll(p, scale_f(ox, oy, sx, sy)); }
int acTransform(void* p, uint16_t ox, uint16_t oy, int* m) { return m ? move_coll(p, transform_f(ox, oy, m)) : 0; }

void* acCreateBoundingBox(void* p)
{
    Coll* c = afp_as<Coll>(p);
    Shape* bb = nullptr;
    if (c) for (auto& s : c->shapes) {
        if (!bb) bb = (Shape*)shpCreateBoundingBox(s.second);
        else shpIncreaseBBwithBB(bb, s.second);
    }
    return bb;
}
// The centre of mass of all shapes, each weighted by its area (equally when none has one).
void* acCreateCenterOfMass(void* p)
{
    Coll* c = afp_as<Coll>(p);
    if (!c || c->shapes.empty()) return nullptr;
    double total = 0, x = 0, y = 0, n = 0, mx = 0, my = 0;
    for (auto& s : c->shapes) {
        P q;
        if (!centroid(s.second, q)) continue;
        double a = area(s.second);
        total += a; x += q.x * a; y += q.y * a;
        n++; mx += q.x; my += q.y;
    }
    if (!n) return nullptr;
    return total > 0 ? shpCreatePoint((int)lround(x / total), (int)lround(y / total)) : shpCreatePoint((int)lround(mx / n), (int)lround(my / n));
}
// A stroke through the vertices of the collection's shapes (its points), in id order.
void* acCreateStrokeFromPointCollection(void* p)
{
    Coll* c = afp_as<Coll>(p);
    if (!c || c->shapes.empty()) return nullptr;
    Shape* s = make(SH_STROKE, 0);
    for (auto& q : c->shapes) s->v.insert(s->v.end(), q.second->v.begin(), q.second->v.end());
    return s;
}

int acSave(void* p, void* out) { Coll* c = afp_as<Coll>(p); return c ? put(out, coll_text(c, "AC 1.2")) : LS_WRONG_TYPE; }
void* acLoad(void* in) { Reader rd; rd.in = in; return load_coll(rd, false); }

void* acIteratorCreate(void* p) { Coll* c = afp_as<Coll>(p); if (!c) return nullptr; CollIter* i = new CollIter; i->c = c; return i; }
void acIteratorDestroy(void** pp) { if (pp) { delete afp_as<CollIter>(*pp); *pp = nullptr; } }
void acIteratorStart(void* p) { if (CollIter* i = afp_as<CollIter>(p)) i->started = false; }
static std::map<int64_t, Shape*>::iterator next_of(CollIter* i) { return i->started ? i->c->shapes.upper_bound(i->last) : i->c->shapes.begin(); }
int acIteratorEnd(void* p) { CollIter* i = afp_as<CollIter>(p); return !i || next_of(i) == i->c->shapes.end(); }
void* acIteratorGetNext(void* p, int64_t* id)
{
    CollIter* i = afp_as<CollIter>(p);
    *id = 0;
    if (!i || next_of(i) == i->c->shapes.end()) return nullptr;
    auto it = next_of(i);
    i->started = true;
    i->last = *id = it->first;
    return it->second;
}
// A region handle is the shape as the collection holds it.
int arGetShape(void* region, void** shape)
{
    Shape* s = afp_as<Shape>(region);
    if (!s || !shape) return LS_WRONG_TYPE;
    *shape = s;
    return LS_OK;
}

void* ptLoadAreaCollection(void* pt) { return load_area(pt); }
void* piLoadAreaCollection(void* pi) { return load_area(pi); }
int ptSaveAreaCollection(void* pt, void* ac)
{
    AfpPageInfo info;
    Coll* c = afp_as<Coll>(ac);
    return c && afp_page_info(pt, &info) && !info.areaFile.empty() && afp_file_write(pt, info.areaFile, coll_text(c, "AC 1.2")) == LS_OK;
}
int piSaveAreaCollection(void* pi, void* ac) { return ptSaveAreaCollection(pi, ac); }

// ---------------------------------------------------------------- strokes
void* stcCreate() { return new Coll; }
void stcDestroy(void** pp) { acDestroy(pp); }
void* stcGetSuper(void* p) { return afp_as<Coll>(p); }
int stcAddStroke(void* p, void** stroke, int64_t time) { return acAddShape(p, stroke, time); }
void* stcRemoveStroke(void* p, int64_t time) { return acRemoveShape(p, time); }
int64_t stcGetLowTime(void* p) { return acGetMinId(p); }
int64_t stcGetHighTime(void* p) { return acGetMaxId(p); }
int stcSave(void* p, void* out) { Coll* c = afp_as<Coll>(p); return c ? put(out, coll_text(c, "STC")) : LS_WRONG_TYPE; }
void* stcLoad(void* in) { Reader rd; rd.in = in; return load_coll(rd, true); }
int stcSaveStrokes(void* p, void* out) { Coll* c = afp_as<Coll>(p); return c ? put(out, coll_text(c, nullptr)) : LS_WRONG_TYPE; }
void* stcLoadStrokes(void* in)
{
    Reader rd;
    rd.in = in;
    Coll* c = new Coll;
    if (!read_shapes(rd, c, -1)) { delete c; return nullptr; }
    return c;
}

void* stcIteratorCreate(void* p) { return acIteratorCreate(p); }
void stcIteratorDestroy(void** pp) { acIteratorDestroy(pp); }
void stcIteratorStart(void* p) { acIteratorStart(p); }
int stcIteratorEnd(void* p) { return acIteratorEnd(p); }
void* stcIteratorGetNextStroke(void* p, int64_t* time) { return acIteratorGetNext(p, time); }

void* stcOpenReadStream(void* in) { if (!in) return nullptr; StrokeStream* s = new StrokeStream; s->in = in; return s; }
void* stcOpenWriteStream(void* out) { if (!out) return nullptr; StrokeStream* s = new StrokeStream; s->out = out; return s; }
void* stcOpenWriteStreamAppend(WriteFunc w, void* user, SeekFunc seek)
{
    if (!w) return nullptr;
    StrokeStream* s = new StrokeStream;
    s->w = w; s->s = seek; s->user = user;
    return s;
}
void stcDestroyStream(void** pp) { if (pp) { delete afp_as<StrokeStream>(*pp); *pp = nullptr; } }
int stcSaveStroke(void* p, void* stroke, int64_t time)
{
    StrokeStream* ss = afp_as<StrokeStream>(p);
    Shape* s = afp_as<Shape>(stroke);
    if (!ss || !s) return LS_ILLEGAL_ARGUMENT;
    std::string l = shape_line(s, time);
    if (ss->out) return put(ss->out, l);
    if (!ss->w) return LS_ILLEGAL_MODE;
    if (ss->s && !ss->seeked) { ss->s(0, SEEK_END, ss->user); ss->seeked = true; }
    return ss->w(l.c_str(), (int)l.size(), ss->user);
}
void* stcLoadStroke(void* p, int64_t* time)
{
    StrokeStream* ss = afp_as<StrokeStream>(p);
    *time = 0;
    if (!ss || !ss->in) return nullptr;
    Reader rd;
    rd.in = ss->in;
    std::string l;
    return rd.line(l) ? parse_shape(l, *time) : nullptr;
}

// ---------------------------------------------------------------- transactions
void* tCreate(uint64_t pen, uint64_t page, uint32_t lo, uint32_t hi, const char* type)
{
    Trans* t = new Trans;
    t->pen = pen; t->page = page; t->lo = lo; t->hi = hi; t->type = type ? type : "*";
    return t;
}
void* piCreateTransaction(void* pi, uint64_t pen, uint32_t lo, uint32_t hi, const char* type)
{
    AfpPageInfo info;
    return afp_page_info(pi, &info) ? tCreate(pen, info.pa, lo, hi, type) : nullptr;
}
void* tCreateCopy(void* p) { Trans* t = afp_as<Trans>(p); return t ? new Trans(*t) : nullptr; }
void tDestroy(void** pp) { if (pp) { delete afp_as<Trans>(*pp); *pp = nullptr; } }
void* tCreateFilterAll() { return filter(true, 0, true, 0, "*"); }
void* tCreateFilterAllOnPage(uint64_t page) { return filter(true, 0, false, page, "*"); }
void* tCreateFilterAllOnPageAndPen(uint64_t page, uint64_t pen) { return filter(false, pen, false, page, "*"); }
void* tCreateFilterAllStrokes() { return filter(true, 0, true, 0, "*STF"); }
void* tCreateFilterAllStrokesOnPage(uint64_t page) { return filter(true, 0, false, page, "*STF"); }
void* tCreateFilterAllStrokesOnPageAndPen(uint64_t page, uint64_t pen) { return filter(false, pen, false, page, "*STF"); }

uint64_t tGetPage(void* p) { Trans* t = afp_as<Trans>(p); return t ? t->page : 0; }
uint64_t tGetPenId(void* p) { Trans* t = afp_as<Trans>(p); return t ? t->pen : 0; }
void tGetTimestamps(void* p, uint32_t* lo, uint32_t* hi) { Trans* t = afp_as<Trans>(p); *lo = t ? t->lo : 0; *hi = t ? t->hi : 0; }
void tGetType(void* p, char* buf) { Trans* t = afp_as<Trans>(p); afp_copy(buf, 256, t ? t->type : ""); }
void tSetPage(void* p, uint64_t page) { if (Trans* t = afp_as<Trans>(p)) { t->page = page; t->anyPage = false; } }
void tSetPenId(void* p, uint64_t pen) { if (Trans* t = afp_as<Trans>(p)) { t->pen = pen; t->anyPen = false; } }
void tSetTimestamps(void* p, uint32_t lo, uint32_t hi) { if (Trans* t = afp_as<Trans>(p)) { t->lo = lo; t->hi = hi; t->anyTime = false; } }
void tSetType(void* p, const char* type) { if (Trans* t = afp_as<Trans>(p)) t->type = type ? type : "*"; }
int tGetPathTo(void* p, char* buf)
{
    Trans* t = afp_as<Trans>(p);
    afp_copy(buf, 256, t && concrete(t) ? trans_path(t) : "");
    return t && concrete(t);
}
int tGetPathToTransaction(uint64_t pen, uint64_t page, uint32_t lo, uint32_t hi, const char* type, char* buf)
{
    Trans t;
    t.pen = pen; t.page = page; t.lo = lo; t.hi = hi; t.type = type ? type : "*";
    return tGetPathTo(&t, buf);
}
int tDelete(void* p, void* fc)
{
    Trans* t = afp_as<Trans>(p);
    if (!t) return 0;
    TList* tl = load_list(fc, t);
    bool any = false;
    for (auto x : tl->list) any |= afp_file_remove(fc, trans_path(x));
    delete tl;
    return any;
}
int tSaveStrokes(void* p, void* fc, void* sc) { return save_strokes(fc, afp_as<Trans>(p), afp_as<Coll>(sc)); }
void* tLoadStrokes(void* p, void* fc) { Trans* t = afp_as<Trans>(p); return t ? load_strokes(fc, t) : nullptr; }

int afdSaveStrokes(void* afd, void* sc, void* t) { return save_strokes(afd, afp_as<Trans>(t), afp_as<Coll>(sc)); }
int afdStoreTransaction(void* afd, const char* buf, int len, const char* type, uint64_t pa, uint64_t pen, uint32_t lo, uint32_t hi)
{
    if (!buf || len < 0 || !type) return 0;
    Trans t;
    t.pen = pen; t.page = pa; t.lo = lo; t.hi = hi; t.type = type;
    return concrete(&t) && afp_file_write(afd, trans_path(&t), std::string(buf, len)) == LS_OK;
}
int docSaveStrokes(void* ad, uint64_t pa, void* sc, uint64_t pen) { return save_page_strokes(ad, pa, afp_as<Coll>(sc), pen); }
void* docLoadStrokes(void* ad, uint64_t pa, uint64_t pen)
{
    Trans f;
    f.pen = pen; f.page = pa; f.anyTime = true; f.type = "*STF";
    return load_strokes(ad, &f);
}
int piSaveStrokes(void* pi, void* sc, uint64_t pen)
{
    AfpPageInfo info;
    return afp_page_info(pi, &info) && save_page_strokes(pi, info.pa, afp_as<Coll>(sc), pen);
}
void* piLoadStrokes(void* pi, uint64_t pen)
{
    AfpPageInfo info;
    return afp_page_info(pi, &info) ? docLoadStrokes(pi, info.pa, pen) : nullptr;
}

// ---------------------------------------------------------------- transaction lists
void* tlCreate(void* fc) { TList* tl = new TList; tl->fc = fc; return tl; }
void* tlLoad(void* fc) { return load_list(fc, nullptr); }
void* tlLoadFiltered(void* fc, void* t) { Trans* f = afp_as<Trans>(t); return f ? load_list(fc, f) : nullptr; }
void* tlLoadStroke(void* fc) { Trans f; f.anyPen = f.anyPage = f.anyTime = true; f.type = "*STF"; return load_list(fc, &f); }
void* piCreateTransactionList(void* pi, uint64_t pen)
{
    AfpPageInfo info;
    if (!afp_page_info(pi, &info)) return nullptr;
    Trans f;
    f.pen = pen; f.page = info.pa; f.anyTime = true;
    return load_list(pi, &f);
}
void tlDestroy(void** pp) { if (pp) { delete afp_as<TList>(*pp); *pp = nullptr; } }
void* tlCreateCopyFromFilter(void* p, void* t)
{
    TList* tl = afp_as<TList>(p);
    Trans* f = afp_as<Trans>(t);
    if (!tl || !f) return nullptr;
    TList* n = new TList;
    n->fc = tl->fc;
    for (auto x : tl->list) if (matches(f, x)) n->list.push_back(new Trans(*x));
    return n;
}
int tlAddTransaction(void* p, void** t)
{
    TList* tl = afp_as<TList>(p);
    Trans* x = t ? afp_as<Trans>(*t) : nullptr;
    if (!tl || !x) return 0;
    tl->list.push_back(x);
    *t = nullptr;
    return 1;
}
static int find(TList* tl, Trans* t)
{
    for (size_t i = 0; tl && t && i < tl->list.size(); i++)
        if (tl->list[i] == t || matches(t, tl->list[i])) return (int)i;
    return -1;
}
void* tlRemoveTransaction(void* p, void* t)
{
    TList* tl = afp_as<TList>(p);
    int i = find(tl, afp_as<Trans>(t));
    if (i < 0) return nullptr;
    Trans* x = tl->list[i];
    tl->list.erase(tl->list.begin() + i);
    return x;
}
int tlGetNumberOfTransactions(void* p) { TList* tl = afp_as<TList>(p); return tl ? (int)tl->list.size() : 0; }
void* tlGetReferenceToAFFC(void* p) { TList* tl = afp_as<TList>(p); return tl ? tl->fc : nullptr; }
// Deleting removes the transaction from the list and its file from the document.
int tlDeleteTransaction(void* p, void* t)
{
    TList* tl = afp_as<TList>(p);
    Trans* x = (Trans*)tlRemoveTransaction(p, t);
    if (!x) return 0;
    afp_file_remove(tl->fc, trans_path(x));
    if (x != t) delete x;
    return 1;
}
void tlDeleteTransactionsFiltered(void* p, void* t)
{
    TList* tl = afp_as<TList>(p);
    Trans* f = afp_as<Trans>(t);
    if (!tl || !f) return;
    for (size_t i = tl->list.size(); i-- > 0;)
        if (matches(f, tl->list[i])) {
            afp_file_remove(tl->fc, trans_path(tl->list[i]));
            delete tl->list[i];
            tl->list.erase(tl->list.begin() + i);
        }
}
void tlDeleteAllTransactions(void* p)
{
    Trans f;
    f.anyPen = f.anyPage = f.anyTime = true;
    tlDeleteTransactionsFiltered(p, &f);
}
void* tlCreateStrokeObjectFromTransactionList(void* p)
{
    TList* tl = afp_as<TList>(p);
    if (!tl) return nullptr;
    Coll* c = new Coll;
    gather(tl, nullptr, true, c);
    return c;
}
// The strokes of the transactions that t does not match.
void* tlCreateStrokeObjectFromTransactionListFiltered(void* p, void* t)
{
    TList* tl = afp_as<TList>(p);
    Trans* f = afp_as<Trans>(t);
    if (!tl || !f) return nullptr;
    Coll* c = new Coll;
    gather(tl, f, false, c);
    return c;
}

void* tlIteratorCreate(void* p) { TList* tl = afp_as<TList>(p); if (!tl) return nullptr; TIter* i = new TIter; i->tl = tl; return i; }
void tlIteratorDestroy(void** pp) { if (pp) { delete afp_as<TIter>(*pp); *pp = nullptr; } }
void tlIteratorStart(void* p) { if (TIter* i = afp_as<TIter>(p)) i->pos = 0; }
int tlIteratorEnd(void* p) { TIter* i = afp_as<TIter>(p); return !i || i->pos >= i->tl->list.size(); }
void* tlIteratorGetNextTransaction(void* p) { TIter* i = afp_as<TIter>(p); return i && i->pos < i->tl->list.size() ? i->tl->list[i->pos++] : nullptr; }

}
