/*
 * Stand-in for Windows' gdi32.dll, used through a dllmap in Sylavel.EmfToXaml.dll.config.
 * It does for real only what Sylavel.EmfToXaml.Interop.GDI32 declares: metafile handles,
 * header copies and record enumeration. The renderer is not rebuilt: playing a record draws nothing.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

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
	int nHandles = *(uint16_t *)(m->data + 48);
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
