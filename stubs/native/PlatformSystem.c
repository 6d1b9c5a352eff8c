/* Stand-in for the native game-server client "PlatformSystem" (CGameSystem, CSNSSystem, DMAudioPlayer): one player's state loaded from plain text files under $GAME_SERVER_ROOT. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <time.h>
#include <dlfcn.h>
#include <unistd.h>
#include <sys/stat.h>
#include "fpack.h"
#include "ogg.h"

#define CP(d, s) snprintf(d, sizeof d, "%s", (s) ? (s) : "")
#define N(a) (int)(sizeof a / sizeof a[0])
#define L() do { if (!loaded) load(); } while (0)
#define FI(n, e) int n(void) { L(); return (e); }
#define FI1(n, e) int n(int i) { L(); return (e); }
#define FI2(n, e) int n(int i, int j) { L(); return (e); }
#define FS(n, e) const char *n(void) { L(); return (e); }
#define FS1(n, e) const char *n(int i) { L(); return (e); }
#define FF(n, e) float n(void) { L(); return (e); }

static char ROOT[1024], SAVE[1024];
static int loaded;
static void load(void);

/* ---- text helpers ---- */
static char RB[16][1400];
static int rbi;
static char *rb(void) { return RB[rbi++ & 15]; }
/* a catalogue path becomes a file:// URL under the root; full URLs pass through */
static const char *url(const char *rel)
{
	if (!rel || !*rel || strstr(rel, "://")) return rel ? rel : "";
	char *b = rb();
	snprintf(b, 1400, "file://%s/%s", ROOT, rel);
	return b;
}
static int today(void)
{
	time_t t = time(0);
	struct tm m;
	localtime_r(&t, &m);
	return (m.tm_year + 1900) * 10000 + (m.tm_mon + 1) * 100 + m.tm_mday;
}
static char *slurp(const char *dir, const char *name)
{
	char p[1400];
	snprintf(p, sizeof p, "%s/%s", dir, name);
	FILE *f = fopen(p, "rb");
	if (!f) return 0;
	fseek(f, 0, SEEK_END);
	long n = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *b = malloc(n + 1);
	b[fread(b, 1, n, f)] = 0;
	fclose(f);
	return b;
}
/* each line of a catalogue file: fields split by '|'; '#' starts a comment line */
typedef void (*rowfn)(char **f);
static void rows(const char *name, rowfn fn)
{
	char *b = slurp(ROOT, name), *sv, *l;
	if (!b) { fprintf(stderr, "PlatformSystem: missing %s/%s\n", ROOT, name); return; }
	for (l = strtok_r(b, "\r\n", &sv); l; l = strtok_r(0, "\r\n", &sv)) {
		if (*l == '#') continue;
		char *f[16], *p = l;
		int n = 1;
		f[0] = p;
		while (n < 16 && (p = strchr(p, '|'))) { *p++ = 0; f[n++] = p; }
		while (n < 16) f[n++] = "";
		fn(f);
	}
	free(b);
}
static int isdir(const char *p) { struct stat s; return !stat(p, &s) && S_ISDIR(s.st_mode); }
static int findup(char *d)
{
	char t[1400];
	for (;;) {
		snprintf(t, sizeof t, "%s/Game.sln", d);
		if (!access(t, F_OK)) { strcat(d, "/stubs/server"); return isdir(d); }
		char *s = strrchr(d, '/');
		if (!s || s == d) return 0;
		*s = 0;
	}
}
static void findroot(void)
{
	const char *e = getenv("GAME_SERVER_ROOT");
	Dl_info di;
	if (ROOT[0]) return;
	if (e && *e) { CP(ROOT, e); return; }
	if (getcwd(ROOT, 900) && findup(ROOT)) return;
	if (dladdr((void *)findroot, &di) && di.dli_fname && realpath(di.dli_fname, ROOT) && strrchr(ROOT, '/')) {
		*strrchr(ROOT, '/') = 0;
		if (findup(ROOT)) return;
	}
	strcpy(ROOT, ".");
}

/* ---- catalogue ---- */
typedef struct { int id, bga, lv, d[6]; char name[48], full[96]; } Song;
typedef struct { int id, type, lv, rep, eff, effv, gift, pack[8], np; char cat[8], name[64], u1[64], u2[64]; } Item;
typedef struct { int id, item, plat, price, sale; char pt, store[48], flags[8]; } Prod;
typedef struct { int id, cat, type, order, start, end, nm, nr, ms[5], ml[5], md[5], mc[5], rt[3], rv[3]; } Quest;
typedef struct { int id, pt, tier, n, date; char kind[16], img[96]; } Ach;
typedef struct { int id; char img[96], link[96], type[8], text[160]; } Notice;
typedef struct { int lv, sc[3], s1, s2; char name[32], img[96]; } Player;
typedef struct { int lv, app, guid, block, gday, inv; char uid[32], nick[32], img[96], recom[16]; } Friend;
typedef struct { int guid, song, sc[6]; } FRec;
typedef struct { int id, guid, prod, taken; char nick[32], text[160]; } Memo;
typedef struct { int type, val, used; char code[32]; } Coupon;
typedef struct { char type[8], url[160]; } Res;
typedef struct { int score, cls, pf, ac; } Rec;
typedef struct { int id, rep; } Own;

static Song S[64]; static int nS;
static Item IT[256]; static int nIT;
static Prod P[256]; static int nP;
static Quest Q[64]; static int nQ;
static Ach AC[64]; static int nAC;
static Notice NO[16]; static int nNO;
static Player PL[128]; static int nPL;
static Friend FR[64]; static int nFR;
static FRec FRC[256]; static int nFRC;
static Memo ME[64]; static int nME;
static Coupon CO[32]; static int nCO;
static Res RS[32]; static int nRS;
static Own OW[256]; static int nOW;
static Rec R[256][6];
static struct {
	char nick[32], uid[32], img[96], recom[16];
	int guid, exp, pts, qp, slot[4], ig[3], blockmsg, feed, sns, plays, inserted, rcount, rreward, rprod, iprod, invtot, invtoday, invday;
} A;
static int qact[3] = {-1, -1, -1}, qprog[3][5], qdone[3] = {-1, -1, -1};
static int rk_prev[3]; /* the player's total, 3-line and 4-line ranks at the previous ranking request */

static Song *song(int id) { for (int i = 0; i < nS; i++) if (S[i].id == id) return &S[i]; return 0; }
static Item *item(int id) { for (int i = 0; i < nIT; i++) if (IT[i].id == id) return &IT[i]; return 0; }
static Prod *prod(int id) { for (int i = 0; i < nP; i++) if (P[i].id == id) return &P[i]; return 0; }
static Prod *prodof(int item, int k) { for (int i = 0; i < nP; i++) if (P[i].item == item && !k--) return &P[i]; return 0; }
static Friend *fguid(int g) { for (int i = 0; i < nFR; i++) if (FR[i].guid == g) return &FR[i]; return 0; }
static int exposed(Item *t) { return t && isdigit((unsigned char)t->cat[0]); }
static int unexp(Item *t) { return t && (t->cat[0] == 'U' || t->cat[0] == 'I'); }
static int ints(char *s, int *o, int max)
{
	int n = 0;
	for (char *p = s; *p && n < max; p++) { o[n++] = (int)strtol(p, &p, 10); if (!*p) break; }
	return n;
}

static void rsong(char **f)
{
	Song *s = &S[nS < N(S) ? nS++ : nS - 1];
	s->id = atoi(f[0]); CP(s->name, f[1]); CP(s->full, f[2]);
	s->bga = f[3][0] == 'Y'; s->lv = atoi(f[4]);
	ints(f[5], s->d, 6);
}
static void ritem(char **f)
{
	Item *t = &IT[nIT < N(IT) ? nIT++ : nIT - 1];
	t->id = atoi(f[0]); t->type = atoi(f[1]); CP(t->cat, f[2]); CP(t->name, f[3]); CP(t->u1, f[4]); CP(t->u2, f[5]);
	t->lv = atoi(f[6]); t->rep = atoi(f[7]); t->eff = *f[8] ? atoi(f[8]) : -1; t->effv = atoi(f[9]); t->gift = atoi(f[10]);
	t->np = ints(f[11], t->pack, 8);
}
static void rprod(char **f)
{
	Prod *p = &P[nP < N(P) ? nP++ : nP - 1];
	p->id = atoi(f[0]); p->item = atoi(f[1]); p->plat = atoi(f[2]); CP(p->store, f[3]);
	p->pt = f[4][0]; p->price = atoi(f[5]); p->sale = atoi(f[6]); CP(p->flags, f[7]);
}
static void rquest(char **f)
{
	Quest *q = &Q[nQ < N(Q) ? nQ++ : nQ - 1];
	int v[20];
	q->id = atoi(f[0]); q->cat = atoi(f[1]); q->type = atoi(f[2]); q->order = atoi(f[3]); q->start = atoi(f[4]); q->end = atoi(f[5]);
	int n = ints(f[6], v, 20) / 4;
	for (q->nm = 0; q->nm < n && q->nm < 5; q->nm++) {
		q->ms[q->nm] = v[q->nm * 4]; q->ml[q->nm] = v[q->nm * 4 + 1]; q->md[q->nm] = v[q->nm * 4 + 2]; q->mc[q->nm] = v[q->nm * 4 + 3];
	}
	n = ints(f[7], v, 6) / 2;
	for (q->nr = 0; q->nr < n && q->nr < 3; q->nr++) { q->rt[q->nr] = v[q->nr * 2]; q->rv[q->nr] = v[q->nr * 2 + 1]; }
}
static void rach(char **f)
{
	Ach *a = &AC[nAC < N(AC) ? nAC++ : nAC - 1];
	a->id = atoi(f[0]); a->pt = atoi(f[1]); a->tier = atoi(f[2]); CP(a->img, f[3]); CP(a->kind, f[4]); a->n = atoi(f[5]); a->date = -1;
}
static void rnotice(char **f)
{
	Notice *n = &NO[nNO < N(NO) ? nNO++ : nNO - 1];
	n->id = atoi(f[0]); CP(n->img, f[1]); CP(n->link, f[2]); CP(n->type, f[3]); CP(n->text, f[4]);
}
static void rplayer(char **f)
{
	Player *p = &PL[nPL < N(PL) ? nPL++ : nPL - 1];
	CP(p->name, f[0]); p->lv = atoi(f[1]); p->sc[0] = atoi(f[2]); p->sc[1] = atoi(f[3]); p->sc[2] = atoi(f[4]);
	p->s1 = atoi(f[5]); p->s2 = atoi(f[6]); CP(p->img, f[7]);
}
static void rfriend(char **f)
{
	Friend *r = &FR[nFR < N(FR) ? nFR++ : nFR - 1];
	CP(r->uid, f[0]); CP(r->nick, f[1]); r->lv = atoi(f[2]); r->app = atoi(f[3]); r->guid = atoi(f[4]);
	r->block = atoi(f[5]); CP(r->img, f[6]); CP(r->recom, f[7]); r->gday = r->inv = 0;
}
static void rfrec(char **f)
{
	FRec *r = &FRC[nFRC < N(FRC) ? nFRC++ : nFRC - 1];
	r->guid = atoi(f[0]); r->song = atoi(f[1]);
	ints(f[2], r->sc, 6);
}
static void rmemo(char **f)
{
	Memo *m = &ME[nME < N(ME) ? nME++ : nME - 1];
	m->id = atoi(f[0]); m->guid = atoi(f[1]); CP(m->nick, f[2]); m->prod = atoi(f[3]); CP(m->text, f[4]); m->taken = 0;
}
static void rcoupon(char **f)
{
	Coupon *c = &CO[nCO < N(CO) ? nCO++ : nCO - 1];
	CP(c->code, f[0]); c->type = atoi(f[1]); c->val = atoi(f[2]); c->used = 0;
}
static void rres(char **f)
{
	Res *r = &RS[nRS < N(RS) ? nRS++ : nRS - 1];
	CP(r->type, f[0]); CP(r->url, f[1]);
}

/* ---- account and saved state: key=value lines (account.txt, then $GAME_SERVER_SAVE/server_state.txt) ---- */
static void own_add(int id, int rep)
{
	for (int i = 0; i < nOW; i++) if (OW[i].id == id) { OW[i].rep += rep; return; }
	if (nOW < N(OW)) { OW[nOW].id = id; OW[nOW++].rep = rep; }
}
static Own *owned(int id) { for (int i = 0; i < nOW; i++) if (OW[i].id == id) return &OW[i]; return 0; }
static void kv(char *k, char *v)
{
	int x[8] = {0}, n, i;
	char *sv, *t;
	if (!strcmp(k, "nick")) CP(A.nick, v);
	else if (!strcmp(k, "user_id")) CP(A.uid, v);
	else if (!strcmp(k, "img")) CP(A.img, v);
	else if (!strcmp(k, "recom_code")) CP(A.recom, v);
	else if (!strcmp(k, "guid")) A.guid = atoi(v);
	else if (!strcmp(k, "exp")) A.exp = atoi(v);
	else if (!strcmp(k, "points")) A.pts = atoi(v);
	else if (!strcmp(k, "qpoint")) A.qp = atoi(v);
	else if (!strcmp(k, "slots")) ints(v, A.slot, 4);
	else if (!strcmp(k, "ingame")) ints(v, A.ig, 3);
	else if (!strcmp(k, "block_msg")) A.blockmsg = atoi(v);
	else if (!strcmp(k, "sns")) A.sns = !strcmp(v, "kakao") ? 1 : !strcmp(v, "guest") ? 2 : 0;
	else if (!strcmp(k, "plays")) A.plays = atoi(v);
	else if (!strcmp(k, "rank")) ints(v, rk_prev, 3);
	else if (!strcmp(k, "recom_inserted")) A.inserted = atoi(v);
	else if (!strcmp(k, "recom_count")) A.rcount = atoi(v);
	else if (!strcmp(k, "recom_rewarded")) A.rreward = atoi(v);
	else if (!strcmp(k, "recom_reward_product")) A.rprod = atoi(v);
	else if (!strcmp(k, "recom_insert_product")) A.iprod = atoi(v);
	else if (!strcmp(k, "invite")) { n = ints(v, x, 3); A.invtot = x[0]; if (n > 2) { A.invtoday = x[1]; A.invday = x[2]; } }
	else if (!strcmp(k, "own")) { nOW = 0; for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv)) if ((n = ints(t, x, 2))) own_add(x[0], n > 1 ? x[1] : 1); }
	else if (!strcmp(k, "rec")) {
		for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv))
			if (ints(t, x, 6) == 6 && x[0] >= 0 && x[0] < 256 && x[1] >= 0 && x[1] < 6) { Rec *r = &R[x[0]][x[1]]; r->score = x[2]; r->cls = x[3]; r->pf = x[4]; r->ac = x[5]; }
	} else if (!strcmp(k, "quest")) {
		for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv))
			if (ints(t, x, 7) >= 2 && x[0] >= 0 && x[0] < 3) {
				qact[x[0]] = -1;
				for (i = 0; i < nQ; i++) if (Q[i].id == x[1]) qact[x[0]] = i;
				memcpy(qprog[x[0]], x + 2, 5 * sizeof(int));
			}
	} else if (!strcmp(k, "ach")) {
		for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv))
			if (ints(t, x, 2) == 2) for (i = 0; i < nAC; i++) if (AC[i].id == x[0]) AC[i].date = x[1];
	} else if (!strcmp(k, "friend")) {
		for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv))
			if (ints(t, x, 3) == 3 && fguid(x[0])) { fguid(x[0])->gday = x[1]; fguid(x[0])->inv = x[2]; }
	} else if (!strcmp(k, "memo_taken")) {
		for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv)) for (i = 0; i < nME; i++) if (ME[i].id == atoi(t)) ME[i].taken = 1;
	} else if (!strcmp(k, "coupon_used")) {
		for (t = strtok_r(v, ",", &sv); t; t = strtok_r(0, ",", &sv)) for (i = 0; i < nCO; i++) if (!strcmp(CO[i].code, t)) CO[i].used = 1;
	}
}
static void kvfile(const char *dir, const char *name)
{
	char *b = slurp(dir, name), *sv, *l, *e;
	if (!b) return;
	for (l = strtok_r(b, "\r\n", &sv); l; l = strtok_r(0, "\r\n", &sv))
		if (*l != '#' && (e = strchr(l, '='))) { *e = 0; kv(l, e + 1); }
	free(b);
}
static void save(void)
{
	char p[1400];
	int i, j;
	if (!SAVE[0]) return;
	snprintf(p, sizeof p, "%s/server_state.txt", SAVE);
	FILE *f = fopen(p, "w");
	if (!f) return;
	fprintf(f, "exp=%d\npoints=%d\nqpoint=%d\nslots=%d,%d,%d,%d\ningame=%d,%d,%d\nblock_msg=%d\nsns=%s\nplays=%d\n", A.exp, A.pts, A.qp,
		A.slot[0], A.slot[1], A.slot[2], A.slot[3], A.ig[0], A.ig[1], A.ig[2], A.blockmsg, A.sns == 1 ? "kakao" : A.sns == 2 ? "guest" : "none", A.plays);
	fprintf(f, "recom_inserted=%d\nrecom_rewarded=%d\ninvite=%d,%d,%d\nrank=%d,%d,%d\nown=", A.inserted, A.rreward, A.invtot, A.invtoday, A.invday, rk_prev[0], rk_prev[1], rk_prev[2]);
	for (i = 0; i < nOW; i++) fprintf(f, "%d:%d,", OW[i].id, OW[i].rep);
	fprintf(f, "\nrec=");
	for (i = 0; i < 256; i++) for (j = 0; j < 6; j++) if (R[i][j].score) fprintf(f, "%d:%d:%d:%d:%d:%d,", i, j, R[i][j].score, R[i][j].cls, R[i][j].pf, R[i][j].ac);
	fprintf(f, "\nquest=");
	for (i = 0; i < 3; i++) if (qact[i] >= 0) fprintf(f, "%d:%d:%d:%d:%d:%d:%d,", i, Q[qact[i]].id, qprog[i][0], qprog[i][1], qprog[i][2], qprog[i][3], qprog[i][4]); else fprintf(f, "%d:-1,", i);
	fprintf(f, "\nach=");
	for (i = 0; i < nAC; i++) if (AC[i].date != -1) fprintf(f, "%d:%d,", AC[i].id, AC[i].date);
	fprintf(f, "\nfriend=");
	for (i = 0; i < nFR; i++) fprintf(f, "%d:%d:%d,", FR[i].guid, FR[i].gday, FR[i].inv);
	fprintf(f, "\nmemo_taken=");
	for (i = 0; i < nME; i++) if (ME[i].taken) fprintf(f, "%d,", ME[i].id);
	fprintf(f, "\ncoupon_used=");
	for (i = 0; i < nCO; i++) if (CO[i].used) fprintf(f, "%s,", CO[i].code);
	fprintf(f, "\n");
	fclose(f);
}
static void load(void)
{
	const char *e = getenv("GAME_SERVER_SAVE");
	loaded = 1;
	findroot();
	if (!SAVE[0] && e) CP(SAVE, e);
	nS = nIT = nP = nQ = nAC = nNO = nPL = nFR = nFRC = nME = nCO = nRS = nOW = 0;
	memset(&A, 0, sizeof A);
	memset(R, 0, sizeof R);
	memset(rk_prev, 0, sizeof rk_prev);
	rows("catalogue/songs.txt", rsong);
	rows("catalogue/items.txt", ritem);
	rows("catalogue/products.txt", rprod);
	rows("catalogue/quests.txt", rquest);
	rows("catalogue/achievements.txt", rach);
	rows("catalogue/notices.txt", rnotice);
	rows("catalogue/players.txt", rplayer);
	rows("catalogue/friends.txt", rfriend);
	rows("catalogue/friend_records.txt", rfrec);
	rows("catalogue/memos.txt", rmemo);
	rows("catalogue/coupons.txt", rcoupon);
	rows("catalogue/resources.txt", rres);
	for (int c = 0; c < 3; c++) {
		qact[c] = qdone[c] = -1;
		memset(qprog[c], 0, sizeof qprog[c]);
		for (int i = nQ - 1; i >= 0; i--) if (Q[i].cat == c) qact[c] = i;
	}
	kvfile(ROOT, "catalogue/account.txt");
	if (SAVE[0]) kvfile(SAVE, "server_state.txt");
}

/* ---- requests: Req_* answers through OnUpdate: -1 for a frame, then its result once; -2 when idle ---- */
static int rq_pend, rq_wait, rq_res;
static int req(int res) { rq_pend = 1; rq_wait = 1; rq_res = res; save(); return 0; }
int OnUpdate(void)
{
	L();
	if (!rq_pend) return -2;
	if (rq_wait-- > 0) return -1;
	rq_pend = 0;
	return rq_res;
}
void OnInit(const char *a, const char *b, const char *c, const char *d, const char *e2, const char *f, const char *g) { L(); }
void OnDestory(void) { save(); }
FI(CheckVer, req(0))

/* ---- account ---- */
static const int LVX[] = {0, 10, 30, 60, 100, 150, 210, 280, 360, 450, 545, 644, 748, 857, 972, 1093, 1219, 1352, 1492, 1639,
	1793, 1954, 2004, 2182, 2369, 2565, 2771, 2988, 3215, 3453, 3704, 3967, 4243, 4533, 4837, 5157, 5493, 5845, 6215, 6607,
	7023, 7464, 7931, 8426, 8951, 9508, 10081, 10683, 11314, 11978, 12674, 13406, 14174, 14980, 15827, 16716, 17650, 18630, 19610, 20630,
	21690, 22792, 23939, 25132, 26372, 27662, 29003, 29803, 31400, 33061, 34789, 36585, 38453, 40396, 42417, 44518, 46704, 47904, 50404, 53004,
	55708, 58520, 61445, 64487, 67650, 70940, 74361, 77919, 81620, 85469, 89471, 93634, 97963, 102465, 107148, 108648, 114569, 120904, 130408};
static int level(void) { int l = 1; while (l < N(LVX) && A.exp >= LVX[l]) l++; return l; }
static int myscore(int line)
{
	int s = 0;
	for (int i = 0; i < 256; i++) for (int j = 0; j < 6; j++) if (!line || (j < 3) == (line == 3)) s += R[i][j].score;
	return s;
}
static int isown(int id) { return owned(id) != 0; }
FI(GetExp, A.exp)
FI(GetGameMoney, A.pts)
FI(GetScore, myscore(0))
FI(GetLV, level())
FI(GetSlotItem1, A.slot[0])
FI(GetSlotItem2, A.slot[1])
FI(GetSlotItem3, A.slot[2])
FI(GetSlotItem4, A.slot[3])
FI(GetInGameItem1, A.ig[0])
FI(GetInGameItem2, A.ig[1])
FI(GetInGameItem3, A.ig[2])
static void grant(int pid)
{
	Prod *p = prod(pid);
	Item *t = p ? item(p->item) : 0;
	if (!t) return;
	if (t->type == 7) A.pts += t->effv;
	else if (t->type == 8) A.qp += t->effv;
	else own_add(t->id, t->rep > 0 ? t->rep : 1);
	for (int i = 0; i < t->np; i++) { Item *c = item(t->pack[i]); if (c) own_add(c->id, c->rep > 0 ? c->rep : 1); }
}

/* ---- songs and records ---- */
static int cur_song = -1, cur_line = 3, cur_tier;
void SelectSong(int i) { L(); cur_song = i; }
void SelectPT(int sig, int line) { L(); if (sig >= 3) { line = 4; sig -= 3; } cur_tier = sig < 0 ? 0 : sig % 3; if (line == 3 || line == 4) cur_line = line; }
FI1(GetSongInfo_Idx, song(i) ? i : -1)
FS1(GetSongInfo_Name, song(i) ? song(i)->name : "")
FS1(GetSongInfo_Original_Bga_yn, song(i) && song(i)->bga ? "Y" : "N")
FI2(GetSongInfo_Difficulty, song(i) && j >= 0 && j < 6 ? song(i)->d[j] : 0)
FI1(IsOwnSong, isown(i))
FI1(IsHaveSong, isown(i))
FI1(IsLocked, song(i) && !isown(i) && song(i)->lv > level())
static Rec *rec(int i, int j) { static Rec z; return i >= 0 && i < 256 && j >= 0 && j < 6 ? &R[i][j] : (memset(&z, 0, sizeof z), &z); }
FI2(Record_GetScore, rec(i, j)->score)
FI2(Record_GetClass, rec(i, j)->cls)
FI2(Record_IsPerfect, rec(i, j)->pf)
FI2(Record_IsAllcombo, rec(i, j)->ac)

static char songurl[2][1400], pturl[1400];
static int url_song = -1;
FI1(Req_GetSongUrl, song(i) ? (url_song = i, req(0)) : req(1))
const char *GetSongURL(int i)
{
	char r[200];
	L();
	Song *s = song(url_song);
	snprintf(r, sizeof r, "disc/%s.%s", s ? s->name : "", i ? "webm" : "fpk");
	snprintf(songurl[i & 1], 1400, "%s", url(r));
	return songurl[i & 1];
}
static int pt_exists(const char *rel) { char p[1400]; snprintf(p, sizeof p, "%s/%s", ROOT, rel); return !access(p, R_OK); }
int Req_GetPatternUrl(int earphone)
{
	char r[200];
	L();
	Song *s = song(cur_song);
	if (!s) return req(1);
	snprintf(r, sizeof r, "pt/%s/%s_%d_%d.bytes", s->name, s->name, cur_line, cur_tier + 1);
	snprintf(pturl, sizeof pturl, "%s", url(r));
	return req(pt_exists(r) ? 0 : 1);
}
FS(GetPatternURL, pturl)
FI(Req_PlayGame, req(song(cur_song) ? 0 : 1))

/* ---- quests and achievements ---- */
static int ach_new[16], n_ach_new;
static void quest_reward(Quest *q)
{
	for (int i = 0; i < q->nr; i++)
		switch (q->rt[i]) {
		case 0: A.pts += q->rv[i]; break;
		case 1: A.qp += q->rv[i]; break;
		case 2: grant(q->rv[i]); break;
		case 3: A.exp += q->rv[i]; break;
		}
}
/* kind 0: a play of song/line (diff = minimum difficulty), 1: a social action */
static void quest_step(int kind, int sg, int line, int diff)
{
	for (int c = 0; c < 3; c++) {
		int a = qact[c], all = 1;
		if (a < 0 || (Q[a].type == 1) != kind) continue;
		Quest *q = &Q[a];
		if (q->cat == 2 && level() < q->order) continue;
		for (int m = 0; m < q->nm; m++) {
			if (qprog[c][m] < q->mc[m] && (!q->ms[m] || q->ms[m] == sg) && (!q->ml[m] || q->ml[m] == line) && (!q->md[m] || diff >= q->md[m])) qprog[c][m]++;
			if (qprog[c][m] < q->mc[m]) all = 0;
		}
		if (!all) continue;
		qdone[c] = a;
		quest_reward(q);
		qact[c] = -1;
		memset(qprog[c], 0, sizeof qprog[c]);
		for (int i = a + 1; i < nQ; i++) if (Q[i].cat == c) { qact[c] = i; break; }
	}
}
static void ach_check(int score, int pf, int ac)
{
	int owned_songs = 0;
	for (int i = 0; i < nS; i++) owned_songs += isown(S[i].id);
	n_ach_new = 0;
	for (int i = 0; i < nAC; i++) {
		Ach *a = &AC[i];
		if (a->date != -1) continue;
		const char *k = a->kind;
		int v = !strcmp(k, "plays") ? A.plays : !strcmp(k, "level") ? level() : !strcmp(k, "score") ? score : !strcmp(k, "perfect") ? pf
			: !strcmp(k, "allcombo") ? ac : !strcmp(k, "songs") ? owned_songs : !strcmp(k, "feed") ? A.feed : 0;
		if (v >= a->n) { a->date = today(); if (n_ach_new < N(ach_new)) ach_new[n_ach_new++] = a->id; }
	}
}
static Quest *qslot(int s) { int a = s >= 0 && s < 3 ? qact[s] : s >= 3 && s < 6 ? qdone[s - 3] : -1; return a >= 0 ? &Q[a] : 0; }
static int qplay(int s, int m)
{
	Quest *q = qslot(s);
	if (!q || m < 0 || m >= q->nm) return 0;
	return s >= 3 ? q->mc[m] : qprog[s][m];
}
static void done_clear(void) { qdone[0] = qdone[1] = qdone[2] = -1; n_ach_new = 0; }
FI1(GetQuestID, qslot(i) ? qslot(i)->id : -1)
FI1(GetQuest_Type, qslot(i) ? qslot(i)->type : -1)
FI1(GetQuest_Order, qslot(i) ? qslot(i)->order : 0)
FI1(GetQuest_Start_date, qslot(i) ? qslot(i)->start : 0)
FI1(GetQuest_End_date, qslot(i) ? qslot(i)->end : 0)
FI1(GetQuest_MissionSize, qslot(i) ? qslot(i)->nm : 0)
FI2(GetQuest_Mission_Condition_count, qslot(i) && j >= 0 && j < qslot(i)->nm ? qslot(i)->mc[j] : 0)
FI2(GetQuest_Mission_Play_count, qplay(i, j))
FI1(GetQuest_RewardSize, qslot(i) ? qslot(i)->nr : 0)
FI2(GetQuest_Reward_type, qslot(i) && j >= 0 && j < qslot(i)->nr ? qslot(i)->rt[j] : -1)
FI2(GetQuest_Reward_value, qslot(i) && j >= 0 && j < qslot(i)->nr ? qslot(i)->rv[j] : 0)
void DeleteQuest(int i) { L(); if (i >= 3 && i < 6) qdone[i - 3] = -1; }

static Ach *ach(int id) { for (int i = 0; i < nAC; i++) if (AC[i].id == id) return &AC[i]; return 0; }
FS1(GetAchievementInfo_Img_url, ach(i) ? ach(i)->img : "")
FI1(GetAchievementInfo_Obtain_Point, ach(i) ? ach(i)->pt : 0)
FI1(GetAchievementInfo_tier, ach(i) ? ach(i)->tier : 0)
FI1(IsCompletedAchievement, ach(i) ? ach(i)->date : -1)
FI(GetAchievementTotal_Count, nAC)
static int achpts(int done) { int s = 0; for (int i = 0; i < nAC; i++) if (!done || AC[i].date != -1) s += AC[i].pt; return s; }
FI(GetAchievementTotal_Point, achpts(0))
FI(GetAchievementCurrentPoint, achpts(1))
FI(GetAchievementSize_Result, n_ach_new)
FI1(GetAchievementIdx, i >= 0 && i < n_ach_new ? ach_new[i] : -1)

/* ---- rankings ---- */
typedef struct { int score, lv, s1, s2, me; const char *name, *img; } Row;
static Row RK[160], LS[80];
static int nRK, nRKload, nLS, my_rank, rk_status;
static int rowcmp(const void *a, const void *b) { const Row *x = a, *y = b; return y->score - x->score; }
static int ranks(int line, Row *o)
{
	int n = 0, k = line == 3 ? 1 : line == 4 ? 2 : 0;
	for (int i = 0; i < nPL; i++) { Row r = {PL[i].sc[k], PL[i].lv, PL[i].s1, PL[i].s2, 0, PL[i].name, PL[i].img}; o[n++] = r; }
	Row me = {myscore(line), level(), A.slot[0], A.slot[1], 1, A.nick, A.img};
	o[n++] = me;
	qsort(o, n, sizeof(Row), rowcmp);
	for (int i = 0; i < n; i++) if (o[i].me) my_rank = i + 1;
	return n;
}
/* a request from rank 1 compares the player's rank with the one saved at the previous such request (up > 0, down < 0) */
int Req_GetLineTopRank(int line, int start, int end)
{
	int k = line == 3 ? 1 : line == 4 ? 2 : 0;
	L();
	nRK = ranks(line, RK);
	if (start <= 1) { rk_status = rk_prev[k] ? rk_prev[k] - my_rank : 0; rk_prev[k] = my_rank; }
	if (end > nRKload) nRKload = end < nRK ? end : nRK;
	return req(0);
}
void RankClear(void) { nRKload = 0; }
static Row *rk(int r) { static Row z; return r >= 1 && r <= nRKload ? &RK[r - 1] : &z; }
FI(GetRankListSize, nRKload)
FI(GetTotalRankSize, nPL + 1)
FI(Get3LineRankSize, nPL + 1)
FI(Get4LineRankSize, nPL + 1)
FI1(GetRank, i >= 1 && i <= nRKload ? i : 0)
FI1(GetRankScore, rk(i)->score)
FI1(GetRankSlotItem1, rk(i)->s1)
FI1(GetRankSlotItem2, rk(i)->s2)
FS1(GetRankNickName, rk(i)->name ? rk(i)->name : "")
FS1(GetRankImgURL, url(rk(i)->img))
FI(GetMyRank, my_rank)
FI(GetMyRankStatus, rk_status)
const char *GetTopRankDate(void) { char *b = rb(); snprintf(b, 16, "%d", today()); return b; }
static int mytotal(int what) { static Row t[160]; ranks(0, t); return what ? myscore(0) : my_rank; }
FI(GetMyTotalRank, mytotal(0))
FI(GetMyTotalScore, mytotal(1))
FI(GetMyTotalStatus, rk_prev[0] ? rk_prev[0] - mytotal(0) : 0)

/* line score of one song and line count: the app friends' best scores (catalogue/friend_records.txt) and the player's best */
static void linescore(int sg, int line)
{
	nLS = 0;
	for (int i = 0; i < nFRC && nLS < N(LS) - 1; i++) {
		Friend *f = fguid(FRC[i].guid);
		int fbest = 0;
		if (!f || !f->app || FRC[i].song != sg) continue;
		for (int t = 0; t < 3; t++) if (FRC[i].sc[(line - 3) * 3 + t] > fbest) fbest = FRC[i].sc[(line - 3) * 3 + t];
		Row r = {fbest, f->lv, 0, 0, 0, f->nick, f->img};
		if (fbest) LS[nLS++] = r;
	}
	int best = 0;
	for (int t = 0; t < 3; t++) if (rec(sg, (line - 3) * 3 + t)->score > best) best = rec(sg, (line - 3) * 3 + t)->score;
	if (best) { Row me = {best, level(), A.slot[0], A.slot[1], 1, A.nick, A.img}; LS[nLS++] = me; }
	qsort(LS, nLS, sizeof(Row), rowcmp);
}
int Req_GetLineScore(int sg, int line) { L(); cur_song = sg; if (line == 3 || line == 4) cur_line = line; linescore(sg, cur_line); return req(0); }
static Row *ls(int i) { static Row z; return i >= 0 && i < nLS ? &LS[i] : &z; }
FI(GetLineScoreSize, nLS)
FS1(GetLineScore_NickName, ls(i)->name ? ls(i)->name : "")
FS1(GetLineScore_PhotoURL, url(ls(i)->img))
FI1(GetLineScore_Score, ls(i)->score)
FI1(GetLineScore_SlotItem1, ls(i)->s1)
FI1(GetLineScore_SlotItem2, ls(i)->s2)
FI1(GetLineScore_IsMe, ls(i)->me)

/* ---- play result: computed from the judgement counts the game sends ---- */
static struct { int score, cls, exp, money, sb, lb, pf, ac, newrec, lvup, first; } RR;
int Req_GetSavePlayResult(int c0, int c1, int c2, int c3, int c4, int c5, int c6, int c7, int c8, int c9, int c10, int c11, int c12,
	int lucky, int e1, int e2, int e3, int maxcombo, int fever, int refill, int antibreak)
{
	int c[13] = {c0, c1, c2, c3, c4, c5, c6, c7, c8, c9, c10, c11, c12}, total = 0, k;
	double rate = 0;
	L();
	Song *s = song(cur_song);
	if (!s) return req(1);
	done_clear();
	for (k = 0; k < 13; k++) { total += c[k]; rate += c[k] * (k < 2 ? 0 : k == 2 ? 0.01 : (k - 2) * 0.1); }
	double acc = total ? rate / total : 0;
	int pt = (cur_line - 3) * 3 + cur_tier, lv0 = level();
	RR.sb = maxcombo * 10;
	RR.lb = lucky * 100;
	RR.score = (int)(rate * 1000) + RR.sb + RR.lb;
	RR.cls = acc >= .98 ? 5 : acc >= .9 ? 4 : acc >= .8 ? 3 : acc >= .7 ? 2 : acc >= .6 ? 1 : 0;
	RR.pf = total > 0 && c[12] == total;
	RR.ac = total > 0 && !c[0] && !c[1];
	RR.exp = 5 + RR.score / 20000 + s->d[pt];
	RR.money = 10 + RR.score / 10000;
	Item *addon = item(A.slot[1]);
	if (addon && addon->eff == 0) RR.exp += RR.exp * addon->effv / 100;
	if (addon && addon->eff == 1) RR.money += RR.money * addon->effv / 100;
	Rec *r = rec(cur_song, pt);
	RR.first = r->score == 0;
	RR.newrec = RR.score > r->score;
	if (RR.newrec) { r->score = RR.score; r->cls = RR.cls; }
	if (RR.cls > r->cls) r->cls = RR.cls;
	r->pf |= RR.pf;
	r->ac |= RR.ac;
	A.exp += RR.exp;
	A.pts += RR.money;
	A.plays++;
	quest_step(0, cur_song, cur_line, s->d[pt]);
	RR.lvup = level() > lv0;
	ach_check(RR.score, RR.pf, RR.ac);
	linescore(cur_song, cur_line);
	return req(0);
}
FI(IsFirstPT_Result, RR.first)
FI(GetJudg_Result, RR.cls)
FI(IsAllcom_Result, RR.ac)
FI(IsPerfect_Result, RR.pf)
FI(GetScore_Result, RR.score)
FI(GetObtain_exp_Result, RR.exp)
FI(GetObtain_gamemoney_Result, RR.money)
FI(GetScore_bonus_Result, RR.sb)
FI(GetLuck_bonus_Result, RR.lb)
FI(IsNewRecord, RR.newrec)
FI(IsLvUp, RR.lvup)
FI1(HiddenSongMissionOwnCount, 0)

/* in-game status from the in-game item levels (fever, gauge refill, break shield) */
FI(GetLuckCount, 10 + level() / 5)
FF(GetFPValue, A.ig[0] * 0.5f)
FI(GetFPCount, A.ig[0])
FF(GetGRValue, A.ig[1] * 0.1f)
FI(GetGRCount, A.ig[1] > 0)
FI(GetABValue, 7)
FI(GetABCount, A.ig[2])
FF(GetLPValue, 0)
FI(GetLPCount, 0)
FF(GetRPValue, 0)
FI(GetRPCount, 0)

/* ---- items and products ---- */
static Item *nth(int (*ok)(Item *, int), int arg, int n) { for (int i = 0; i < nIT; i++) if (ok(&IT[i], arg) && !n--) return &IT[i]; return 0; }
static int count(int (*ok)(Item *, int), int arg) { int n = 0; for (int i = 0; i < nIT; i++) n += ok(&IT[i], arg) != 0; return n; }
static int is_cat(Item *t, int c) { return atoi(t->cat) == c && exposed(t); }
static int is_exp(Item *t, int c) { return exposed(t); }
static int is_unexp(Item *t, int c) { return t->cat[0] == 'U'; }
static int is_gift(Item *t, int c) { return t->gift == c; }
static int is_ig(Item *t, int c) { return t->cat[0] == 'I' && t->eff == 5 + c; }
static int idof(Item *t, int none) { return t ? t->id : none; }
static int pidof(Item *t) { Prod *p = t ? prodof(t->id, 0) : 0; return p ? p->id : -1; }
FI1(GetItemsSizeByCategory, count(is_cat, i))
FI2(GetItemIdx, idof(nth(is_cat, i, j), 0))
FI(GetItemsSize, count(is_exp, 0))
FI1(GetItemIdxById, idof(nth(is_exp, 0, i), -1))
FI1(GetProductSizeByItemIdx, ({ int n = 0; while (prodof(i, n)) n++; n; }))
FI2(GetProductID, prodof(i, j) ? prodof(i, j)->id : -1)
static Prod *pp(int it, int pid) { Prod *p = prod(pid); return p && p->item == it ? p : 0; }
FI2(GetPlatformProductID, pp(i, j) ? pp(i, j)->plat : 0)
const char *GetStoreProductID(int i, int j) { L(); return pp(i, j) ? pp(i, j)->store : ""; }
FI2(GetCostGamePoint, pp(i, j) && pp(i, j)->pt == 'P' ? pp(i, j)->price : 0)
FI2(GetCostGameCash, pp(i, j) && pp(i, j)->pt == 'Q' ? pp(i, j)->price : 0)
static int flag(int i, int j, char c) { return pp(i, j) && strchr(pp(i, j)->flags, c); }
FI2(GetProductIsNew, flag(i, j, 'N'))
FI2(GetProductIsBest, flag(i, j, 'B'))
FI2(GetProductIsHot, flag(i, j, 'H'))
FI2(GetProductDisPlayorder, flag(i, j, 'D'))
FI2(GetProductIsUnlock, flag(i, j, 'U'))
static Item *ex(int id) { Item *t = item(id); return exposed(t) ? t : 0; }
static Item *ux(int id) { Item *t = item(id); return unexp(t) ? t : 0; }
FS1(GetItemURL_1, ex(i) ? ex(i)->u1 : "")
FS1(GetItemURL_2, ex(i) ? ex(i)->u2 : "")
FI1(GetItemType, ex(i) ? ex(i)->type : -1)
FI1(GetItemBuyLevel, ex(i) ? ex(i)->lv : -1)
FI1(GetItemRepeatCount, ex(i) ? ex(i)->rep : -1)
FI1(GetItemEffectType, item(i) ? item(i)->eff : -1)
FI1(GetItemEffectValue, item(i) ? item(i)->effv : 0)
FI(GetUnexposedItemSize, count(is_unexp, 0))
FI1(GetUnexposedItemIdx, idof(nth(is_unexp, 0, i), -1))
FI1(GetUnexposedProductIdx, pidof(nth(is_unexp, 0, i)))
FI1(GetUnexposedItemTypeByItemIdx, ux(i) ? ux(i)->type : -1)
FI1(GetUnexposedItemBuyLevelByItemIdx, ux(i) ? ux(i)->lv : -1)
FI1(GetUnexposedItemRepeatCountByItemIdx, ux(i) ? ux(i)->rep : -1)
FS1(GetUnexposedItemURL_1ByItemIdx, ux(i) ? ux(i)->u1 : "")
FS1(GetUnexposedItemURL_2ByItemIdx, ux(i) ? ux(i)->u2 : "")
FI(GetGIFItemSize, count(is_gift, 1))
FI1(GetGIFItemIdx, idof(nth(is_gift, 1, i), 0))
FI1(GetGIFProductIdx, pidof(nth(is_gift, 1, i)))
FS1(GetGIFItemName, nth(is_gift, 1, i) ? nth(is_gift, 1, i)->name : "")
FS1(GetGIFItemURL_1, nth(is_gift, 1, i) ? nth(is_gift, 1, i)->u1 : "")
FI1(GetGIFItemType, nth(is_gift, 1, i) ? nth(is_gift, 1, i)->type : -1)
FI(GetGIIRItemSize, count(is_gift, 2))
FI1(GetGIIRItemIdx, idof(nth(is_gift, 2, i), 0))
FI1(GetGIIRProductIdx, pidof(nth(is_gift, 2, i)))
FI2(GetInGameItemItemID, idof(nth(is_ig, i, j), -1))
FI2(GetInGameItemCost, nth(is_ig, i, j) && prodof(nth(is_ig, i, j)->id, 0) ? prodof(nth(is_ig, i, j)->id, 0)->price : 0)
FI(GetOwnItemSize, nOW)
FI1(GetOwnItemIdx, i >= 0 && i < nOW ? OW[i].id : -1)
FI1(GetOwnItemRepeatCount, owned(i) ? owned(i)->rep : 0)

int Req_buyItem(int pid)
{
	L();
	Prod *p = prod(pid);
	Item *t = p ? item(p->item) : 0;
	if (!t || p->pt != 'P') return req(1);
	if (t->lv > level() && !strchr(p->flags, 'U')) return req(10003);
	if (A.pts < p->price) return req(10001);
	A.pts -= p->price;
	grant(pid);
	return req(0);
}
static int pk_item;
FI1(Req_GetPackageItemList, prod(i) && item(prod(i)->item) ? (pk_item = prod(i)->item, req(0)) : req(1))
FI(GetPackageItemListSize, item(pk_item) ? item(pk_item)->np : 0)
FI1(GetItemIdxInPackageItemList, item(pk_item) && i >= 0 && i < item(pk_item)->np ? item(pk_item)->pack[i] : 0)
FI1(IsSongInPackageItemList, item(pk_item) && i >= 0 && i < item(pk_item)->np && song(item(pk_item)->pack[i]) != 0)
static Prod *unlock_prod(void) { for (int i = 0; i < nP; i++) if (item(P[i].item) && item(P[i].item)->type == 9) return &P[i]; return 0; }
FI1(Req_GetProductForUnlock, req(unlock_prod() ? 0 : 1))
FI(GetUnlockItemPrice, unlock_prod() ? unlock_prod()->price : 0)
FI(GetUnlockItemPlatformProductID, unlock_prod() ? unlock_prod()->plat : 0)
int Req_SetSlotItem(int a, int b, int c, int d)
{
	int v[4] = {a, b, c, d};
	L();
	for (int k = 0; k < 4; k++) if (v[k] && !isown(v[k])) return req(1);
	memcpy(A.slot, v, sizeof v);
	return req(0);
}
int Req_UpgradeInGameItem(int t)
{
	L();
	if (t < 0 || t > 2 || A.ig[t] >= 10) return req(1);
	Item *it = nth(is_ig, t, A.ig[t]);
	int cost = it && prodof(it->id, 0) ? prodof(it->id, 0)->price : 0;
	if (A.pts < cost) return req(10001);
	A.pts -= cost;
	A.ig[t]++;
	return req(0);
}
FI(Req_PurchaseInfo, req(0))
void SetUserID(const char *s) {}
void SetPrice(const char *s) {}
void SetTransactionID(const char *s) {}

/* ---- notices, resources ---- */
FI(GetNoticeInfoSize, nNO)
FI1(GetNoticeInfo_Idx, i >= 0 && i < nNO ? NO[i].id : -1)
FS1(GetNoticeInfo_Img_Url, i >= 0 && i < nNO ? url(NO[i].img) : "")
FS1(GetNoticeInfo_Link_Url, i >= 0 && i < nNO ? NO[i].link : "")
FS1(GetNoticeInfo_Content, i >= 0 && i < nNO ? NO[i].text : "")
FS1(GetNoticeInfo_News_type, i >= 0 && i < nNO ? NO[i].type : "")
const char *GetMainUrl(void) { char *b = rb(); L(); snprintf(b, 1400, "file://%s/", ROOT); return b; }
FI(GetResourceListSize, nRS)
FS1(GetResourceURL, i >= 0 && i < nRS ? RS[i].url : "")
FS1(GetResourceType, i >= 0 && i < nRS ? RS[i].type : "")

/* ---- friends, gifts, memos, invites, recommend codes, coupons ---- */
static Friend *fr(int app, int n) { for (int i = 0; i < nFR; i++) if (FR[i].app == app && !n--) return &FR[i]; return 0; }
static int nfr(int app) { int n = 0; for (int i = 0; i < nFR; i++) n += FR[i].app == app; return n; }
FI(GetFriendsSize, nfr(0))
FS1(GetFriendUserID, fr(0, i) ? fr(0, i)->uid : "")
FS1(GetFriendNickName, fr(0, i) ? fr(0, i)->nick : "")
FS1(GetFriendImgURL, fr(0, i) ? url(fr(0, i)->img) : "")
FI1(GetFriendIsBlockedMsg, fr(0, i) ? fr(0, i)->block : 1)
FI1(GetFriendBlock30Days, fr(0, i) ? fr(0, i)->inv : 0)
FI(GetAppFriendsSize, nfr(1))
FS1(GetAppFriendUserID, fr(1, i) ? fr(1, i)->uid : "")
FS1(GetAppFirendNickName, fr(1, i) ? fr(1, i)->nick : "")
FS1(GetAppFriendImgURL, fr(1, i) ? url(fr(1, i)->img) : "")
FI1(GetAppFriendLv, fr(1, i) ? fr(1, i)->lv : 0)
FI1(GetAppFriendIsBlockedMsg, fr(1, i) ? fr(1, i)->block : 0)
FI1(GetAppFriendBlockedFeed, fr(1, i) ? fr(1, i)->block : 0)
FI1(GetAppFriendTodayMsg, fr(1, i) ? fr(1, i)->gday != today() : 0)
FI1(GetAppFriendGUID, fr(1, i) ? fr(1, i)->guid : 0)
int Req_Gift(int gi, int guid)
{
	L();
	Item *t = nth(is_gift, 1, gi);
	Friend *f = fguid(guid);
	Prod *p = t ? prodof(t->id, 0) : 0;
	if (!t || !f || !f->app || f->gday == today()) return req(1);
	done_clear();
	int cost = p && p->pt == 'P' ? p->price : 0;
	if (A.pts < cost) return req(10001);
	A.pts -= cost;
	f->gday = today();
	quest_step(1, 0, 0, 0);
	return req(0);
}
FI(Req_GetSendGiftStatus, req(0))
static Memo *memo(int n) { for (int i = 0; i < nME; i++) if (!ME[i].taken && !n--) return &ME[i]; return 0; }
FI(Req_GetMemoList, req(0))
FI(GetMemolistSize, ({ int n = 0; while (memo(n)) n++; n; }))
FI1(GetMemoID, memo(i) ? memo(i)->id : -1)
FI1(GetSenderGUID, memo(i) ? memo(i)->guid : 0)
FS1(GetSenderNickName, memo(i) ? memo(i)->nick : "")
FI1(GetGiftProductId, memo(i) ? memo(i)->prod : -1)
int Req_ReceiveItem(int id)
{
	L();
	for (int i = 0; i < nME; i++)
		if (ME[i].id == id && !ME[i].taken) { done_clear(); ME[i].taken = 1; grant(ME[i].prod); return req(0); }
	return req(1);
}
static void inv_day(void) { if (A.invday != today()) { A.invday = today(); A.invtoday = 0; } }
FI(Req_GetInviteList, (inv_day(), req(0)))
FI(GetInviteTotalCount, A.invtot)
FI(GetInviteTodayCount, (inv_day(), A.invtoday))
static int ev_prod = -1;
int Req_InviteFriend(int idx, int pid)
{
	L();
	Friend *f = fr(0, idx);
	ev_prod = -1;
	if (!f || f->inv || f->block) return req(1);
	done_clear();
	inv_day();
	f->inv = 1;
	A.invtot++;
	A.invtoday++;
	if (A.invtot == 10 || A.invtot == 25) { ev_prod = pid; grant(pid); }
	quest_step(1, 0, 0, 0);
	return req(0);
}
FI(GetEventRewardProductId, ev_prod)
FI(Req_FeedFriend, (done_clear(), A.feed++, quest_step(1, 0, 0, 0), req(0)))
FI1(Req_SetFeedYn, (A.blockmsg = !i, req(0)))
FI(Req_Signout, req(0))
FI(IsRecommend, !A.inserted)
FI(GetCurrentRecommendCount, A.rcount)
FI(GetMaxRecommendCount, 5)
FI(IsRecommendReward, A.rreward)
FI(GetRecommendRewardProduct, A.rprod)
FI(Req_SetRecomRewardAlert, (A.rreward ? 0 : (A.rreward = 1, grant(A.rprod), 0)) + req(0))
static int ins_ok;
int Req_InsertRecomCode(const char *code)
{
	L();
	ins_ok = 0;
	for (int i = 0; i < nFR && !A.inserted && code; i++)
		if (FR[i].recom[0] && !strcmp(FR[i].recom, code)) { ins_ok = A.inserted = 1; grant(A.iprod); }
	return req(0);
}
FI(IsInsert, ins_ok)
FI(RewardProductID, A.iprod)
static int cp_type, cp_val;
int Req_UseCoupon(const char *code)
{
	L();
	for (int i = 0; i < nCO && code; i++)
		if (!strcmp(CO[i].code, code) && !CO[i].used) {
			CO[i].used = 1;
			cp_type = CO[i].type;
			cp_val = CO[i].val;
			if (cp_type == 1) A.qp += cp_val; else grant(cp_val);
			return req(0);
		}
	return req(1);
}
FI(GetCouponRewardType, cp_type)
FI(GetCouponRewardValue, cp_val)

/* ---- SNS (CSNSSystem): answers to the "kakaodelegate" object go to the Java stand-in through the sink it registers ---- */
static void (*sink)(const char *);
static int logout_ok, unregi_ok;
void stub_sns_sink(void (*f)(const char *)) { sink = f; }
static void post(const char *m) { if (sink) sink(m); else fprintf(stderr, "PlatformSystem: no Kakao stand-in for %s\n", m); }
static int sns_login(int mode) { A.sns = mode; logout_ok = unregi_ok = 0; post("LoginOK"); save(); return 1; }
/* GAME_GUEST set in the environment: no Kakao session on this device, so the login screen offers its buttons */
int SNS_Init(void) { L(); post(A.sns == 1 && !getenv("GAME_GUEST") ? "LoginOK" : "LoginFailed"); return 1; }
void SNS_Login(void) { L(); sns_login(1); }
void SNS_GuestLogin(void) { L(); sns_login(2); }
void SNS_Logout(void) { L(); A.sns = 0; logout_ok = 1; save(); }
void SNS_Unregister(void) { L(); A.sns = 0; unregi_ok = 1; save(); }
void SNS_loadLocalUsr(void) {}
void SNS_loadFriends(void) {}
void SNS_post(int i, const char *uri) { L(); post(A.sns == 1 ? "PostOK" : "PostFailed"); }
void SNS_sendMsg(int i, const char *uid)
{
	L();
	for (int k = 0; k < nFR; k++)
		if (uid && !strcmp(FR[k].uid, uid) && !FR[k].block && A.sns == 1) { post("InviteFriendSuccessed"); return; }
	post("InviteFriendFailed");
}
/* a message to a friend: what Kakao delivers is kept in $GAME_SERVER_SAVE/kakao_sent.txt, a "user id|text" line each */
void SNS_sendItem(int i, const char *uid, const char *msg)
{
	char p[1400];
	FILE *f;
	L();
	snprintf(p, sizeof p, "%s/kakao_sent.txt", SAVE);
	if (SAVE[0] && A.sns == 1 && (f = fopen(p, "a"))) { fprintf(f, "%s|%s\n", uid ? uid : "", msg ? msg : ""); fclose(f); }
}
FS1(GetNickName, A.sns == 2 ? "Guest" : A.nick)
FS1(GetUserImgUrl, A.sns == 2 ? "" : url(A.img))
FS1(GetUserID, A.sns == 2 ? "guest" : A.uid)
FI1(IsBlockMsg, A.blockmsg)
FI1(IsSignOut, A.sns == 0)
FI(IsLoginOK, A.sns != 0)
FI(IsLoginFailed, A.sns == 0)
FI(IsLogoutOK, logout_ok)
FI(IsUnregiOK, unregi_ok)

/* ---- calls from the Java stand-ins (stubs/Plugins): setting, sign-in data, products, accounts ---- */
void stub_config(const char *root, const char *save_dir)
{
	if (loaded && !strcmp(ROOT, root ? root : "") && !strcmp(SAVE, save_dir ? save_dir : "")) return;
	CP(ROOT, root);
	CP(SAVE, save_dir);
	loaded = 0;
}
const char *stub_pp(const char *what)
{
	static char b[8192];
	int n = 0;
	L();
	if (!strcmp(what, "login"))
		snprintf(b, sizeof b, "{\"extraInfo\":{\"result\":{\"recom_code\":\"%s\",\"API_TOKEN\":\"token-%d\",\"SECRET_KEY\":\"key\",\"SECRET_VER\":\"1\",\"guid\":\"%d\",\"INTRO_SERVER\":\"%s\"}}}",
			A.recom, A.guid, A.guid, url(""));
	else if (!strcmp(what, "accounts"))
		snprintf(b, sizeof b, "{\"accounts\":[{\"amt_total\":%d,\"member_id\":\"%d\"}]}", A.qp, A.guid);
	else {
		n = snprintf(b, sizeof b, "{\"products\":[");
		for (int i = 0; i < nP && n < (int)sizeof b - 128; i++)
			if (P[i].pt == 'W') n += snprintf(b + n, sizeof b - n, "%s{\"product_id\":%d,\"std_price_org\":%d,\"sale_price_org\":%d}", n > 13 ? "," : "", P[i].plat, P[i].price, P[i].sale);
		snprintf(b + n, sizeof b - n, "]}");
	}
	return b;
}
/* ---- album music player (dmaudioplay*): play list, order, repeat, shuffle, state queue; playback is timed, not sounded ---- */
typedef struct { int id; float len; char snd[128], pack[512]; } Node;
typedef struct { int order, id, state; } StateData;
static Node ND[256];
static int nND, ORD[256], nORD, cur = -1, rep, shuf, opened = -1, playing, paused, fpk = -1;
static float tsec;
static StateData SQ[32];
static int sq_h, sq_t;
static void push(int st) { StateData s = {cur, cur >= 0 ? ND[ORD[cur]].id : -1, st}; SQ[sq_t++ & 31] = s; }
/* the sound's length: the Ogg named snd in the opened pack (60 s when unread) */
static float ogglen(int id, const char *snd)
{
	char u[160];
	int sz;
	long rate, ch;
	snprintf(u, sizeof u, "fpk://%d:/%s", id, snd);
	unsigned char *b = fpack_load_any(u, &sz);
	double sec = b ? ogg_seconds(b, sz, &rate, &ch) : 0;
	free(b);
	return sec > 0 ? (float)sec : 60;
}
static void closenode(void)
{
	if (fpk >= 0) fpack_close(fpk);
	fpk = opened = -1;
	playing = paused = 0;
	tsec = 0;
}
static int opennode(void)
{
	if (cur < 0 || cur >= nORD) return -1;
	closenode();
	Node *n = &ND[ORD[cur]];
	if (access(n->pack, R_OK)) return -1;
	fpk = fpack_open((int)strlen(n->pack), n->pack, 1, 0, 0);
	if (n->len <= 0) n->len = ogglen(fpk, n->snd);
	opened = ORD[cur];
	playing = 1;
	push(101);
	return 0;
}
static int step(int dir, int repeat)
{
	if (!nORD) return -1;
	int c = cur + dir;
	if (c < 0 || c >= nORD) { if (!repeat) return -1; c = (c + nORD) % nORD; }
	return cur = c;
}
static void shuffle(void)
{
	for (int i = nORD - 1; i > 0; i--) { int j = rand() % (i + 1), t = ORD[i]; ORD[i] = ORD[j]; ORD[j] = t; }
}
int dmaudioplay(int m, int v)
{
	int i;
	switch (m) {
	case 6: for (i = 0; i < nORD; i++) if (ND[ORD[i]].id == v) return i; return -1;
	case 9: return cur >= 0 && cur < nORD ? ND[ORD[cur]].id : -1;
	case 103: return nORD > 0;
	case 106: case 107: i = step(m == 106 ? 1 : -1, v); return i;
	case 108: cur = v >= 0 && v < nORD ? v : -1; return cur;
	case 201: closenode(); nND = nORD = 0; cur = -1; return 0;
	case 204: nORD = 0; cur = -1; return 0;
	case 205: for (i = 0; i < nND; i++) if (ND[i].id == v && nORD < N(ORD)) { ORD[nORD++] = i; break; } return 0;
	case 206: if (shuf) shuffle(); return 0;
	case 301: rep = v; return 0;
	case 302: return rep;
	case 304: return shuf;
	case 401: if (opened >= 0 && cur >= 0 && opened == ORD[cur] && paused) return 1; return opennode();
	case 402: if (opened < 0) return -1; paused = 0; playing = 1; return 0;
	case 403: closenode(); return 0;
	case 404: if (opened < 0) return -1; paused = v != 0; playing = !paused; return 0;
	case 406: return playing;
	case 407: return paused;
	case 409: return opened >= 0;
	case 801: return fpk;
	}
	return 0;
}
float dmaudioplay_f(int m, float v)
{
	Node *n = opened >= 0 ? &ND[opened] : 0;
	switch (m) {
	case 504: return tsec;
	case 505: return n ? n->len : 0;
	case 506: if (n) tsec = v * n->len; return 0;
	case 507: return n && n->len > 0 ? tsec / n->len : 0;
	case 601:
		if (!n || !playing) return 0;
		tsec += v;
		if (tsec < n->len) return 0;
		push(103);
		closenode();
		if (step(1, rep) >= 0) opennode();
		return 0;
	}
	return 0;
}
void *dmaudioplay_p(int m, void *p)
{
	if (m != 703 || sq_h == sq_t || !p) return 0;
	memcpy(p, &SQ[sq_h++ & 31], sizeof(StateData));
	return p;
}
void *dmaudioplay_arr(int m, void **a)
{
	if (m == 202 && nND < N(ND)) {
		Node *n = &ND[nND++];
		n->id = (int)(long)a[0];
		CP(n->snd, (char *)a[1]);
		CP(n->pack, (char *)a[2]);
		n->len = 0;
	} else if (m == 303) {
		shuf = (int)(long)a[0];
		if (shuf) shuffle();
	}
	return 0;
}
