/* Stand-in for the native simpleal audio device: buffers, plays, states and clock-driven play times; sounds nothing. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include "fpack.h"
#include "ogg.h"

enum { PLAYING = 101, PAUSED = 102, STOPPED = 103, PREPARE = 105, T_PCM = 1, T_STREAM = 2,
	E_NOT_INIT = -10104, E_BUF_FULL = -10101, E_BAD_BUF = -10102, E_PLAY_FULL = -10201, E_PLAY_BAD_BUF = -10202,
	E_INVALID_PLAY = -10203, E_NOT_PLAYING = -10205, E_NOT_STREAMING = -10308, E_NOT_FOUND = -10606 };
#define MAXBUF 1024
#define MAXPLAY 256
typedef struct { int pcmSize, frequency, channelCount, bitrate; float secTimeLength; int pcmSizePerSec; } INFO;
typedef struct { int used, key; INFO info; } Buf;
typedef struct { int used, key, type, buf, state, loop, byAll; float vol, pan, len; double base, start; } Play;
static Buf bufs[MAXBUF];
static Play plays[MAXPLAY];
static int inited, bufMax, playMax, nextKey = 1, lastPlay = -1;

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec * 1e-9; }

/* Length from an Ogg Vorbis (ogg.c); else 1 s. */
static void soundinfo(const unsigned char *b, int n, INFO *in)
{
	long rate = 0, ch = 2;
	double sec = ogg_seconds(b, n, &rate, &ch);
	in->frequency = rate > 0 ? (int)rate : 44100;
	in->channelCount = ch > 0 ? (int)ch : 2;
	in->bitrate = 16;
	in->secTimeLength = sec > 0 ? (float)sec : 1.0f;
	in->pcmSizePerSec = in->frequency * in->channelCount * 2;
	in->pcmSize = (int)(in->secTimeLength * in->pcmSizePerSec);
}

/* Current time of a play; a play that reaches its length (not looping) stops and frees its slot. */
static double ptime(Play *p)
{
	if (p->state != PLAYING) return p->base;
	double t = p->base + (now() - p->start);
	if (t < p->len) return t;
	if (p->loop && p->len > 0) return fmod(t, p->len);
	p->state = STOPPED; p->used = 0; p->base = 0;
	return p->len;
}
static Play *getp(int id) { if (id < 0 || id >= playMax || !plays[id].key) return NULL; ptime(&plays[id]); return &plays[id]; }
static Play *live(int id) { Play *p = getp(id); return (p && p->used) ? p : NULL; }
static Buf *getb(int id) { return (id >= 0 && id < bufMax && bufs[id].used) ? &bufs[id] : NULL; }

static int allocplay(int type, int buf, float len)
{
	for (int k = 1; k <= playMax; k++) {
		int id = (lastPlay + k) % playMax;
		Play *p = &plays[id];
		ptime(p);
		if (!p->used) {
			*p = (Play){ 1, nextKey++, type, buf, type == T_PCM ? PLAYING : PREPARE, 0, 0, 1, 0, len, 0, now() };
			return lastPlay = id;
		}
	}
	return E_PLAY_FULL;
}

static unsigned char *load(const char *uri, INFO *in)
{
	int n;
	unsigned char *b = fpack_load_any(uri, &n);
	if (b) soundinfo(b, n, in);
	return b;
}

unsigned char simpleal_is_activated(void) { return (unsigned char)inited; }
int simpleal_init(int bufferMax, int pMax, float frameRate)
{
	if (inited) return -10001;
	bufMax = (bufferMax <= 0 || bufferMax > MAXBUF) ? MAXBUF : bufferMax;
	playMax = (pMax <= 0 || pMax > MAXPLAY) ? MAXPLAY : pMax;
	inited = 1;
	return 0;
}
void simpleal_terminate(void) { memset(bufs, 0, sizeof bufs); memset(plays, 0, sizeof plays); inited = 0; lastPlay = -1; }
int simpleal_reset(void) { return 0; }
int simpleal_update(float elapsedTime) { for (int i = 0; i < playMax; i++) ptime(&plays[i]); return 0; }
void simpleal_update_lock(unsigned char lock_) { }
unsigned char simpleal_is_updating(void) { return 0; }

int simpleal_buffer_load_from_ov_oneshot_from_uri(const char *uri, int uriLen)
{
	INFO in;
	unsigned char *b;
	int id = 0;
	if (!inited) return E_NOT_INIT;
	while (id < bufMax && bufs[id].used) id++;
	if (id == bufMax) return E_BUF_FULL;
	if (!(b = load(uri, &in))) return E_NOT_FOUND;
	free(b);
	bufs[id] = (Buf){ 1, nextKey++, in };
	return id;
}
int simpleal_buffer_load_from_ov_streaming_from_uri(const char *uri, int uriLen, int count, int forceCount, float unitTime)
{
	INFO in;
	unsigned char *b;
	if (!inited) return E_NOT_INIT;
	if (!(b = load(uri, &in))) return E_NOT_FOUND;
	free(b);
	return allocplay(T_STREAM, -1, in.secTimeLength);
}
int simpleal_buffer_release(int bufferId)
{
	Buf *b = getb(bufferId);
	if (!b) return E_BAD_BUF;
	for (int i = 0; i < playMax; i++)
		if (plays[i].used && plays[i].type == T_PCM && plays[i].buf == bufferId) { plays[i].used = 0; plays[i].state = STOPPED; }
	b->used = 0;
	return 0;
}
int simpleal_buffer_unique_key(int bufferId) { Buf *b = getb(bufferId); return b ? b->key : E_BAD_BUF; }
void *simpleal_buffer_info(int bufferId) { Buf *b = getb(bufferId); return b ? &b->info : NULL; }

int simpleal_play_advanced(int bufferId, unsigned char loop, float volume, float secOffset, float left_right)
{
	Buf *b = getb(bufferId);
	if (!b) return E_PLAY_BAD_BUF;
	int id = allocplay(T_PCM, bufferId, b->info.secTimeLength);
	if (id < 0) return id;
	Play *p = &plays[id];
	p->loop = loop; p->vol = volume; p->pan = left_right;
	p->base = (secOffset > 0 && secOffset < p->len) ? secOffset : 0;
	return id;
}
int simpleal_streaming_play(int playId, unsigned char loop, float volume, float secOffset)
{
	Play *p = live(playId);
	if (!p || p->type != T_STREAM) return E_NOT_STREAMING;
	p->loop = loop; p->vol = volume; p->byAll = 0;
	p->base = (secOffset > 0 && secOffset < p->len) ? secOffset : 0;
	p->start = now(); p->state = PLAYING;
	return playId;
}
int simpleal_stop(int playId) { Play *p = live(playId); if (!p) return E_NOT_PLAYING; p->used = 0; p->state = STOPPED; p->base = 0; return 0; }
int simpleal_pause(int playId)
{
	Play *p = live(playId);
	if (!p || p->state != PLAYING) return E_NOT_PLAYING;
	p->base = ptime(p); p->state = PAUSED; p->byAll = 0;
	return 0;
}
int simpleal_resume(int playId)
{
	Play *p = live(playId);
	if (!p || p->state != PAUSED) return E_NOT_PLAYING;
	p->start = now(); p->state = PLAYING;
	return 0;
}
int simpleal_get_state(int playId) { Play *p = getp(playId); return p ? p->state : E_INVALID_PLAY; }
int simpleal_get_play_type(int playId) { Play *p = live(playId); return p ? p->type : 0; }
int simpleal_get_unique_key(int playId) { Play *p = live(playId); return p ? p->key : E_INVALID_PLAY; }
int simpleal_is_valid(int playId, int uniqueKey) { Play *p = live(playId); return (p && p->key == uniqueKey) ? 0 : E_INVALID_PLAY; }
int simpleal_stop_all(void) { for (int i = 0; i < playMax; i++) simpleal_stop(i); return 0; }
int simpleal_stop_pcm_all(void) { for (int i = 0; i < playMax; i++) if (plays[i].type == T_PCM) simpleal_stop(i); return 0; }
void simpleal_pause_all(unsigned char pause)
{
	for (int i = 0; i < playMax; i++) {
		Play *p = live(i);
		if (!p) continue;
		if (pause && p->state == PLAYING) { simpleal_pause(i); p->byAll = 1; }
		else if (!pause && p->byAll) { simpleal_resume(i); p->byAll = 0; }
	}
}
float simpleal_get_volume(int playId) { Play *p = live(playId); return p ? p->vol : E_NOT_PLAYING; }
int simpleal_volume(int playId, float volume) { Play *p = live(playId); if (!p) return E_NOT_PLAYING; p->vol = volume; return 0; }
float simpleal_get_sec_time_total(int playId) { Play *p = live(playId); return p ? p->len : E_NOT_PLAYING; }
float simpleal_get_sec_time(int playId) { Play *p = live(playId); return p ? (float)ptime(p) : E_NOT_PLAYING; }
int simpleal_set_sec_time(int playId, float st)
{
	Play *p = live(playId);
	if (!p) return E_NOT_PLAYING;
	p->base = (st > 0 && st < p->len) ? st : 0;
	p->start = now();
	return 0;
}
float simpleal_get_normalized_time(int playId) { Play *p = live(playId); return (p && p->len > 0) ? (float)(ptime(p) / p->len) : 0; }
int simpleal_set_normalized_time(int playId, float nt) { Play *p = live(playId); return p ? simpleal_set_sec_time(playId, nt * p->len) : E_NOT_PLAYING; }
