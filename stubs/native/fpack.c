/* Stand-in for the native fpack pack library: a pack is a plain tar archive, read whole at open. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "fpack.h"

#define MAXPACK 16
typedef struct { char *name; long off; int size, commit, loaded; } Ent;
typedef struct { int used, n; char *loc; unsigned char *data; long len; Ent *ent; } Pack;
static Pack packs[MAXPACK];
static int inited, poolMax;

static unsigned char *readfile(const char *path, long *len)
{
	FILE *f = fopen(path, "rb");
	unsigned char *b = NULL;
	if (!f) return NULL;
	fseek(f, 0, SEEK_END);
	*len = ftell(f);
	fseek(f, 0, SEEK_SET);
	if (*len >= 0 && (b = malloc(*len + 1)) && fread(b, 1, *len, f) != (size_t)*len) { free(b); b = NULL; }
	fclose(f);
	return b;
}

static long octal(const unsigned char *s, int n)
{
	char t[16];
	memcpy(t, s, n); t[n] = 0;
	return strtol(t, NULL, 8);
}

/* Lists the regular files of a ustar/gnu/pax tar; long names come from 'L' and pax 'x' headers. */
static int parse(Pack *p)
{
	char lname[1024] = "";
	int cap = 0;
	for (long o = 0; o + 512 <= p->len && p->data[o]; ) {
		unsigned char *h = p->data + o;
		long sum = 0, sz = octal(h + 124, 12), d = o + 512;
		for (int i = 0; i < 512; i++) sum += (i >= 148 && i < 156) ? ' ' : h[i];
		if (sum != octal(h + 148, 8) || sz < 0 || d + sz > p->len) return -1;
		char t = h[156];
		if (t == 'L') {
			snprintf(lname, sizeof lname, "%.*s", (int)sz, (char *)p->data + d);
		} else if (t == 'x') {
			for (char *s = (char *)p->data + d, *e = s + sz, *q; s < e; ) {
				long n = strtol(s, &q, 10);
				if (n <= 0) break;
				if (!strncmp(q + 1, "path=", 5)) snprintf(lname, sizeof lname, "%.*s", (int)(s + n - 1 - (q + 6)), q + 6);
				s += n;
			}
		} else {
			if (t == '0' || t == 0 || t == '7') {
				char name[1024], *nm = name;
				if (lname[0]) snprintf(name, sizeof name, "%s", lname);
				else if (h[345] && !memcmp(h + 257, "ustar", 6)) snprintf(name, sizeof name, "%.155s/%.100s", h + 345, h);
				else snprintf(name, sizeof name, "%.100s", h);
				while (*nm == '/' || (nm[0] == '.' && nm[1] == '/')) nm += (*nm == '/') ? 1 : 2;
				if (p->n == cap) p->ent = realloc(p->ent, (cap = cap * 2 + 16) * sizeof(Ent));
				p->ent[p->n++] = (Ent){ strdup(nm), d, (int)sz, 0, 0 };
			}
			lname[0] = 0;
		}
		o = d + (sz + 511) / 512 * 512;
	}
	return 0;
}

static Pack *get(int id) { return (id >= 0 && id < MAXPACK && packs[id].used) ? &packs[id] : NULL; }
static Ent *ent(int id, int index) { Pack *p = get(id); return (p && index >= 0 && index < p->n) ? &p->ent[index] : NULL; }

int fpack_is_init(void) { return inited; }
int fpack_initialize(unsigned int max)
{
	if (inited) return -10001;
	poolMax = (max == 0 || max > MAXPACK) ? MAXPACK : (int)max;
	inited = 1;
	return 0;
}
int fpack_is_opened(int id) { return get(id) != NULL; }

int fpack_close(int id)
{
	Pack *p = get(id);
	if (!p) return -1;
	for (int i = 0; i < p->n; i++) free(p->ent[i].name);
	free(p->ent); free(p->data); free(p->loc);
	memset(p, 0, sizeof *p);
	return 0;
}
int fpack_close_all(void) { for (int i = 0; i < MAXPACK; i++) fpack_close(i); return 0; }
void fpack_terminate(void) { fpack_close_all(); inited = 0; }

int fpack_open(int locLen, const char *location, int ioType, void *extraIo, void *extraImpl)
{
	int id = 0;
	if (!inited || !location) return -20001;
	while (id < poolMax && packs[id].used) id++;
	if (id == poolMax) return -20004;
	Pack *p = &packs[id];
	if (!(p->data = readfile(location, &p->len))) return -20002;
	if (parse(p) < 0) {
		for (int i = 0; i < p->n; i++) free(p->ent[i].name);
		free(p->ent); free(p->data);
		memset(p, 0, sizeof *p);
		return -20003;
	}
	p->loc = strdup(location);
	p->used = 1;
	return id;
}

int fpack_get_pool_count(void) { return poolMax; }
int fpack_get_open_count(void) { int n = 0; for (int i = 0; i < MAXPACK; i++) n += packs[i].used; return n; }
const char *fpack_get_location(int id) { Pack *p = get(id); return p ? p->loc : NULL; }
int fpack_get_index_count(int id) { Pack *p = get(id); return p ? p->n : -1; }

int fpack_search_index(int id, int subPathLen, const char *subPath)
{
	Pack *p = get(id);
	if (!p) return -1;
	while (*subPath == '/') subPath++;
	for (int i = 0; i < p->n; i++)
		if (!strcmp(p->ent[i].name, subPath)) return i;
	return -50001;
}

/* fpk://<id>:/<sub path> */
FPACK_URI_PARSE_INFO fpack_uri_parse(int uriLen, const char *uri, int checkIndex)
{
	FPACK_URI_PARSE_INFO r = { -30001, -1, 0, -1 };
	char *q;
	if (!uri || strncasecmp(uri, "fpk://", 6)) return r;
	r.id = (int)strtol(uri + 6, &q, 10);
	if (q == uri + 6 || *q != ':') return r;
	q++;
	while (*q == '/') q++;
	r.subPathStart = (int)(q - uri);
	r.ret = 0;
	if (checkIndex) {
		r.index = fpack_search_index(r.id, (int)strlen(q), q);
		if (r.index < 0) { r.ret = r.index; r.index = -1; }
	}
	return r;
}

int fpack_index_is_valid(int id, int index) { return ent(id, index) ? 0 : -40001; }
int fpack_index_commit(int id, int index) { Ent *e = ent(id, index); if (!e) return -40001; e->commit = 1; return 0; }
int fpack_index_decommit(int id, int index) { Ent *e = ent(id, index); if (!e) return -40001; e->commit = e->loaded = 0; return 0; }
int fpack_index_is_commits(int id, int index) { Ent *e = ent(id, index); return e && e->commit; }
int fpack_index_load(int id, int index)
{
	Ent *e = ent(id, index);
	if (!e) return -40001;
	if (!e->commit) return -40003;
	e->loaded = 1;
	return 0;
}
int fpack_index_unload(int id, int index) { Ent *e = ent(id, index); if (!e) return -40001; e->loaded = 0; return 0; }
int fpack_index_is_loaded(int id, int index) { Ent *e = ent(id, index); return e && e->loaded; }
void *fpack_index_get_raw_data(int id, int index) { Ent *e = ent(id, index); return e ? packs[id].data + e->off : NULL; }
void *fpack_index_get_bytes(int id, int index) { Ent *e = ent(id, index); return (e && e->loaded) ? packs[id].data + e->off : NULL; }
const char *fpack_index_get_sub_path_simple(int id, int index) { Ent *e = ent(id, index); return e ? e->name : NULL; }
int fpack_index_get_size_of_file(int id, int index) { Ent *e = ent(id, index); return e ? e->size : -40001; }
int fpack_index_get_size_of_bytes(int id, int index) { return fpack_index_get_size_of_file(id, index); }

unsigned char *fpack_load_any(const char *uri, int *size)
{
	unsigned char *b;
	long len;
	*size = 0;
	if (!uri) return NULL;
	if (!strncasecmp(uri, "fpk://", 6)) {
		FPACK_URI_PARSE_INFO i = fpack_uri_parse(0, uri, 1);
		Ent *e = (i.ret < 0) ? NULL : ent(i.id, i.index);
		if (!e || !(b = malloc(e->size + 1))) return NULL;
		memcpy(b, packs[i.id].data + e->off, e->size);
		*size = e->size;
		return b;
	}
	if (!strncasecmp(uri, "file://", 7)) uri += 7;
	if ((b = readfile(uri, &len))) *size = (int)len;
	return b;
}
