/* Stand-in for the native CWFastOBJ plugin (fast Wavefront OBJ loader), Linux build of the
   contract in CWFastOBJ.cs: reads v/vt/vn/f, fans polygons into triangles, resolves negative
   indices, emits one vertex per distinct position/uv/normal corner. The output struct has no
   submeshes, so g/o/usemtl/mtllib/s lines are read past. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct {
    float *positions, *uvs, *normals; int32_t *indices;
    int32_t vertexCount, indexCount, hasUvs, hasNormals, sourceFaces, generatedTriangles;
    int64_t byteCount; double readMilliseconds, parseMilliseconds;
} CWFastOBJMeshData;

typedef struct { char *p; size_t n, cap; } Buf;
static __thread char lastError[1024];

static int grow(Buf *b, size_t add)
{
    if (b->n + add <= b->cap) return 1;
    size_t c = b->cap ? b->cap * 2 : 4096;
    while (c < b->n + add) c *= 2;
    char *p = realloc(b->p, c);
    if (!p) return 0;
    b->p = p; b->cap = c; return 1;
}
static int push(Buf *b, const void *v, size_t sz)
{
    if (!grow(b, sz)) return 0;
    memcpy(b->p + b->n, v, sz); b->n += sz; return 1;
}
static double nowMs(void)
{
    struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1e3 + t.tv_nsec / 1e6;
}
static int fail(const char *path, int line, const char *what)
{
    if (line > 0) snprintf(lastError, sizeof lastError, "CWFastOBJ: %s at line %d of '%s'", what, line, path);
    else snprintf(lastError, sizeof lastError, "CWFastOBJ: %s '%s'", what, path);
    return 0;
}

/* Corner key -> output vertex, open addressing. Keys are 1-based; 0 = absent uv/normal. */
typedef struct { int32_t v, t, n, out; } Slot;
typedef struct { Slot *s; size_t cap, used; } Map;
static size_t hashKey(int32_t v, int32_t t, int32_t n) { return ((size_t)v * 73856093u) ^ ((size_t)t * 19349663u) ^ ((size_t)n * 83492791u); }
static int mapGrow(Map *m)
{
    size_t cap = m->cap ? m->cap * 2 : 1024;
    Slot *s = calloc(cap, sizeof(Slot));
    if (!s) return 0;
    for (size_t i = 0; i < m->cap; i++)
        if (m->s[i].v) {
            size_t h = hashKey(m->s[i].v, m->s[i].t, m->s[i].n) & (cap - 1);
            while (s[h].v) h = (h + 1) & (cap - 1);
            s[h] = m->s[i];
        }
    free(m->s); m->s = s; m->cap = cap; return 1;
}

static int resolve(long i, size_t count, int32_t *out)
{
    if (i < 0) i += (long)count + 1;
    if (i < 1 || (size_t)i > count) return 0;
    *out = (int32_t)i; return 1;
}

int CWFastOBJ_Load(const char *path, CWFastOBJMeshData *out)
{
    double t0 = nowMs();
    lastError[0] = 0;
    FILE *f = fopen(path, "rb");
    if (!f) return fail(path, 0, errno == ENOENT ? "file not found:" : "cannot open file:");
    Buf text = {0};
    size_t r;
    int readErr = 0;
    while (!(readErr = !grow(&text, 65536)) && (r = fread(text.p + text.n, 1, 65536, f)) > 0) text.n += r;
    readErr |= ferror(f);
    fclose(f);
    if (readErr || !grow(&text, 1)) { free(text.p); return fail(path, 0, "cannot read file:"); }
    text.p[text.n] = 0;
    double t1 = nowMs();

    Buf v = {0}, vt = {0}, vn = {0}, pos = {0}, uv = {0}, nrm = {0}, idx = {0}, face = {0};
    Map map = {0};
    int ok = 1, line = 0, faces = 0, anyUv = 0, anyN = 0;
    const char *err = NULL;
    for (char *s = text.p; ok && *s; ) {
        char *e = strchr(s, '\n'), *next = e ? e + 1 : s + strlen(s);
        if (e) *e = 0;
        line++;
        while (*s == ' ' || *s == '\t') s++;
        if ((s[0] == 'v' && (s[1] == ' ' || s[1] == '\t')) ||
            (s[0] == 'v' && (s[1] == 't' || s[1] == 'n') && (s[2] == ' ' || s[2] == '\t'))) {
            int k = s[1] == 't' ? 2 : 3;
            Buf *dst = s[1] == 't' ? &vt : s[1] == 'n' ? &vn : &v;
            char *p = s + (s[1] == ' ' || s[1] == '\t' ? 1 : 2), *q;
            float c[3] = {0, 0, 0};
            for (int i = 0; i < k; i++) {
                c[i] = strtof(p, &q);
                if (q == p && k == 2 && i == 1) break;
                if (q == p) { err = "bad number"; ok = 0; break; }
                p = q;
            }
            if (ok && !push(dst, c, k * sizeof(float))) { err = "out of memory"; ok = 0; }
        } else if (s[0] == 'f' && (s[1] == ' ' || s[1] == '\t')) {
            face.n = 0;
            char *p = s + 1;
            for (;;) {
                while (*p == ' ' || *p == '\t' || *p == '\r') p++;
                if (!*p || *p == '#') break;
                int32_t key[3] = {0, 0, 0};
                size_t counts[3] = {v.n / 12, vt.n / 8, vn.n / 12};
                for (int j = 0; j < 3; j++) {
                    char *q;
                    if (j > 0) { if (*p != '/') break; p++; if (*p == '/' || *p == ' ' || *p == '\t' || *p == '\r' || !*p) continue; }
                    long i = strtol(p, &q, 10);
                    if (q == p || !resolve(i, counts[j], &key[j])) { err = "face index out of range"; ok = 0; break; }
                    p = q;
                }
                if (!ok) break;
                if (*p && *p != ' ' && *p != '\t' && *p != '\r') { err = "bad face corner"; ok = 0; break; }
                if (map.used * 2 >= map.cap && !mapGrow(&map)) { err = "out of memory"; ok = 0; break; }
                size_t h = hashKey(key[0], key[1], key[2]) & (map.cap - 1);
                while (map.s[h].v && !(map.s[h].v == key[0] && map.s[h].t == key[1] && map.s[h].n == key[2])) h = (h + 1) & (map.cap - 1);
                if (!map.s[h].v) {
                    float zero[3] = {0, 0, 0};
                    Slot sl = {key[0], key[1], key[2], (int32_t)(pos.n / 12)};
                    map.s[h] = sl; map.used++;
                    if (key[1]) anyUv = 1;
                    if (key[2]) anyN = 1;
                    if (!push(&pos, v.p + (key[0] - 1) * 12, 12) ||
                        !push(&uv, key[1] ? vt.p + (key[1] - 1) * 8 : (char *)zero, 8) ||
                        !push(&nrm, key[2] ? vn.p + (key[2] - 1) * 12 : (char *)zero, 12)) { err = "out of memory"; ok = 0; break; }
                }
                if (!push(&face, &map.s[h].out, 4)) { err = "out of memory"; ok = 0; break; }
            }
            if (ok && face.n < 12) { err = "face with fewer than 3 corners"; ok = 0; }
            int32_t *c = (int32_t *)face.p;
            for (size_t i = 2; ok && i < face.n / 4; i++) {
                int32_t tri[3] = {c[0], c[i - 1], c[i]};
                if (!push(&idx, tri, 12)) { err = "out of memory"; ok = 0; }
            }
            faces++;
        }
        s = next;
    }
    if (ok && faces == 0) { err = "no faces"; line = 0; ok = 0; }
    free(text.p); free(v.p); free(vt.p); free(vn.p); free(face.p); free(map.s);
    if (!ok) {
        free(pos.p); free(uv.p); free(nrm.p); free(idx.p);
        if (line) fail(path, line, err);
        else snprintf(lastError, sizeof lastError, "CWFastOBJ: %s in '%s'", err, path);
        return 0;
    }
    if (!anyUv) { free(uv.p); uv.p = NULL; }
    if (!anyN) { free(nrm.p); nrm.p = NULL; }
    out->positions = (float *)pos.p; out->uvs = (float *)uv.p; out->normals = (float *)nrm.p;
    out->indices = (int32_t *)idx.p;
    out->vertexCount = (int32_t)(pos.n / 12); out->indexCount = (int32_t)(idx.n / 4);
    out->hasUvs = anyUv; out->hasNormals = anyN;
    out->sourceFaces = faces; out->generatedTriangles = (int32_t)(idx.n / 12);
    out->byteCount = (int64_t)text.n;
    out->readMilliseconds = t1 - t0; out->parseMilliseconds = nowMs() - t1;
    return 1;
}

void CWFastOBJ_Free(CWFastOBJMeshData *d)
{
    if (!d) return;
    free(d->positions); free(d->uvs); free(d->normals); free(d->indices);
    d->positions = d->uvs = d->normals = NULL; d->indices = NULL;
}

const char *CWFastOBJ_GetLastError(void) { return lastError; }
const char *CWFastOBJ_Version(void) { return "CWFastOBJ Linux stand-in 1.0"; }
