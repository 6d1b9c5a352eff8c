/* Stand-in for the native gpuv video renderer: opens a file or fpk:// entry, plays a fixed 3 s by update time, draws nothing. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "fpack.h"

enum { STOP = 101, PLAYING = 102, PAUSED = 103, END = 104, MAXV = 8 };
#define LENGTH 3.0
#define FPS 30.0
#pragma pack(push, 1)
typedef struct {
	int playId, playType, sourceId, state;
	double time, timeLength, timeFps, timeOneFrameDur, time4FrameDur, time10FrameDur;
	int option, pixelFmt;
	unsigned int width, widthPow2; float widthTexCoord;
	unsigned int height, heightPow2; float heightTexCoord;
	void *advanced;
} PLAY_INFO;
#pragma pack(pop)
/* One slot per video: its source, play and render ids are the slot index. */
typedef struct { int src, play, render, loop; PLAY_INFO info; } V;
static V vs[MAXV];
static int opened;

static V *getv(int id, int play) { return (id >= 0 && id < MAXV && (play ? vs[id].play : vs[id].src)) ? &vs[id] : NULL; }

int gpuv_open(int sourceMax, int playMax, int renderMax) { if (opened) return -10001; opened = 1; return 0; }
void gpuv_close(void) { memset(vs, 0, sizeof vs); opened = 0; }
int gpuv_update(double dt)
{
	for (int i = 0; i < MAXV; i++) {
		PLAY_INFO *p = &vs[i].info;
		if (!vs[i].play || p->state != PLAYING) continue;
		p->time += dt;
		if (p->time >= LENGTH) {
			if (vs[i].loop) p->time = fmod(p->time, LENGTH);
			else { p->time = LENGTH; p->state = END; }
		}
	}
	return 0;
}

int gpuv_source_open_from_uri(const char *uri, int uriLen, int sourceStart, int sourceSize)
{
	int n, id = 0;
	unsigned char *b;
	if (!opened) return -10103;
	while (id < MAXV && vs[id].src) id++;
	if (id == MAXV) return -10101;
	if (!(b = fpack_load_any(uri, &n))) return -10106;
	free(b);
	memset(&vs[id], 0, sizeof(V));
	vs[id].src = 1;
	return id;
}
int gpuv_source_close(int id) { V *v = getv(id, 0); if (!v) return -10102; memset(v, 0, sizeof *v); return 0; }

int gpuv_play_open_advanced(int sourceId, int playType, unsigned char start, unsigned char loop, double time)
{
	V *v = getv(sourceId, 0);
	if (!v) return -10202;
	if (v->play) return -10201;
	v->play = 1; v->loop = loop;
	v->info = (PLAY_INFO){ sourceId, playType, sourceId, start ? PLAYING : STOP, time > 0 && time < LENGTH ? time : 0,
		LENGTH, FPS, 1 / FPS, 4 / FPS, 10 / FPS, 0, 1, 16, 16, 1.0f, 16, 16, 1.0f, NULL };
	return sourceId;
}
void *gpuv_play_info(int playId) { V *v = getv(playId, 1); return v ? &v->info : NULL; }
int gpuv_play_close(int playId) { V *v = getv(playId, 1); if (!v) return -10202; v->play = v->render = 0; return 0; }
int gpuv_play_state(int playId) { V *v = getv(playId, 1); return v ? v->info.state : -10202; }
unsigned char gpuv_play_is_prepare(int playId) { return getv(playId, 1) != NULL; }
int gpuv_play_play(int playId)
{
	V *v = getv(playId, 1);
	if (!v) return -10202;
	if (v->info.state == PLAYING) return 10211;
	if (v->info.state == END) v->info.time = 0;
	v->info.state = PLAYING;
	return 0;
}
int gpuv_play_pause(int playId) { V *v = getv(playId, 1); if (!v) return -10202; if (v->info.state != PLAYING) return 10212; v->info.state = PAUSED; return 0; }
int gpuv_play_stop(int playId) { V *v = getv(playId, 1); if (!v) return -10202; v->info.state = STOP; v->info.time = 0; return 0; }
double gpuv_play_get_time(int playId) { V *v = getv(playId, 1); return v ? v->info.time : -1; }
int gpuv_play_time(int playId, double time) { V *v = getv(playId, 1); if (!v) return -10202; v->info.time = time > 0 && time < LENGTH ? time : 0; return 0; }

int gpuv_render_open_advanced(int playId, void *callback, int renderType, unsigned int option, int paramCount, int *param)
{
	V *v = getv(playId, 1);
	if (!v) return -10303;
	v->render = 1;
	return playId;
}
int gpuv_render_close(int renderId) { V *v = getv(renderId, 1); if (!v || !v->render) return -10302; v->render = 0; return 0; }
int gpuv_render_get_frame(int renderId) { V *v = getv(renderId, 1); return (v && v->render) ? (int)(v->info.time * FPS) : -1; }
