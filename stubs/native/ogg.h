/* The Ogg Vorbis length reading shared by the native stand-ins (ogg.c, compiled into libsimpleal.so and libPlatformSystem.so). */
#ifndef OGG_H
#define OGG_H
/* Seconds of an Ogg Vorbis in b[0..n): the last page's granule position / the identification header's rate; 0 when
   unread. *rate and *ch get the header's values where it has one. */
double ogg_seconds(const unsigned char *b, int n, long *rate, long *ch);
#endif
