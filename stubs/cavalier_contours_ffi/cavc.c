/* Stand-in for the native cavalier_contours_ffi library (not served): a small C replacement of the cavc_* functions
   that ELVOVEX.Libs' CVPolyline wrapper calls, written from CallNormalFFI's declarations.
   Polylines are vertices (x, y, bulge); bulge = tan(sweep / 4) of the arc to the next vertex, positive = CCW.
   A positive offset goes to the left of the direction (inward for CCW loops). */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define RC_OK 0
#define RC_NULL 1
#define RC_POS 2
#define RC_BAD 3
#define EPS 1e-9      /* parameter / degenerate length */
#define JOIN 1e-6     /* two positions are the same */
#define STITCH 1e-4   /* slice ends joined */
#define VALID 1e-7    /* offset slice closer than |d| - VALID to the input is invalid */
#define TINY 1e-6     /* smallest loop area kept */
#define PROBE 1e-4    /* side probe for coincident boolean edges */

typedef struct { double x, y, b; } vtx;
typedef struct cavc_pline { vtx *v; uint32_t n, cap; uint8_t closed; } pline;
typedef struct cavc_plinelist { pline **p; uint32_t n, cap; } plist;
typedef struct { double x0, y0, x1, y1, cx, cy, r, a0, sw; int arc; double bx0, by0, bx1, by1; } seg; /* bx..by: bounding box */
typedef struct { uint32_t seg; double t, x, y; } spt;
typedef struct { spt *p; int n, cap; } sptv;

/* ---- containers ---- */
static pline *pl_new(uint8_t closed) { pline *p = calloc(1, sizeof *p); p->closed = closed; return p; }
static void pl_free(pline *p) { if (p) { free(p->v); free(p); } }
static void pl_add(pline *p, double x, double y, double b)
{
    if (p->n == p->cap) { p->cap = p->cap ? p->cap * 2 : 8; p->v = realloc(p->v, p->cap * sizeof(vtx)); }
    p->v[p->n].x = x; p->v[p->n].y = y; p->v[p->n].b = b; p->n++;
}
static pline *pl_copy(const pline *s)
{
    pline *p = pl_new(s->closed);
    for (uint32_t i = 0; i < s->n; i++) pl_add(p, s->v[i].x, s->v[i].y, s->v[i].b);
    return p;
}
static plist *pll_new(void) { return calloc(1, sizeof(plist)); }
static void pll_add(plist *l, pline *p)
{
    if (l->n == l->cap) { l->cap = l->cap ? l->cap * 2 : 8; l->p = realloc(l->p, l->cap * sizeof(pline *)); }
    l->p[l->n++] = p;
}
static void pll_free(plist *l)
{
    if (!l) return;
    for (uint32_t i = 0; i < l->n; i++) pl_free(l->p[i]);
    free(l->p); free(l);
}
static void sp_add(sptv *v, uint32_t s, double t, double x, double y)
{
    if (v->n == v->cap) { v->cap = v->cap ? v->cap * 2 : 16; v->p = realloc(v->p, v->cap * sizeof(spt)); }
    v->p[v->n].seg = s; v->p[v->n].t = t; v->p[v->n].x = x; v->p[v->n].y = y; v->n++;
}

/* ---- segments ---- */
static double dist(double ax, double ay, double bx, double by) { return hypot(bx - ax, by - ay); }
static int box_apart(const seg *a, const seg *b)
{
    return a->bx0 > b->bx1 + JOIN || b->bx0 > a->bx1 + JOIN || a->by0 > b->by1 + JOIN || b->by0 > a->by1 + JOIN;
}
static void set_box(seg *s);
static seg mkseg(double x0, double y0, double x1, double y1, double b)
{
    seg s = { x0, y0, x1, y1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    double L = dist(x0, y0, x1, y1);
    if (fabs(b) > 1e-12 && L > EPS)
    {
        s.arc = 1;
        s.sw = 4 * atan(b);
        double k = 0.5 * L * cos(s.sw / 2) / sin(s.sw / 2); /* signed distance chord mid -> centre, to the left */
        s.cx = (x0 + x1) / 2 - (y1 - y0) / L * k;
        s.cy = (y0 + y1) / 2 + (x1 - x0) / L * k;
        s.r = dist(x0, y0, s.cx, s.cy);
        s.a0 = atan2(y0 - s.cy, x0 - s.cx);
    }
    set_box(&s);
    return s;
}
static uint32_t pl_nseg(const pline *p) { return p->n < 2 ? 0 : p->closed ? p->n : p->n - 1; }
static seg pl_seg(const pline *p, uint32_t i)
{
    uint32_t j = (i + 1) % p->n;
    return mkseg(p->v[i].x, p->v[i].y, p->v[j].x, p->v[j].y, p->v[i].b);
}
static double seg_len(const seg *s) { return s->arc ? s->r * fabs(s->sw) : dist(s->x0, s->y0, s->x1, s->y1); }
static void seg_pt(const seg *s, double t, double *x, double *y)
{
    if (s->arc) { double a = s->a0 + t * s->sw; *x = s->cx + s->r * cos(a); *y = s->cy + s->r * sin(a); }
    else { *x = s->x0 + t * (s->x1 - s->x0); *y = s->y0 + t * (s->y1 - s->y0); }
}
/* parameter of a point's angle along an arc; > 1 when outside the sweep */
static double arc_t(const seg *s, double x, double y)
{
    double d = atan2(y - s->cy, x - s->cx) - s->a0;
    if (s->sw < 0) d = -d;
    d = fmod(d, 2 * M_PI);
    if (d < 0) d += 2 * M_PI;
    if ((2 * M_PI - d) * s->r < JOIN) d = 0;
    return d / fabs(s->sw);
}
static void set_box(seg *s)
{
    s->bx0 = fmin(s->x0, s->x1); s->by0 = fmin(s->y0, s->y1); s->bx1 = fmax(s->x0, s->x1); s->by1 = fmax(s->y0, s->y1);
    if (s->arc) /* extreme points of the circle that the arc passes */
    {
        if (arc_t(s, s->cx + s->r, s->cy) <= 1) s->bx1 = s->cx + s->r;
        if (arc_t(s, s->cx - s->r, s->cy) <= 1) s->bx0 = s->cx - s->r;
        if (arc_t(s, s->cx, s->cy + s->r) <= 1) s->by1 = s->cy + s->r;
        if (arc_t(s, s->cx, s->cy - s->r) <= 1) s->by0 = s->cy - s->r;
    }
}
static double seg_dist(const seg *s, double x, double y)
{
    if (s->arc)
    {
        if (arc_t(s, x, y) <= 1) return fabs(dist(x, y, s->cx, s->cy) - s->r);
        return fmin(dist(x, y, s->x0, s->y0), dist(x, y, s->x1, s->y1));
    }
    double dx = s->x1 - s->x0, dy = s->y1 - s->y0, L2 = dx * dx + dy * dy;
    double t = L2 < EPS * EPS ? 0 : ((x - s->x0) * dx + (y - s->y0) * dy) / L2;
    t = t < 0 ? 0 : t > 1 ? 1 : t;
    return dist(x, y, s->x0 + t * dx, s->y0 + t * dy);
}
#define CH 32 /* segments per chunk: s[ns + k] holds only the bounding box of s[k*CH .. k*CH+CH) */
static seg *pl_segs(const pline *p)
{
    uint32_t ns = pl_nseg(p), nc = (ns + CH - 1) / CH;
    seg *s = malloc((ns + nc + 1) * sizeof(seg));
    for (uint32_t i = 0; i < ns; i++)
    {
        s[i] = pl_seg(p, i);
        seg *c = &s[ns + i / CH];
        if (i % CH == 0) *c = s[i];
        c->bx0 = fmin(c->bx0, s[i].bx0); c->by0 = fmin(c->by0, s[i].by0);
        c->bx1 = fmax(c->bx1, s[i].bx1); c->by1 = fmax(c->by1, s[i].by1);
    }
    return s;
}
static double box_dist(const seg *s, double x, double y)
{
    return fmax(fmax(fmax(s->bx0 - x, x - s->bx1), 0), fmax(fmax(s->by0 - y, y - s->by1), 0));
}
/* distance from a point to segments s[0..ns) (from pl_segs); *hint: the nearest one last time, tried first */
static double segs_dist(const seg *s, uint32_t ns, double x, double y, uint32_t *hint)
{
    if (ns == 0) return INFINITY;
    uint32_t h = *hint < ns ? *hint : 0;
    double m = seg_dist(&s[h], x, y);
    for (uint32_t k = 0; k * CH < ns; k++)
    {
        if (box_dist(&s[ns + k], x, y) >= m) continue;
        for (uint32_t i = k * CH; i < ns && i < k * CH + CH; i++)
        {
            if (i == h || box_dist(&s[i], x, y) >= m) continue;
            double di = seg_dist(&s[i], x, y);
            if (di < m) { m = di; *hint = i; }
        }
    }
    return m;
}

/* ---- intersections: up to 2 points (ta, tb, x, y) ---- */
static int on_seg(const seg *s, double x, double y, double *t)
{
    if (s->arc)
    {
        *t = arc_t(s, x, y);
        if (*t > 1 + JOIN / (s->r * fabs(s->sw))) return 0;
    }
    else
    {
        double dx = s->x1 - s->x0, dy = s->y1 - s->y0, L2 = dx * dx + dy * dy;
        if (L2 < EPS * EPS) return 0;
        *t = ((x - s->x0) * dx + (y - s->y0) * dy) / L2;
        double e = JOIN / sqrt(L2);
        if (*t < -e || *t > 1 + e) return 0;
    }
    *t = *t < 0 ? 0 : *t > 1 ? 1 : *t;
    return seg_dist(s, x, y) < JOIN * 10;
}
static int add_pt(double out[][4], int n, const seg *a, const seg *b, double x, double y)
{
    double ta, tb;
    if (n >= 2 || !on_seg(a, x, y, &ta) || !on_seg(b, x, y, &tb)) return n;
    for (int i = 0; i < n; i++) if (dist(out[i][2], out[i][3], x, y) < JOIN) return n;
    out[n][0] = ta; out[n][1] = tb; out[n][2] = x; out[n][3] = y;
    return n + 1;
}
static int seg_int(const seg *a, const seg *b, double out[][4])
{
    int n = 0;
    if (!a->arc && !b->arc)
    {
        double dax = a->x1 - a->x0, day = a->y1 - a->y0, dbx = b->x1 - b->x0, dby = b->y1 - b->y0;
        double la = hypot(dax, day), lb = hypot(dbx, dby), den = dax * dby - day * dbx;
        if (la < EPS || lb < EPS) return 0;
        if (fabs(den) > 1e-12 * la * lb)
        {
            double t = ((b->x0 - a->x0) * dby - (b->y0 - a->y0) * dbx) / den;
            return add_pt(out, 0, a, b, a->x0 + t * dax, a->y0 + t * day);
        }
        if (fabs((b->x0 - a->x0) * day - (b->y0 - a->y0) * dax) / la > JOIN) return 0;
        /* collinear: the overlap's end points */
        n = add_pt(out, n, a, b, a->x0, a->y0);
        n = add_pt(out, n, a, b, a->x1, a->y1);
        n = add_pt(out, n, a, b, b->x0, b->y0);
        return add_pt(out, n, a, b, b->x1, b->y1);
    }
    if (a->arc && b->arc)
    {
        double D = dist(a->cx, a->cy, b->cx, b->cy);
        if (D < JOIN && fabs(a->r - b->r) < JOIN)
        {
            n = add_pt(out, n, a, b, a->x0, a->y0);
            n = add_pt(out, n, a, b, a->x1, a->y1);
            n = add_pt(out, n, a, b, b->x0, b->y0);
            return add_pt(out, n, a, b, b->x1, b->y1);
        }
        if (D < EPS || D > a->r + b->r + JOIN || D < fabs(a->r - b->r) - JOIN) return 0;
        double m = (a->r * a->r - b->r * b->r + D * D) / (2 * D), h2 = a->r * a->r - m * m, h = h2 > 0 ? sqrt(h2) : 0;
        double ux = (b->cx - a->cx) / D, uy = (b->cy - a->cy) / D, px = a->cx + m * ux, py = a->cy + m * uy;
        n = add_pt(out, n, a, b, px - h * uy, py + h * ux);
        return add_pt(out, n, a, b, px + h * uy, py - h * ux);
    }
    const seg *l = a->arc ? b : a, *c = a->arc ? a : b;
    double dx = l->x1 - l->x0, dy = l->y1 - l->y0, fx = l->x0 - c->cx, fy = l->y0 - c->cy;
    double A = dx * dx + dy * dy, B = 2 * (dx * fx + dy * fy), C = fx * fx + fy * fy - c->r * c->r;
    if (A < EPS * EPS) return 0;
    double disc = B * B - 4 * A * C;
    double perp = fabs(fx * dy - fy * dx) / sqrt(A); /* centre to line distance */
    if (disc < 0 && perp > c->r + JOIN) return 0;
    double sq = disc > 0 ? sqrt(disc) : 0, t1 = (-B - sq) / (2 * A), t2 = (-B + sq) / (2 * A);
    n = add_pt(out, n, a, b, l->x0 + t1 * dx, l->y0 + t1 * dy);
    return add_pt(out, n, a, b, l->x0 + t2 * dx, l->y0 + t2 * dy);
}

/* ---- measures ---- */
static double pl_area(const pline *p)
{
    if (!p->closed) return 0;
    double a = 0;
    for (uint32_t i = 0, ns = pl_nseg(p); i < ns; i++)
    {
        seg s = pl_seg(p, i);
        a += (s.x0 * s.y1 - s.x1 * s.y0) / 2;
        if (s.arc) a += (s.sw > 0 ? 1 : -1) * s.r * s.r / 2 * (fabs(s.sw) - sin(fabs(s.sw)));
    }
    return a;
}
static double pl_len(const pline *p)
{
    double l = 0;
    for (uint32_t i = 0, ns = pl_nseg(p); i < ns; i++) { seg s = pl_seg(p, i); l += seg_len(&s); }
    return l;
}
/* winding number by summed subtended angles; an arc adds a full turn when the point lies between it and its chord */
static int pl_wn(const pline *p, double x, double y)
{
    double sum = 0;
    for (uint32_t i = 0, ns = pl_nseg(p); i < ns; i++)
    {
        seg s = pl_seg(p, i);
        double ax = s.x0 - x, ay = s.y0 - y, bx = s.x1 - x, by = s.y1 - y, cr = ax * by - ay * bx, dt = ax * bx + ay * by;
        if (s.arc && dt < 0 && fabs(cr) <= 1e-12 * hypot(ax, ay) * hypot(bx, by)) { sum += s.sw > 0 ? M_PI : -M_PI; continue; } /* on the chord */
        sum += atan2(cr, dt);
        if (s.arc && dist(x, y, s.cx, s.cy) < s.r
            && ((s.x1 - s.x0) * (y - s.y0) - (s.y1 - s.y0) * (x - s.x0)) * s.sw < 0)
            sum += s.sw > 0 ? 2 * M_PI : -2 * M_PI;
    }
    return (int)lround(sum / (2 * M_PI));
}
static void pl_invert(pline *p)
{
    uint32_t n = p->n;
    vtx *w = malloc(n * sizeof(vtx));
    for (uint32_t j = 0; j < n; j++)
    {
        w[j] = p->v[n - 1 - j];
        w[j].b = -p->v[(2 * n - 2 - j) % n].b;
    }
    if (!p->closed && n) w[n - 1].b = 0;
    free(p->v); p->v = w; p->cap = n;
}
/* drop repeated positions (keeps the bulge of the segment that follows) */
static void pl_clean(pline *p)
{
    uint32_t k = 0;
    for (uint32_t i = 0; i < p->n; i++)
    {
        if (k > 0 && dist(p->v[k - 1].x, p->v[k - 1].y, p->v[i].x, p->v[i].y) < JOIN) { p->v[k - 1].b = p->v[i].b; continue; }
        p->v[k++] = p->v[i];
    }
    p->n = k;
    if (p->closed && p->n > 1 && dist(p->v[0].x, p->v[0].y, p->v[p->n - 1].x, p->v[p->n - 1].y) < JOIN) p->n--;
}

/* ---- slicing at split points and stitching ---- */
static int sp_cmp(const void *a, const void *b)
{
    const spt *p = a, *q = b;
    if (p->seg != q->seg) return p->seg < q->seg ? -1 : 1;
    return p->t < q->t ? -1 : p->t > q->t;
}
static void sp_norm(const pline *p, sptv *v)
{
    uint32_t ns = pl_nseg(p);
    for (int i = 0; i < v->n; i++)
    {
        seg s = pl_seg(p, v->p[i].seg);
        double e = JOIN / fmax(seg_len(&s), EPS);
        if (v->p[i].t > 1 - e && (p->closed || v->p[i].seg + 1 < ns)) { v->p[i].seg = (v->p[i].seg + 1) % ns; v->p[i].t = 0; }
        else if (v->p[i].t < e) v->p[i].t = 0;
    }
    qsort(v->p, v->n, sizeof(spt), sp_cmp);
    int k = 0;
    for (int i = 0; i < v->n; i++) /* the same place on the path, found twice */
        if (k == 0 || v->p[k - 1].seg != v->p[i].seg || dist(v->p[k - 1].x, v->p[k - 1].y, v->p[i].x, v->p[i].y) >= JOIN)
            v->p[k++] = v->p[i];
    v->n = k;
}
static double sub_bulge(const seg *s, double t0, double t1) { return s->arc ? tan(s->sw * (t1 - t0) / 4) : 0; }
/* open piece of p from split a to split b (going forward, wrapping on closed polylines) */
static pline *slice(const pline *p, const spt *a, const spt *b)
{
    pline *o = pl_new(0);
    uint32_t ns = pl_nseg(p), cur = a->seg;
    double t0 = a->t, x = a->x, y = a->y;
    for (uint32_t guard = 0; guard <= ns + 1; guard++)
    {
        seg s = pl_seg(p, cur);
        if (cur == b->seg && (guard > 0 || b->t > t0))
        {
            pl_add(o, x, y, sub_bulge(&s, t0, b->t));
            pl_add(o, b->x, b->y, 0);
            break;
        }
        pl_add(o, x, y, sub_bulge(&s, t0, 1));
        cur = (cur + 1) % ns; t0 = 0;
        x = p->v[cur].x; y = p->v[cur].y;
    }
    pl_clean(o);
    return o;
}
static void make_slices(const pline *p, sptv *sp, plist *out)
{
    sp_norm(p, sp);
    uint32_t ns = pl_nseg(p);
    if (sp->n == 0) { pll_add(out, pl_copy(p)); return; }
    if (p->closed)
    {
        for (int i = 0; i < sp->n; i++) pll_add(out, slice(p, &sp->p[i], &sp->p[(i + 1) % sp->n]));
        return;
    }
    spt s0 = { 0, 0, p->v[0].x, p->v[0].y }, s1 = { ns - 1, 1, p->v[p->n - 1].x, p->v[p->n - 1].y };
    for (int i = -1; i < sp->n; i++)
    {
        const spt *a = i < 0 ? &s0 : &sp->p[i], *b = i + 1 < sp->n ? &sp->p[i + 1] : &s1;
        if (a->seg < b->seg || (a->seg == b->seg && a->t < b->t)) pll_add(out, slice(p, a, b));
    }
}
/* a point in the middle of an (open) slice */
static void mid_pt(const pline *p, double *x, double *y)
{
    uint32_t ns = pl_nseg(p);
    if (ns == 0) { *x = p->v[0].x; *y = p->v[0].y; return; }
    seg s = pl_seg(p, ns / 2);
    seg_pt(&s, 0.5, x, y);
}
/* joins open slices end to start into loops (closed) or chains (open, when keep_open) */
static void stitch(plist *sl, int keep_open, plist *out)
{
    char *used = calloc(sl->n + 1, 1);
    for (uint32_t i = 0; i < sl->n; i++)
    {
        if (used[i]) continue;
        used[i] = 1;
        pline *c = pl_copy(sl->p[i]);
        for (;;)
        {
            vtx e = c->v[c->n - 1];
            if (c->n > 2 && dist(e.x, e.y, c->v[0].x, c->v[0].y) < STITCH)
            {
                c->n--; c->closed = 1; pl_clean(c);
                if (c->n > 1) pll_add(out, c); else pl_free(c);
                c = NULL;
                break;
            }
            int best = -1;
            double bd = STITCH;
            for (uint32_t k = 1; k <= sl->n; k++)
            {
                uint32_t j = (i + k) % sl->n;
                if (used[j]) continue;
                double d = dist(e.x, e.y, sl->p[j]->v[0].x, sl->p[j]->v[0].y);
                if (d < bd) { bd = d; best = (int)j; }
            }
            if (best < 0) break;
            used[best] = 1;
            pline *s = sl->p[best];
            c->n--;
            for (uint32_t k = 0; k < s->n; k++) pl_add(c, s->v[k].x, s->v[k].y, s->v[k].b);
        }
        if (c && keep_open && c->n > 1) pll_add(out, c); else pl_free(c);
    }
    free(used);
}

/* ---- parallel offset ---- */
static double join_bulge(double vx, double vy, double ex, double ey, double sx, double sy, double d)
{
    double ax = ex - vx, ay = ey - vy, bx = sx - vx, by = sy - vy;
    double cr = ax * by - ay * bx, phi = atan2(cr, ax * bx + ay * by);
    if (fabs(cr) < 1e-12 * (ax * ax + ay * ay) && ax * bx + ay * by < 0) phi = d > 0 ? -M_PI : M_PI;
    return tan(phi / 4);
}
/* offset of each segment, consecutive ones joined by an arc around the input vertex */
static pline *raw_offset(const pline *p, double d)
{
    pline *o = pl_new(p->closed);
    uint32_t ns = pl_nseg(p);
    double fvx = 0, fvy = 0;
    for (uint32_t i = 0; i < ns; i++)
    {
        seg s = pl_seg(p, i);
        if (seg_len(&s) < JOIN) continue;
        double sx, sy, ex, ey, b = 0;
        if (s.arc)
        {
            double r2 = s.r - (s.sw > 0 ? d : -d), k = r2 / s.r;
            sx = s.cx + (s.x0 - s.cx) * k; sy = s.cy + (s.y0 - s.cy) * k;
            ex = s.cx + (s.x1 - s.cx) * k; ey = s.cy + (s.y1 - s.cy) * k;
            if (r2 > JOIN) b = p->v[i].b; /* else collapsed: a line, removed later as too close */
        }
        else
        {
            double L = seg_len(&s), nx = -(s.y1 - s.y0) / L * d, ny = (s.x1 - s.x0) / L * d;
            sx = s.x0 + nx; sy = s.y0 + ny; ex = s.x1 + nx; ey = s.y1 + ny;
        }
        if (o->n == 0) { fvx = s.x0; fvy = s.y0; }
        else
        {
            vtx *l = &o->v[o->n - 1];
            if (dist(l->x, l->y, sx, sy) > JOIN) l->b = join_bulge(s.x0, s.y0, l->x, l->y, sx, sy, d);
            else o->n--;
        }
        pl_add(o, sx, sy, b);
        pl_add(o, ex, ey, 0);
    }
    if (p->closed && o->n > 2)
    {
        vtx *l = &o->v[o->n - 1];
        if (dist(l->x, l->y, o->v[0].x, o->v[0].y) > JOIN) l->b = join_bulge(fvx, fvy, l->x, l->y, o->v[0].x, o->v[0].y, d);
        else o->n--;
    }
    return o;
}
static int slice_valid(const pline *sl, const seg *src, uint32_t nsrc, double d)
{
    static const double ts[] = { 0.25, 0.5, 0.75 };
    uint32_t ns = pl_nseg(sl), hint = 0;
    if (ns == 0) return 0;
    for (uint32_t i = 0; i < ns; i++)
    {
        seg s = pl_seg(sl, i);
        for (int k = 0; k < 3; k++)
        {
            double x, y;
            seg_pt(&s, ts[k], &x, &y);
            if (segs_dist(src, nsrc, x, y, &hint) < fabs(d) - VALID) return 0;
        }
    }
    return 1;
}
static plist *parallel_offset(const pline *p, double d)
{
    plist *res = pll_new();
    if (p->n < 2) return res;
    if (fabs(d) < EPS) { pll_add(res, pl_copy(p)); return res; }
    pline *raw = raw_offset(p, d);
    uint32_t m = pl_nseg(raw), nsrc = pl_nseg(p);
    seg *rs = pl_segs(raw), *src = pl_segs(p);
    sptv sp = { 0 };
    double out[4][4];
    for (uint32_t i = 0; i < m; i++)
    {
        seg a = rs[i];
        for (uint32_t j = i + 1; j < m; j++)
        {
            seg b = rs[j];
            if (box_apart(&a, &b)) continue;
            int adj = j == i + 1, wrap = raw->closed && i == 0 && j == m - 1;
            int n = seg_int(&a, &b, out);
            for (int k = 0; k < n; k++)
            {
                if (adj && dist(out[k][2], out[k][3], a.x1, a.y1) < JOIN) continue;
                if (wrap && dist(out[k][2], out[k][3], a.x0, a.y0) < JOIN) continue;
                sp_add(&sp, i, out[k][0], out[k][2], out[k][3]);
                sp_add(&sp, j, out[k][1], out[k][2], out[k][3]);
            }
        }
    }
    if (!p->closed) /* end caps: split where the raw offset crosses the circles around the input's end points */
        for (int e = 0; e < 2; e++)
        {
            vtx v = p->v[e ? p->n - 1 : 0];
            seg c = { v.x + fabs(d), v.y, v.x + fabs(d), v.y, v.x, v.y, fabs(d), 0, 2 * M_PI, 1, 0, 0, 0, 0 };
            set_box(&c);
            for (uint32_t i = 0; i < m; i++)
            {
                if (box_apart(&rs[i], &c)) continue;
                int n = seg_int(&rs[i], &c, out);
                for (int k = 0; k < n; k++) sp_add(&sp, i, out[k][0], out[k][2], out[k][3]);
            }
        }
    plist *sl = pll_new(), *ok = pll_new();
    make_slices(raw, &sp, sl);
    for (uint32_t i = 0; i < sl->n; i++)
    {
        if (slice_valid(sl->p[i], src, nsrc, d)) { pll_add(ok, sl->p[i]); sl->p[i] = NULL; }
    }
    if (sp.n == 0 && ok->n == 1 && raw->closed)
    {
        pll_add(res, ok->p[0]); ok->p[0] = NULL;
    }
    else
        stitch(ok, !p->closed, res);
    for (uint32_t i = 0; i < res->n; i++)
        if (res->p[i]->closed && fabs(pl_area(res->p[i])) < TINY) { pl_free(res->p[i]); res->p[i--] = res->p[--res->n]; }
    free(sp.p); free(rs); free(src); pll_free(sl); pll_free(ok); pl_free(raw);
    return res;
}

/* ---- boolean of two closed polylines (0 OR, 1 AND, 2 NOT = a - b) ---- */
enum { OUT, IN, SAME, OPP };
static int classify(const pline *sl, const pline *other, const seg *os)
{
    double x, y;
    uint32_t hint = 0;
    mid_pt(sl, &x, &y);
    if (segs_dist(os, pl_nseg(other), x, y, &hint) > JOIN * 10) return pl_wn(other, x, y) ? IN : OUT;
    seg s = pl_seg(sl, pl_nseg(sl) / 2);
    double x2, y2;
    seg_pt(&s, 0.5 + 1e-6, &x2, &y2);
    double tx = x2 - x, ty = y2 - y, L = hypot(tx, ty);
    if (L < 1e-15) return OUT;
    return pl_wn(other, x - ty / L * PROBE, y + tx / L * PROBE) ? SAME : OPP; /* other region on this slice's left? */
}
static int boolean(const pline *pa, const pline *pb, uint32_t op, plist *pos, plist *neg)
{
    if (op > 2) return RC_BAD;
    pline *a = pl_copy(pa), *b = pl_copy(pb);
    pl_clean(a); pl_clean(b);
    if (pl_area(a) < 0) pl_invert(a);
    if (pl_area(b) < 0) pl_invert(b);
    sptv sa = { 0 }, sb = { 0 };
    seg *as = pl_segs(a), *bs = pl_segs(b);
    double out[4][4];
    for (uint32_t i = 0, na = pl_nseg(a); i < na; i++)
    {
        for (uint32_t j = 0, nb = pl_nseg(b); j < nb; j++)
        {
            if (box_apart(&as[i], &bs[j])) continue;
            int n = seg_int(&as[i], &bs[j], out);
            for (int k = 0; k < n; k++) { sp_add(&sa, i, out[k][0], out[k][2], out[k][3]); sp_add(&sb, j, out[k][1], out[k][2], out[k][3]); }
        }
    }
    plist *la = pll_new(), *lb = pll_new(), *keep = pll_new(), *res = pll_new();
    make_slices(a, &sa, la);
    make_slices(b, &sb, lb);
    if (sa.n == 0 || sb.n == 0)
    {
        double x, y;
        seg s = pl_seg(a, 0), t = pl_seg(b, 0);
        seg_pt(&s, 0.5, &x, &y);
        int aInB = pl_wn(b, x, y) != 0;
        seg_pt(&t, 0.5, &x, &y);
        int bInA = pl_wn(a, x, y) != 0;
        if (op == 0) { if (!bInA) pll_add(res, pl_copy(b)); if (!aInB) pll_add(res, pl_copy(a)); }
        else if (op == 1) { if (aInB) pll_add(res, pl_copy(a)); else if (bInA) pll_add(res, pl_copy(b)); }
        else if (!aInB) { pll_add(res, pl_copy(a)); if (bInA) { pline *h = pl_copy(b); pl_invert(h); pll_add(res, h); } }
    }
    else
    {
        for (uint32_t i = 0; i < la->n; i++)
        {
            int c = classify(la->p[i], b, bs);
            if (c == OUT ? op != 1 : c == IN ? op == 1 : c == SAME ? op != 2 : op == 2) { pll_add(keep, la->p[i]); la->p[i] = NULL; }
        }
        for (uint32_t i = 0; i < lb->n; i++)
        {
            int c = classify(lb->p[i], a, as);
            if (c == OUT ? op == 0 : c == IN && op != 0)
            {
                if (op == 2) pl_invert(lb->p[i]);
                pll_add(keep, lb->p[i]); lb->p[i] = NULL;
            }
        }
        stitch(keep, 0, res);
    }
    for (uint32_t i = 0; i < res->n; i++)
    {
        double ar = pl_area(res->p[i]);
        if (fabs(ar) > TINY) pll_add(ar > 0 ? pos : neg, res->p[i]); else pl_free(res->p[i]);
        res->p[i] = NULL;
    }
    free(sa.p); free(sb.p); free(as); free(bs); pll_free(la); pll_free(lb); pll_free(keep); pll_free(res); pl_free(a); pl_free(b);
    return RC_OK;
}

/* ---- the exported cavc_* functions ---- */
int cavc_pline_create(const vtx *v, uint32_t n, uint8_t closed, pline **out)
{
    if (!out) return RC_NULL;
    *out = NULL;
    if (!v && n) return RC_NULL;
    pline *p = pl_new(closed != 0);
    for (uint32_t i = 0; i < n; i++) pl_add(p, v[i].x, v[i].y, v[i].b);
    *out = p;
    return RC_OK;
}
void cavc_pline_f(pline *p) { pl_free(p); }
int cavc_pline_get_is_closed(const pline *p, uint8_t *c)
{
    if (!p || !c) { if (c) *c = 0; return RC_NULL; }
    *c = p->closed;
    return RC_OK;
}
int cavc_pline_get_vertex_count(const pline *p, uint32_t *n)
{
    if (!p || !n) { if (n) *n = 0; return RC_NULL; }
    *n = p->n;
    return RC_OK;
}
int cavc_pline_get_vertex_data(const pline *p, vtx *out)
{
    if (!p || !out) return RC_NULL;
    memcpy(out, p->v, p->n * sizeof(vtx));
    return RC_OK;
}
int cavc_pline_eval_path_length(const pline *p, double *l)
{
    if (!p || !l) { if (l) *l = 0; return RC_NULL; }
    *l = pl_len(p);
    return RC_OK;
}
int cavc_pline_eval_area(const pline *p, double *a)
{
    if (!p || !a) { if (a) *a = 0; return RC_NULL; }
    *a = pl_area(p);
    return RC_OK;
}
int cavc_pline_invert_direction(pline *p)
{
    if (!p) return RC_NULL;
    pl_invert(p);
    return RC_OK;
}
/* options (CavcPlineParallelOffsetO) may be null; this stand-in uses its own fixed epsilons */
int cavc_pline_parallel_offset(const pline *p, double d, const void *options, plist **res)
{
    if (!res) return RC_NULL;
    *res = NULL;
    if (!p) return RC_NULL;
    *res = parallel_offset(p, d);
    return RC_OK;
}
int cavc_pline_boolean(const pline *a, const pline *b, uint32_t op, const void *options, plist **pos, plist **neg)
{
    if (pos) *pos = NULL;
    if (neg) *neg = NULL;
    if (!a || !b || !pos || !neg) return RC_NULL;
    if (!a->closed || !b->closed || a->n < 2 || b->n < 2) return RC_BAD;
    plist *p = pll_new(), *n = pll_new();
    int rc = boolean(a, b, op, p, n);
    if (rc != RC_OK) { pll_free(p); pll_free(n); return rc; }
    *pos = p; *neg = n;
    return RC_OK;
}
void cavc_plinelist_f(plist *l) { pll_free(l); }
int cavc_plinelist_get_count(const plist *l, uint32_t *n)
{
    if (!l || !n) { if (n) *n = 0; return RC_NULL; }
    *n = l->n;
    return RC_OK;
}
int cavc_plinelist_take(plist *l, uint32_t i, pline **p)
{
    if (!p) return RC_NULL;
    *p = NULL;
    if (!l) return RC_NULL;
    if (i >= l->n) return RC_POS;
    *p = l->p[i];
    memmove(l->p + i, l->p + i + 1, (l->n - i - 1) * sizeof(pline *));
    l->n--;
    return RC_OK;
}
