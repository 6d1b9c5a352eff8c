/* The Ogg Vorbis length reading shared by the native stand-ins: compiled into libsimpleal.so and libPlatformSystem.so. */
#include <string.h>
#include <stdint.h>
#include "ogg.h"

double ogg_seconds(const unsigned char *b, int n, long *rate, long *ch)
{
	int64_t gran = -1;
	const unsigned char *p = b + 27 + (n > 27 ? b[26] : 0);
	if (n <= 27 || p + 16 > b + n || memcmp(b, "OggS", 4) || p[0] != 1 || memcmp(p + 1, "vorbis", 6)) return 0;
	*ch = p[11];
	*rate = p[12] | p[13] << 8 | p[14] << 16 | (long)p[15] << 24;
	for (int i = n - 27; i >= 0 && gran <= 0; i--)
		if (!memcmp(b + i, "OggS", 4) && !b[i + 4]) { gran = 0; for (int k = 7; k >= 0; k--) gran = gran << 8 | b[i + 6 + k]; }
	return *rate > 0 && gran > 0 ? (double)gran / *rate : 0;
}
