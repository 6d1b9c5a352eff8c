/* Stand-in for the fpack pack library's header: what simpleal.c, gpuv.c and PlatformSystem.c call of it. */
#ifndef FPACK_H
#define FPACK_H
typedef struct { int ret, id, subPathStart, index; } FPACK_URI_PARSE_INFO;
FPACK_URI_PARSE_INFO fpack_uri_parse(int uriLen, const char *uri, int checkIndex);
/* Reads a plain path, a file:// URL or an fpk://id:/sub entry into a malloc'd copy (NULL when missing). */
unsigned char *fpack_load_any(const char *uri, int *size);
int fpack_open(int locLen, const char *location, int ioType, void *extraIo, void *extraImpl);
int fpack_close(int id);
#endif
