/*
 * Stand-in for Windows' gdi32.dll, used through a dllmap in Sylavel.EmfToXaml.dll.config.
 * It does for real only what Sylavel.EmfToXaml.Interop.GDI32 declares: metafile handles,
 * header copies, record enumeration and the WMF to EMF conversion of the records the library reads.
 * The renderer is not rebuilt: playing a record draws nothing.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EMR_HEADER 1
#define EMR_EOF 14
#define ENHMETA_SIGNATURE 0x464D4520u

typedef int (*ENHMFENUMPROC)(void *hdc, void *lpHTable, void *lpEMFR, int nObj, void *lpData);

/* A metafile handle: the EMF records, or the WMF bytes of an HMETAFILE */
typedef struct metafile {
	struct metafile *next;
	void *key;
	uint8_t *data;
	uint32_t size;
} metafile;

static metafile *handles;
static int graphics_mode = 1;

static uint32_t rd32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static int16_t rd16(const uint8_t *p) { return (int16_t)(p[0] | p[1] << 8); }

static metafile *add_handle(uint8_t *data, uint32_t size, void *key)
{
	metafile *m = calloc(1, sizeof(metafile));
	m->data = data;
	m->size = size;
	m->key = key ? key : m;
	m->next = handles;
	handles = m;
	return m;
}

static metafile *find_handle(void *key)
{
	for (metafile *m = handles; m; m = m->next)
		if (key && m->key == key)
			return m;
	return NULL;
}

/* Frees a handle of GetEnhMetaFile, GetMetaFile or SetMetaFileBitsEx; 0 for an unknown one */
static int delete_handle(void *key)
{
	for (metafile **p = &handles; *p; p = &(*p)->next)
		if (key && (*p)->key == key) {
			metafile *m = *p;
			*p = m->next;
			free(m->data);
			free(m);
			return 1;
		}
	return 0;
}

int DeleteEnhMetaFile(void *hemf) { return delete_handle(hemf); }

int DeleteMetaFile(void *hmf) { return delete_handle(hmf); }

static uint8_t *read_file(const char *path, uint32_t *size)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	long n = ftell(f);
	fseek(f, 0, SEEK_SET);
	uint8_t *data = malloc(n > 0 ? n : 1);
	if (n <= 0 || fread(data, 1, n, f) != (size_t)n) {
		free(data);
		data = NULL;
	}
	fclose(f);
	*size = (uint32_t)n;
	return data;
}

static int is_emf(const uint8_t *data, uint32_t size)
{
	return size >= 88 && rd32(data) == EMR_HEADER && rd32(data + 40) == ENHMETA_SIGNATURE
		&& rd32(data + 4) >= 88 && rd32(data + 4) <= size;
}

void *GetEnhMetaFile(const char *path)
{
	uint32_t size;
	uint8_t *data = read_file(path, &size);
	if (!data || !is_emf(data, size)) {
		free(data);
		return NULL;
	}
	return add_handle(data, size, NULL);
}

uint32_t GetEnhMetaFileHeader(void *hemf, uint32_t cbBuffer, void *lpemh)
{
	metafile *m = find_handle(hemf);
	if (!m || !is_emf(m->data, m->size))
		return 0;
	uint32_t n = rd32(m->data + 4);
	if (!lpemh)
		return n;
	if (cbBuffer < n)
		n = cbBuffer;
	memcpy(lpemh, m->data, n);
	return n;
}

int EnumEnhMetaFile(void *hdc, void *hemf, ENHMFENUMPROC proc, void *lpData, void *lpRect)
{
	(void)lpRect;
	metafile *m = find_handle(hemf);
	if (!m || !proc || !is_emf(m->data, m->size))
		return 0;
	int nHandles = *(uint16_t *)(m->data + 56);
	if (nHandles < 1)
		nHandles = 1;
	void **table = calloc(nHandles, sizeof(void *));
	table[0] = hemf;
	int result = 1;
	uint32_t pos = 0;
	while (pos + 8 <= m->size) {
		uint32_t type = rd32(m->data + pos), n = rd32(m->data + pos + 4);
		if (n < 8 || n % 4 || n > m->size - pos) {
			result = 0;
			break;
		}
		if (!proc(hdc, table, m->data + pos, nHandles, lpData)) {
			result = 0;
			break;
		}
		if (type == EMR_EOF)
			break;
		pos += n;
	}
	free(table);
	return result;
}

int PlayEnhMetaFileRecord(void *hdc, void *lpHandletable, const void *lpEnhMetaRecord, int nHandles)
{
	(void)hdc; (void)lpHandletable; (void)lpEnhMetaRecord; (void)nHandles;
	return 1;
}

int SetGraphicsMode(void *hdc, int mode)
{
	(void)hdc;
	int old = graphics_mode;
	graphics_mode = mode;
	return old;
}

void *GetStockObject(uint32_t index)
{
	return (void *)(uintptr_t)(0x80000000u | index);
}

/* WMF: HMETAFILE handles hold the WMF bytes, header first */

static int is_wmf(const uint8_t *data, uint32_t size)
{
	return size >= 18 && (rd16(data) == 1 || rd16(data) == 2) && rd16(data + 2) == 9;
}

static void *wmf_handle(const uint8_t *bits, uint32_t size)
{
	if (!bits || !is_wmf(bits, size))
		return NULL;
	uint8_t *data = malloc(size);
	memcpy(data, bits, size);
	return add_handle(data, size, NULL);
}

void *GetMetaFile(const char *path)
{
	uint32_t size;
	uint8_t *data = read_file(path, &size);
	if (!data || !is_wmf(data, size)) {
		free(data);
		return NULL;
	}
	return add_handle(data, size, NULL);
}

void *SetMetaFileBitsEx(uint32_t size, const uint8_t *bits)
{
	return wmf_handle(bits, size);
}

uint32_t GetMetaFileBitsEx(void *hmf, uint32_t size, uint8_t **bits)
{
	metafile *m = find_handle(hmf);
	if (!m || !is_wmf(m->data, m->size))
		return 0;
	if (bits && *bits) {
		if (size < m->size)
			return 0;
		memcpy(*bits, m->data, m->size);
	}
	return m->size;
}

/* The EMF being written by SetWinMetaFileBits */
typedef struct {
	uint8_t *p;
	uint32_t n, cap, records, start;
	int32_t bounds[4];
	int drawn;
} emf_out;

static void put32(emf_out *o, uint32_t v)
{
	if (o->n + 4 > o->cap) {
		o->cap = o->cap * 2 + 256;
		o->p = realloc(o->p, o->cap);
	}
	memcpy(o->p + o->n, &v, 4);
	o->n += 4;
}

static void begin(emf_out *o, uint32_t type)
{
	o->start = o->n;
	put32(o, type);
	put32(o, 0);
}

static void end(emf_out *o)
{
	uint32_t size = o->n - o->start;
	memcpy(o->p + o->start + 4, &size, 4);
	o->records++;
}

static void record(emf_out *o, uint32_t type, int n, const int32_t *v)
{
	begin(o, type);
	for (int i = 0; i < n; i++)
		put32(o, (uint32_t)v[i]);
	end(o);
}

static void put_points16(emf_out *o, const uint8_t *w, int count)
{
	for (int i = 0; i < count; i++)
		put32(o, (uint16_t)rd16(w + 4 * i) | (uint32_t)(uint16_t)rd16(w + 4 * i + 2) << 16);
}

static void add_bounds(emf_out *o, const int32_t *r)
{
	for (int k = 0; k < 4; k++)
		if (!o->drawn || (k < 2 ? r[k] < o->bounds[k] : r[k] > o->bounds[k]))
			o->bounds[k] = r[k];
	o->drawn = 1;
}

/* Bounds of count points (x, y words), kept in r and added to the drawing's bounds */
static void point_bounds(emf_out *o, const uint8_t *w, int count, int32_t *r)
{
	for (int i = 0; i < count; i++) {
		int32_t x = rd16(w + 4 * i), y = rd16(w + 4 * i + 2);
		if (i == 0 || x < r[0]) r[0] = x;
		if (i == 0 || y < r[1]) r[1] = y;
		if (i == 0 || x > r[2]) r[2] = x;
		if (i == 0 || y > r[3]) r[3] = y;
	}
	if (count > 0)
		add_bounds(o, r);
}

static int take_slot(uint8_t *slots, int *nslots)
{
	int i = 0;
	while (i < 65535 && slots[i])
		i++;
	slots[i] = 1;
	if (i + 1 > *nslots)
		*nslots = i + 1;
	return i + 1;
}

typedef int (*GdipCreateMetafileFromFileFunc)(const uint16_t *file, void **metafile);

/* libgdiplus' own metafile object for the EMF bytes, through a temporary file */
static void *gdiplus_metafile(const uint8_t *data, uint32_t size)
{
	static GdipCreateMetafileFromFileFunc create;
	if (!create) {
		void *lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
		if (!lib || !(create = (GdipCreateMetafileFromFileFunc)dlsym(lib, "GdipCreateMetafileFromFile")))
			return NULL;
	}
	char path[] = "/tmp/gdi32-emf-XXXXXX";
	int fd = mkstemp(path);
	if (fd < 0)
		return NULL;
	void *metafile = NULL;
	if (write(fd, data, size) == (ssize_t)size) {
		uint16_t wpath[sizeof path];
		for (size_t i = 0; i < sizeof path; i++)
			wpath[i] = (uint8_t)path[i];
		if (create(wpath, &metafile) != 0)
			metafile = NULL;
	}
	close(fd);
	unlink(path);
	return metafile;
}

void *SetWinMetaFileBits(uint32_t size, const uint8_t *bits, void *hdcRef, void *lpmfp)
{
	(void)hdcRef; (void)lpmfp;
	if (!bits || !is_wmf(bits, size))
		return NULL;
	emf_out o = { 0 };
	for (int i = 0; i < 27; i++)
		put32(&o, 0);
	uint8_t slots[65536] = { 0 };
	int nslots = 0;
	uint32_t pos = rd16(bits + 2) * 2;
	while (pos + 6 <= size) {
		uint32_t words = rd32(bits + pos);
		uint16_t fn = (uint16_t)rd16(bits + pos + 4);
		if (fn == 0 || words < 3 || words > (size - pos) / 2)
			break;
		const uint8_t *w = bits + pos + 6;
		int nw = words - 3, n, i;
		int32_t v[4], r[4] = { 0 };
		pos += words * 2;
#define W(k) ((k) < nw ? rd16(w + 2 * (k)) : 0)
#define COLOR(k) ((uint32_t)(uint16_t)W(k) | (uint32_t)(uint16_t)W((k) + 1) << 16)
		switch (fn) {
		case 0x0201: v[0] = COLOR(0); record(&o, 25, 1, v); break;	/* SetBkColor */
		case 0x0209: v[0] = COLOR(0); record(&o, 24, 1, v); break;	/* SetTextColor */
		case 0x0102: v[0] = W(0); record(&o, 18, 1, v); break;	/* SetBkMode */
		case 0x0103: v[0] = W(0); record(&o, 17, 1, v); break;	/* SetMapMode */
		case 0x0104: v[0] = W(0); record(&o, 20, 1, v); break;	/* SetROP2 */
		case 0x0106: v[0] = W(0); record(&o, 19, 1, v); break;	/* SetPolyFillMode */
		case 0x020B: case 0x020C: case 0x020D: case 0x020E:	/* SetWindowOrg/Ext, SetViewportOrg/Ext: y, x */
			v[0] = W(1); v[1] = W(0);
			record(&o, fn == 0x020B ? 10 : fn == 0x020C ? 9 : fn == 0x020D ? 12 : 11, 2, v);
			break;
		case 0x02FA:	/* CreatePenIndirect: style, width, color */
			begin(&o, 38);
			put32(&o, take_slot(slots, &nslots));
			put32(&o, (uint16_t)W(0)); put32(&o, W(1)); put32(&o, W(2)); put32(&o, COLOR(3));
			end(&o);
			break;
		case 0x02FC:	/* CreateBrushIndirect: style, color, hatch */
			begin(&o, 39);
			put32(&o, take_slot(slots, &nslots));
			put32(&o, (uint16_t)W(0)); put32(&o, COLOR(1)); put32(&o, (uint16_t)W(3));
			end(&o);
			break;
		case 0x00F7:	/* CreatePalette: version, entries */
			n = (uint16_t)W(1);
			if (n > (nw - 2) / 2)
				n = (nw - 2) / 2;
			begin(&o, 49);
			put32(&o, take_slot(slots, &nslots));
			put32(&o, (uint16_t)W(0) | (uint32_t)n << 16);
			for (i = 0; i < n; i++)
				put32(&o, COLOR(2 + 2 * i));
			end(&o);
			break;
		case 0x00F8: case 0x0142: case 0x01F9: case 0x02FB: case 0x06FF:	/* other objects: a slot, no record */
			take_slot(slots, &nslots);
			break;
		case 0x012D: case 0x0234: case 0x01F0:	/* SelectObject, SelectPalette, DeleteObject */
			v[0] = (uint16_t)W(0) + 1;
			record(&o, fn == 0x012D ? 37 : fn == 0x0234 ? 48 : 40, 1, v);
			if (fn == 0x01F0)
				slots[(uint16_t)W(0)] = 0;
			break;
		case 0x0418:	/* Ellipse: bottom, right, top, left */
			v[0] = W(3); v[1] = W(2); v[2] = W(1); v[3] = W(0);
			record(&o, 42, 4, v);
			add_bounds(&o, v);
			break;
		case 0x0324:	/* Polygon: count, points */
			n = W(0) < 0 ? 0 : W(0);
			if (n > (nw - 1) / 2)
				n = (nw - 1) / 2;
			point_bounds(&o, w + 2, n, r);
			begin(&o, 86);
			for (i = 0; i < 4; i++)
				put32(&o, r[i]);
			put32(&o, n);
			put_points16(&o, w + 2, n);
			end(&o);
			break;
		case 0x0538: {	/* PolyPolygon: polygons, counts, points */
			int polys = W(0) < 0 ? 0 : W(0), total = 0;
			if (polys > nw - 1)
				polys = nw - 1;
			for (i = 0; i < polys; i++)
				total += (uint16_t)W(1 + i);
			if (total > (nw - 1 - polys) / 2)
				total = (nw - 1 - polys) / 2;
			const uint8_t *pts = w + 2 + 2 * polys;
			point_bounds(&o, pts, total, r);
			begin(&o, 91);
			for (i = 0; i < 4; i++)
				put32(&o, r[i]);
			put32(&o, polys);
			put32(&o, total);
			for (i = 0; i < polys; i++)
				put32(&o, (uint16_t)W(1 + i));
			put_points16(&o, pts, total);
			end(&o);
			break;
		}
		}
#undef W
#undef COLOR
	}
	int32_t eof[3] = { 0, 16, 20 };
	record(&o, 14, 3, eof);

	/* The header: bounds from the records, frame in .01 mm for a 96 dpi device */
	int32_t header[27] = { EMR_HEADER, 108, o.bounds[0], o.bounds[1], o.bounds[2], o.bounds[3],
		o.bounds[0] * 2540 / 96, o.bounds[1] * 2540 / 96, o.bounds[2] * 2540 / 96, o.bounds[3] * 2540 / 96,
		(int32_t)ENHMETA_SIGNATURE, 0x10000, (int32_t)o.n, (int32_t)o.records + 1, nslots + 1, 0, 0, 0,
		1024, 768, 271, 203, 0, 0, 0, 271000, 203000 };
	memcpy(o.p, header, sizeof header);
	void *key = gdiplus_metafile(o.p, o.n);
	if (!key) {
		free(o.p);
		return NULL;
	}
	add_handle(o.p, o.n, key);
	return key;
}
