/* Stand-in for QTCreateMovie.dll, the native QuickTime movie writer that 003_ScreenRecordingExporter's
 * MovMaker and CSUnmanagedQTCreateMovie call. Built with gcc into libQTCreateMovie.so beside the exe
 * (Mono finds it for "QTCreateMovie.dll"). It writes an uncompressed QuickTime movie: a 'raw ' 24-bit
 * video track with each frame held for its duration (ms), and one sound track per MP3 file, holding its
 * MPEG audio frames from startPos ms into the movie, cut at duration ms when that is above 0.
 * Frame handles are libgdiplus bitmaps (Mono's Bitmap.GetHbitmap), handed in upside down. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

typedef struct { int x, y, w, h; } GpRect;
typedef struct { unsigned w, h; int stride, format; unsigned char *scan0; uintptr_t reserved; char more[128]; } BitmapData;
extern int GdipGetImageWidth(void *image, unsigned *w);
extern int GdipGetImageHeight(void *image, unsigned *h);
extern int GdipBitmapLockBits(void *bitmap, const GpRect *rect, unsigned flags, int format, BitmapData *data);
extern int GdipBitmapUnlockBits(void *bitmap, BitmapData *data);
#define ImageLockModeRead 1
#define PixelFormat24bppRGB 0x21808

typedef struct { int64_t start, off; int rate, chans, spf, n; uint32_t *sizes; } Sound;
typedef struct {
    FILE *f; int w, h; unsigned char *world;
    int n; int64_t *offs, *durs;
    int nsnd; Sound *snd;
} Movie;

static char *unix_path(const char *p)
{
    char *s = strdup(p), *c;
    for (c = s; *c; c++) if (*c == '\\') *c = '/';
    return s;
}

void *CreateQTMovieFile(void) { return calloc(1, sizeof(Movie)); }

int64_t InitGraphicsWorld(Movie *m, void *hdc, void *bitmap, const char *tmpPath)
{
    unsigned w, h;
    char *path = unix_path(tmpPath);
    if (GdipGetImageWidth(bitmap, &w) || GdipGetImageHeight(bitmap, &h)) { free(path); return -1; }
    m->f = fopen(path, "wb+");
    free(path);
    if (!m->f) return -1;
    m->w = w; m->h = h;
    m->world = calloc((size_t)w * h, 3);
    /* ftyp, then an mdat with a 64-bit size filled in at DisposeQTMovieFile */
    fwrite("\0\0\0\x14" "ftypqt  \x20\x05\x03\0qt  " "\0\0\0\x01mdat\0\0\0\0\0\0\0\0", 1, 36, m->f);
    return 0;
}

int64_t AppendNewFrame(Movie *m, void *bitmap, int x, int y, int w, int h, int64_t durationMs)
{
    GpRect r = { 0, 0, w, h };
    BitmapData d;
    int row, col;
    if (!m->world) return -1;
    if (x + r.w > m->w) r.w = m->w - x;
    if (y + r.h > m->h) r.h = m->h - y;
    if (r.w <= 0 || r.h <= 0 || GdipBitmapLockBits(bitmap, &r, ImageLockModeRead, PixelFormat24bppRGB, &d)) return -1;
    for (row = 0; row < r.h; row++) {  /* bottom row first: flip back, BGR to RGB */
        unsigned char *src = d.scan0 + (size_t)(r.h - 1 - row) * d.stride;
        unsigned char *dst = m->world + ((size_t)(y + row) * m->w + x) * 3;
        for (col = 0; col < r.w; col++, src += 3, dst += 3) { dst[0] = src[2]; dst[1] = src[1]; dst[2] = src[0]; }
    }
    GdipBitmapUnlockBits(bitmap, &d);
    m->offs = realloc(m->offs, (m->n + 1) * sizeof(int64_t));
    m->durs = realloc(m->durs, (m->n + 1) * sizeof(int64_t));
    fseek(m->f, 0, SEEK_END);
    m->offs[m->n] = ftell(m->f);
    m->durs[m->n++] = durationMs;
    fwrite(m->world, 3, (size_t)m->w * m->h, m->f);
    return 0;
}

/* MPEG audio frame header: returns the frame's byte size, or 0 if p holds none. */
static int mp3_frame(const unsigned char *p, int *rate, int *chans, int *spf)
{
    static const int kbps1[] = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
    static const int kbps2[] = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
    static const int rates[] = { 44100, 48000, 32000 };
    int ver = (p[1] >> 3) & 3, br = p[2] >> 4, sr = (p[2] >> 2) & 3;
    if (p[0] != 0xFF || (p[1] & 0xE0) != 0xE0 || ver == 1 || ((p[1] >> 1) & 3) != 1 || br == 0 || br == 15 || sr == 3)
        return 0;
    *rate = rates[sr] >> (ver == 3 ? 0 : ver == 2 ? 1 : 2);
    *chans = (p[3] >> 6) == 3 ? 1 : 2;
    *spf = ver == 3 ? 1152 : 576;
    return (ver == 3 ? 144000 * kbps1[br] : 72000 * kbps2[br]) / *rate + ((p[2] >> 1) & 1);
}

int AddMP3Track(Movie *m, const char *mp3Path, int trackId, int64_t *startPos, int64_t *duration)
{
    FILE *in;
    unsigned char *buf;
    long len, i = 0;
    Sound s = { *startPos, 0 };
    int size, rate, chans, spf;
    char *path;
    if (!mp3Path || !*mp3Path || !m->f) return 0;
    path = unix_path(mp3Path);
    in = fopen(path, "rb");
    free(path);
    if (!in) { fprintf(stderr, "QTCreateMovie: cannot read %s\n", mp3Path); return 0; }
    fseek(in, 0, SEEK_END);
    len = ftell(in);
    buf = malloc(len + 4);
    fseek(in, 0, SEEK_SET);
    len = fread(buf, 1, len, in);
    fclose(in);
    memset(buf + len, 0, 4);
    if (len > 10 && !memcmp(buf, "ID3", 3))  /* skip an ID3v2 tag */
        i = 10 + ((buf[6] & 127) << 21 | (buf[7] & 127) << 14 | (buf[8] & 127) << 7 | (buf[9] & 127)) + (buf[5] & 16 ? 10 : 0);
    fseek(m->f, 0, SEEK_END);
    s.off = ftell(m->f);
    while (i + 4 <= len) {
        if (!(size = mp3_frame(buf + i, &rate, &chans, &spf))) { i++; continue; }
        if (i + size > len) break;
        if (!s.n) { s.rate = rate; s.chans = chans; s.spf = spf; }
        if (*duration > 0 && (int64_t)s.n * s.spf * 1000 / s.rate >= *duration) break;
        s.sizes = realloc(s.sizes, (s.n + 1) * sizeof(uint32_t));
        s.sizes[s.n++] = size;
        fwrite(buf + i, 1, size, m->f);
        i += size;
    }
    free(buf);
    if (!s.n) { fprintf(stderr, "QTCreateMovie: no MP3 frames in %s\n", mp3Path); return 0; }
    m->snd = realloc(m->snd, (m->nsnd + 1) * sizeof(Sound));
    m->snd[m->nsnd++] = s;
    return 1;
}

/* The movie atom, built in memory: each atom's size is filled in when it is closed. */
typedef struct { unsigned char *p; size_t n, cap; } Buf;
static void put(Buf *b, const void *v, size_t n)
{
    if (b->n + n > b->cap) b->p = realloc(b->p, b->cap = (b->n + n) * 2);
    memcpy(b->p + b->n, v, n);
    b->n += n;
}
static void be(Buf *b, uint64_t v, int bytes) { while (bytes--) { unsigned char c = v >> (8 * bytes); put(b, &c, 1); } }
static void zeros(Buf *b, int n) { while (n--) be(b, 0, 1); }
static size_t open_atom(Buf *b, const char *type) { size_t at = b->n; be(b, 0, 4); put(b, type, 4); return at; }
static void close_atom(Buf *b, size_t at)
{
    size_t size = b->n - at;
    b->p[at] = size >> 24; b->p[at + 1] = size >> 16; b->p[at + 2] = size >> 8; b->p[at + 3] = size;
}
static void matrix(Buf *b) { be(b, 0x10000, 4); zeros(b, 12); be(b, 0x10000, 4); zeros(b, 12); be(b, 0x40000000, 4); }

/* One track: tkhd, an edit list when it starts later than 0, mdia with its sample table. */
static void track(Buf *b, int id, int sound, int64_t startMs, int64_t lengthMs, int timescale, int64_t mediaLength,
                  const Movie *m, const Sound *s)
{
    size_t trak = open_atom(b, "trak"), at, mdia, minf, stbl, entry;
    int i, j;
    at = open_atom(b, "tkhd");
    be(b, 3, 4); zeros(b, 8); be(b, id, 4); zeros(b, 4); be(b, startMs + lengthMs, 4); zeros(b, 12);
    be(b, sound ? 0x100 : 0, 2); zeros(b, 2); matrix(b);
    be(b, sound ? 0 : (uint64_t)m->w << 16, 4); be(b, sound ? 0 : (uint64_t)m->h << 16, 4);
    close_atom(b, at);
    if (startMs > 0) {
        size_t edts = open_atom(b, "edts");
        at = open_atom(b, "elst");
        be(b, 0, 4); be(b, 2, 4);
        be(b, startMs, 4); be(b, 0xFFFFFFFF, 4); be(b, 0x10000, 4);
        be(b, lengthMs, 4); be(b, 0, 4); be(b, 0x10000, 4);
        close_atom(b, at);
        close_atom(b, edts);
    }
    mdia = open_atom(b, "mdia");
    at = open_atom(b, "mdhd");
    zeros(b, 12); be(b, timescale, 4); be(b, mediaLength, 4); zeros(b, 4);
    close_atom(b, at);
    at = open_atom(b, "hdlr");
    zeros(b, 4); put(b, "mhlr", 4); put(b, sound ? "soun" : "vide", 4); zeros(b, 13);
    close_atom(b, at);
    minf = open_atom(b, "minf");
    if (sound) { at = open_atom(b, "smhd"); zeros(b, 8); }
    else { at = open_atom(b, "vmhd"); be(b, 1, 4); be(b, 0x40, 2); zeros(b, 6); }
    close_atom(b, at);
    at = open_atom(b, "hdlr");
    zeros(b, 4); put(b, "dhlr", 4); put(b, "alis", 4); zeros(b, 13);
    close_atom(b, at);
    at = open_atom(b, "dinf");
    be(b, 28, 4); put(b, "dref", 4); zeros(b, 4); be(b, 1, 4); be(b, 12, 4); put(b, "alis", 4); be(b, 1, 4);
    close_atom(b, at);
    stbl = open_atom(b, "stbl");
    at = open_atom(b, "stsd");
    zeros(b, 4); be(b, 1, 4);
    entry = open_atom(b, sound ? ".mp3" : "raw ");
    zeros(b, 6); be(b, 1, 2); zeros(b, 8);
    if (sound) { be(b, s->chans, 2); be(b, 16, 2); zeros(b, 4); be(b, (uint64_t)s->rate << 16, 4); }
    else {
        zeros(b, 8); be(b, m->w, 2); be(b, m->h, 2); be(b, 0x480000, 4); be(b, 0x480000, 4); zeros(b, 4); be(b, 1, 2);
        zeros(b, 32); be(b, 24, 2); be(b, 0xFFFF, 2);
    }
    close_atom(b, entry);
    close_atom(b, at);
    at = open_atom(b, "stts");  /* runs of equal sample durations */
    zeros(b, 4);
    if (sound) { be(b, 1, 4); be(b, s->n, 4); be(b, s->spf, 4); }
    else {
        size_t count = b->n;
        int runs = 0;
        be(b, 0, 4);
        for (i = 0; i < m->n; i = j, runs++) {
            for (j = i; j < m->n && m->durs[j] == m->durs[i]; j++) {}
            be(b, j - i, 4); be(b, m->durs[i], 4);
        }
        b->p[count] = runs >> 24; b->p[count + 1] = runs >> 16; b->p[count + 2] = runs >> 8; b->p[count + 3] = runs;
    }
    close_atom(b, at);
    at = open_atom(b, "stsc");  /* video: a chunk per frame; sound: one chunk */
    zeros(b, 4); be(b, 1, 4); be(b, 1, 4); be(b, sound ? s->n : 1, 4); be(b, 1, 4);
    close_atom(b, at);
    at = open_atom(b, "stsz");
    zeros(b, 4);
    if (sound) { be(b, 0, 4); be(b, s->n, 4); for (i = 0; i < s->n; i++) be(b, s->sizes[i], 4); }
    else { be(b, (uint64_t)m->w * m->h * 3, 4); be(b, m->n, 4); }
    close_atom(b, at);
    at = open_atom(b, "co64");
    zeros(b, 4);
    if (sound) { be(b, 1, 4); be(b, s->off, 8); }
    else { be(b, m->n, 4); for (i = 0; i < m->n; i++) be(b, m->offs[i], 8); }
    close_atom(b, at);
    close_atom(b, stbl);
    close_atom(b, minf);
    close_atom(b, mdia);
    close_atom(b, trak);
}

/* Ends the movie in the .tmp file: mdat's size, then the movie atom after it. */
void DisposeQTMovieFile(Movie *m)
{
    if (m->f) {
        Buf b = { 0 };
        size_t moov, at;
        int64_t end, videoMs = 0, length, *soundMs = calloc(m->nsnd + 1, sizeof(int64_t));
        int i;
        fseek(m->f, 0, SEEK_END);
        end = ftell(m->f);
        fseek(m->f, 28, SEEK_SET);
        for (i = 7; i >= 0; i--) fputc((int)((end - 20) >> (8 * i)) & 255, m->f);
        for (i = 0; i < m->n; i++) videoMs += m->durs[i];
        length = videoMs;
        for (i = 0; i < m->nsnd; i++) {
            soundMs[i] = (int64_t)m->snd[i].n * m->snd[i].spf * 1000 / m->snd[i].rate;
            if (m->snd[i].start + soundMs[i] > length) length = m->snd[i].start + soundMs[i];
        }
        moov = open_atom(&b, "moov");
        at = open_atom(&b, "mvhd");
        zeros(&b, 12); be(&b, 1000, 4); be(&b, length, 4); be(&b, 0x10000, 4); be(&b, 0x100, 2); zeros(&b, 10);
        matrix(&b); zeros(&b, 24); be(&b, m->nsnd + 2, 4);
        close_atom(&b, at);
        track(&b, 1, 0, 0, videoMs, 1000, videoMs, m, NULL);
        for (i = 0; i < m->nsnd; i++)
            track(&b, i + 2, 1, m->snd[i].start, soundMs[i], m->snd[i].rate, (int64_t)m->snd[i].n * m->snd[i].spf, m, &m->snd[i]);
        close_atom(&b, moov);
        fseek(m->f, 0, SEEK_END);
        fwrite(b.p, 1, b.n, m->f);
        fclose(m->f);
        free(b.p);
        free(soundMs);
    }
    for (int i = 0; i < m->nsnd; i++) free(m->snd[i].sizes);
    free(m->snd); free(m->world); free(m->offs); free(m->durs); free(m);
}

/* The .tmp file already holds the whole movie: copy it to its destination. 0 = done. */
int FinalizeMovie(const char *srcMovieName, const char *dstMovieName)
{
    char *src = unix_path(srcMovieName), *dst = unix_path(dstMovieName), buf[65536];
    FILE *in = fopen(src, "rb"), *out = in ? fopen(dst, "wb") : NULL;
    size_t n;
    int result = in ? (out ? 0 : 2) : 1;
    while (!result && (n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n) result = 3;
    if (out && fclose(out) && !result) result = 3;
    if (in) fclose(in);
    free(src); free(dst);
    return result;
}
