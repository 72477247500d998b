/*
 * Stand-in for the vendor's native SDK library (hcsdkunity) and the game server behind it.
 * It exports the entry names that Natives.cs binds (misspellings included) for the calls the
 * game makes, and does their work in memory: screen and locales, localisations, profiles and
 * their saves, the server copy, score tables ranked with a few other players, achievements,
 * server ad and articles, the quit dialog and network URLs. It writes what a device would show.
 * Purchases always answer unpaid (canceled); only a test's own call to hcsdkStubAnswerPurchased
 * makes them answer purchased. isDemoVersion answers true. Exports named hcsdkStub* are the
 * stand-in's own, for tests.
 *
 * Layouts are those IntPtrExR reads: strings are a 32-bit count then one 32-bit code per
 * character; int arrays a 32-bit count then values; records a 64-bit count then 64-bit values.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RESULT_OK 0
#define RESULT_EVENT_HANDLED 1
#define PURCHASE_STATE_PURCHASED 0
#define PURCHASE_STATE_CANCELED 1
#define MAX_PROFILES 8
#define MAX_TABLES 8
#define MAX_ROWS 64
#define MAX_LOCALES 16
#define NAME_LEN 64
#define PRODUCTS 5

typedef void (*submit_cb)(int error, int record_id, int global_pos, int mounth_pos, int week_pos);
typedef void (*scores_cb)(int error, void *positions, void *names, void *records);
typedef void (*load_cb)(void *data);
typedef void *(*save_cb)(void);
typedef void (*bool_cb)(int flag);
typedef void (*purchase_cb)(int product, int state);

typedef struct {
	char name[NAME_LEN];
	unsigned char *save;
	int save_len;
	int server_exists;
	unsigned char *server;
	int server_len;
	char table[MAX_TABLES][NAME_LEN];
	int score[MAX_TABLES];
	int tables;
	unsigned int achievements[4];
} profile_t;

typedef struct {
	char name[NAME_LEN];
	char player[MAX_ROWS][NAME_LEN];
	long long record[MAX_ROWS];
	int rows;
} board_t;

/* The other players a new score table starts with. */
static const char *others[] = { "Bonebreaker", "NightRider", "Ash", "Gravedigger", "Mika", "RoadKill",
	"Dusty", "Hunter77", "Lena", "OldTruck", "Zed", "Ivan" };
static const long long others_score[] = { 9600, 7200, 5400, 4100, 3000, 2200, 1500, 1000, 600, 300, 120, 40 };

static struct {
	int width;
	char locale[MAX_LOCALES][8];
	int locales, active_locale;
	profile_t profile[MAX_PROFILES];
	int profiles, active;
	board_t board[MAX_TABLES];
	int boards;
	int ad_playing;
	int articles_button, articles_open;
	int quit_open;
	bool_cb quit_cb;
	int pointer_down_fullscreen;
	int answer_purchased;
	int purchased[PRODUCTS];
	submit_cb on_submit;
	scores_cb on_scores;
	load_cb on_load, on_load_server;
	save_cb on_save;
	bool_cb on_server_exists;
	purchase_cb on_purchase;
} sdk;

static char last_line[512];
static int32_t *string_buf;

static void say(const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	vsnprintf(last_line, sizeof last_line, fmt, ap);
	va_end(ap);
	printf("[SDK] %s\n", last_line);
	fflush(stdout);
}

/* A string in IntPtrExR's layout; the buffer stays the library's until the next call. */
static void *out_string(const char *s)
{
	int n = (int)strlen(s);
	free(string_buf);
	string_buf = malloc(sizeof(int32_t) * (n + 1));
	string_buf[0] = n;
	for (int i = 0; i < n; i++)
		string_buf[i + 1] = (unsigned char)s[i];
	return string_buf;
}

static profile_t *active_profile(void)
{
	return sdk.active >= 0 && sdk.active < sdk.profiles ? &sdk.profile[sdk.active] : NULL;
}

static void *length_prefixed(const unsigned char *data, int len)
{
	unsigned char *buf = malloc(4 + (len > 0 ? len : 0));
	int32_t n = len;
	memcpy(buf, &n, 4);
	if (len > 0)
		memcpy(buf + 4, data, len);
	return buf;
}

static int read_length_prefixed(void *ptr, unsigned char **out)
{
	int32_t n;
	if (!ptr)
		return -1;
	memcpy(&n, ptr, 4);
	*out = malloc(n > 0 ? n : 1);
	if (n > 0)
		memcpy(*out, (unsigned char *)ptr + 4, n);
	return n;
}

/* The local save, as the game's save callback gives it now. */
static void take_save(profile_t *p)
{
	unsigned char *data;
	void *ptr;
	int n;
	if (!sdk.on_save)
		return;
	ptr = sdk.on_save();
	n = read_length_prefixed(ptr, &data);
	free(ptr);
	if (n < 0)
		return;
	free(p->save);
	p->save = data;
	p->save_len = n;
}

int nativeInit(int width, int height, const char *locales, int separate_files, int achievements_count, int rms_protocol, int x_key)
{
	char buf[256];
	char *tok, *rest;
	sdk.width = width;
	sdk.locales = 0;
	snprintf(buf, sizeof buf, "%s", locales ? locales : "");
	for (tok = strtok_r(buf, ", ", &rest); tok && sdk.locales < MAX_LOCALES; tok = strtok_r(NULL, ", ", &rest))
		snprintf(sdk.locale[sdk.locales++], sizeof sdk.locale[0], "%s", tok);
	sdk.active_locale = 0;
	say("init %dx%d, %d localisations", width, height, sdk.locales);
	return RESULT_OK;
}

int nativeDeinit(void)
{
	say("terminated");
	return RESULT_OK;
}

int nativeUpdate(int delta) { return RESULT_OK; }
int nativeDraw(void) { return RESULT_OK; }

int nativeIsGUIFullscreen(void)
{
	return sdk.articles_open || sdk.quit_open;
}

int nativePointerPressed(int id, int x, int y)
{
	sdk.pointer_down_fullscreen = nativeIsGUIFullscreen();
	return sdk.pointer_down_fullscreen ? RESULT_EVENT_HANDLED : RESULT_OK;
}

int nativePointerMoved(int id, int x, int y)
{
	return nativeIsGUIFullscreen() ? RESULT_EVENT_HANDLED : RESULT_OK;
}

/* A tap (press and release) closes an open full-screen view; the quit dialog answers by half. */
int nativePointerReleased(int id, int x, int y)
{
	int tapped = sdk.pointer_down_fullscreen;
	sdk.pointer_down_fullscreen = 0;
	if (!tapped || !nativeIsGUIFullscreen())
		return nativeIsGUIFullscreen() ? RESULT_EVENT_HANDLED : RESULT_OK;
	if (sdk.quit_open) {
		int yes = x < sdk.width / 2;
		bool_cb cb = sdk.quit_cb;
		sdk.quit_open = 0;
		sdk.quit_cb = NULL;
		say("quit dialog answered %s", yes ? "yes" : "no");
		if (cb)
			cb(yes);
	} else {
		sdk.articles_open = 0;
		say("articles closed");
	}
	return RESULT_EVENT_HANDLED;
}

void nativeServerADInit(int move_type, int align, int x, int y)
{
	say("server ad ready (move %d, align %d, at %d,%d)", move_type, align, x, y);
}

void nativeServerADPlay(void)
{
	if (!sdk.ad_playing)
		say("server ad plays");
	sdk.ad_playing = 1;
}

void nativeServerADStop(void)
{
	if (sdk.ad_playing)
		say("server ad stops");
	sdk.ad_playing = 0;
}

void nativeServerArticlesInit(int channel)
{
	say("articles ready on channel %d", channel);
}

void nativeServerArticlesShowButton(int channel, int x, int y, int anchor)
{
	sdk.articles_button = 1;
	say("articles button at %d,%d (anchor %d)", x, y, anchor);
}

void nativeServerArticlesHideButton(int channel)
{
	if (sdk.articles_button)
		say("articles button hidden");
	sdk.articles_button = 0;
}

void nativeServerArticlesShow(int channel)
{
	sdk.articles_open = 1;
	say("articles open");
}

void nativeStringsActivateLocalizationIndex(int index)
{
	if (index >= 0 && index < sdk.locales)
		sdk.active_locale = index;
}

void nativeStringsActivateLocalizationShortName(const char *name)
{
	for (int i = 0; name && i < sdk.locales; i++)
		if (strcmp(sdk.locale[i], name) == 0)
			sdk.active_locale = i;
}

int nativeStringsActivateNextLocalization(void)
{
	if (sdk.locales > 0)
		sdk.active_locale = (sdk.active_locale + 1) % sdk.locales;
	return sdk.active_locale;
}

int nativeStringsActivatePrevLocalization(void)
{
	if (sdk.locales > 0)
		sdk.active_locale = (sdk.active_locale + sdk.locales - 1) % sdk.locales;
	return sdk.active_locale;
}

int nativeStringsGetActiveLocalizationIndex(void) { return sdk.active_locale; }

void *nativeStringsGetActiveLocalizationShort(void)
{
	return out_string(sdk.locales > 0 ? sdk.locale[sdk.active_locale] : "");
}

/* The library's own properties: the active localisation and the list it was given. */
void *nativeStringsGetPropertyStr(const char *key)
{
	char buf[MAX_LOCALES * 8];
	buf[0] = 0;
	if (key && strcmp(key, "locale") == 0)
		return nativeStringsGetActiveLocalizationShort();
	if (key && strcmp(key, "locales") == 0) {
		for (int i = 0; i < sdk.locales; i++) {
			if (i > 0)
				strcat(buf, ",");
			strcat(buf, sdk.locale[i]);
		}
	}
	return out_string(buf);
}

int nativeProfileIsExternalNetworkURLAvailable(int net) { return net >= 0 && net <= 3; }

void nativeProfileOpenExternalNetworkURL(int net)
{
	static const char *urls[] = { "http://vk.com", "http://www.facebook.com", "http://twitter.com", "http://my.mail.ru" };
	if (nativeProfileIsExternalNetworkURLAvailable(net))
		say("opens %s", urls[net]);
}

int nativeProfileNewProfile(const char *name)
{
	profile_t *p;
	if (!name || sdk.profiles >= MAX_PROFILES)
		return -1;
	p = &sdk.profile[sdk.profiles];
	memset(p, 0, sizeof *p);
	snprintf(p->name, NAME_LEN, "%s", name);
	if (sdk.active < 0 || sdk.active >= sdk.profiles)
		sdk.active = sdk.profiles;
	say("profile %s created", p->name);
	return sdk.profiles++;
}

int nativeProfileGetIndexByName(const char *name)
{
	for (int i = 0; name && i < sdk.profiles; i++)
		if (strcmp(sdk.profile[i].name, name) == 0)
			return i;
	return -1;
}

int nativeProfileNameExists(const char *name) { return nativeProfileGetIndexByName(name) >= 0; }

int nativeProfileActivateProfile(int index)
{
	void *buf;
	if (index < 0 || index >= sdk.profiles)
		return 0;
	sdk.active = index;
	if (sdk.on_load) {
		buf = length_prefixed(sdk.profile[index].save, sdk.profile[index].save_len);
		sdk.on_load(buf);
		free(buf);
	}
	return 1;
}

void nativeProfileSave(void)
{
	profile_t *p = active_profile();
	if (p) {
		take_save(p);
		say("profile %s saved (%d bytes)", p->name, p->save_len);
	}
}

void nativeProfileIsServerSaveExists(void)
{
	profile_t *p = active_profile();
	if (sdk.on_server_exists)
		sdk.on_server_exists(p && p->server_exists);
}

void nativeProfileSaveToServer(void)
{
	profile_t *p = active_profile();
	if (!p)
		return;
	take_save(p);
	free(p->server);
	p->server = malloc(p->save_len > 0 ? p->save_len : 1);
	if (p->save_len > 0)
		memcpy(p->server, p->save, p->save_len);
	p->server_len = p->save_len;
	p->server_exists = 1;
	say("server copy of %s saved (%d bytes)", p->name, p->server_len);
}

void nativeProfileLoadFromServer(void)
{
	profile_t *p = active_profile();
	void *buf;
	if (!p || !p->server_exists || !sdk.on_load_server)
		return;
	buf = length_prefixed(p->server, p->server_len);
	sdk.on_load_server(buf);
	free(buf);
}

void nativeProfileDeleteServerSave(void)
{
	profile_t *p = active_profile();
	if (!p)
		return;
	free(p->server);
	p->server = NULL;
	p->server_len = 0;
	p->server_exists = 0;
	say("server copy of %s deleted", p->name);
}

static int *score_slot(profile_t *p, const char *table, int create)
{
	for (int i = 0; i < p->tables; i++)
		if (strcmp(p->table[i], table) == 0)
			return &p->score[i];
	if (!create || p->tables >= MAX_TABLES)
		return NULL;
	snprintf(p->table[p->tables], NAME_LEN, "%s", table);
	p->score[p->tables] = 0;
	return &p->score[p->tables++];
}

void nativeProfileSetScore(const char *table, int score)
{
	profile_t *p = active_profile();
	int *slot = p && table ? score_slot(p, table, 1) : NULL;
	if (slot)
		*slot = score;
}

int nativeProfileGetScore(const char *table)
{
	profile_t *p = active_profile();
	int *slot = p && table ? score_slot(p, table, 0) : NULL;
	return slot ? *slot : 0;
}

static board_t *find_board(const char *name)
{
	board_t *b;
	for (int i = 0; i < sdk.boards; i++)
		if (strcmp(sdk.board[i].name, name) == 0)
			return &sdk.board[i];
	if (sdk.boards >= MAX_TABLES)
		return NULL;
	b = &sdk.board[sdk.boards++];
	memset(b, 0, sizeof *b);
	snprintf(b->name, NAME_LEN, "%s", name);
	for (int i = 0; i < (int)(sizeof others / sizeof others[0]); i++) {
		snprintf(b->player[i], NAME_LEN, "%s", others[i]);
		b->record[i] = others_score[i];
	}
	b->rows = sizeof others / sizeof others[0];
	return b;
}

/* Row of the player in the board, kept in falling order of records; -1 if absent. */
static int find_row(board_t *b, const char *player)
{
	for (int i = 0; i < b->rows; i++)
		if (strcmp(b->player[i], player) == 0)
			return i;
	return -1;
}

static int place(board_t *b, const char *player, long long record)
{
	int row = find_row(b, player);
	if (row < 0) {
		if (b->rows >= MAX_ROWS)
			return -1;
		row = b->rows++;
		snprintf(b->player[row], NAME_LEN, "%s", player);
	}
	b->record[row] = record;
	while (row > 0 && b->record[row - 1] < b->record[row]) {
		char name[NAME_LEN];
		long long r = b->record[row - 1];
		memcpy(name, b->player[row - 1], NAME_LEN);
		memcpy(b->player[row - 1], b->player[row], NAME_LEN);
		memcpy(b->player[row], name, NAME_LEN);
		b->record[row - 1] = b->record[row];
		b->record[row] = r;
		row--;
	}
	while (row + 1 < b->rows && b->record[row + 1] > b->record[row]) {
		char name[NAME_LEN];
		long long r = b->record[row + 1];
		memcpy(name, b->player[row + 1], NAME_LEN);
		memcpy(b->player[row + 1], b->player[row], NAME_LEN);
		memcpy(b->player[row], name, NAME_LEN);
		b->record[row + 1] = b->record[row];
		b->record[row] = r;
		row++;
	}
	return row;
}

void nativeProfileSubmitServerScores(const char *table)
{
	profile_t *p = active_profile();
	board_t *b = table ? find_board(table) : NULL;
	int row = p && b ? place(b, p->name, nativeProfileGetScore(table)) : -1;
	if (!sdk.on_submit)
		return;
	if (row < 0)
		sdk.on_submit(1, 0, 0, 0, 0);
	else
		sdk.on_submit(RESULT_OK, 0, row + 1, row + 1, row + 1);
}

/* The top rows from top_offset, then a window of the rows above the player, the player and the
 * rows below, moved to stay within the board. */
void nativeProfileGetServerScores(const char *table, int top_offset, int top_count, int above_count, int below_count)
{
	profile_t *p = active_profile();
	board_t *b = table ? find_board(table) : NULL;
	int rows[2 * MAX_ROWS], n = 0, size = 0, start, window, me;
	int32_t *pos, *names;
	int64_t *rec;
	if (!sdk.on_scores)
		return;
	if (!b || !p) {
		sdk.on_scores(1, NULL, NULL, NULL);
		return;
	}
	for (int i = top_offset; i < b->rows && i < top_offset + top_count; i++)
		rows[n++] = i;
	me = p ? find_row(b, p->name) : -1;
	window = above_count + 1 + below_count;
	if (window > b->rows)
		window = b->rows;
	start = me >= 0 ? me - above_count : top_offset + top_count;
	if (start + window > b->rows)
		start = b->rows - window;
	if (start < 0)
		start = 0;
	for (int i = start; i < start + window; i++)
		rows[n++] = i;
	pos = malloc(4 * (n + 1));
	rec = malloc(8 * (n + 1));
	for (int i = 0; i < n; i++)
		size += 1 + (int)strlen(b->player[rows[i]]);
	names = malloc(4 * (1 + size));
	pos[0] = n;
	rec[0] = n;
	names[0] = n;
	size = 1;
	for (int i = 0; i < n; i++) {
		const char *s = b->player[rows[i]];
		int len = (int)strlen(s);
		pos[i + 1] = rows[i] + 1;
		rec[i + 1] = b->record[rows[i]];
		names[size++] = len;
		for (int c = 0; c < len; c++)
			names[size++] = (unsigned char)s[c];
	}
	sdk.on_scores(RESULT_OK, pos, names, rec);
	free(pos);
	free(names);
	free(rec);
}

int nativeProfileAddAchievement(int index)
{
	profile_t *p = active_profile();
	if (!p || index < 0 || index >= 128)
		return 0;
	p->achievements[index / 32] |= 1u << (index % 32);
	return 1;
}

int nativeProfileGetAchievement(int index)
{
	profile_t *p = active_profile();
	return p && index >= 0 && index < 128 && (p->achievements[index / 32] >> (index % 32)) & 1;
}

void nativeProfileSyncAchievements(void)
{
	profile_t *p = active_profile();
	int n = 0;
	for (int i = 0; p && i < 128; i++)
		n += nativeProfileGetAchievement(i);
	say("%d achievements synchronised", n);
}

void nativeProfileRegisterSubmitScoresCallback(submit_cb cb) { sdk.on_submit = cb; }
void nativeProfileRegisterGetScoresCallback(scores_cb cb) { sdk.on_scores = cb; }
void nativeProfileRegisterLoadCallback(load_cb cb) { sdk.on_load = cb; }
void nativeProfileRegisterSaveCallback(save_cb cb) { sdk.on_save = cb; }
void nativeProfieRegisterLoadFromServerCallback(load_cb cb) { sdk.on_load_server = cb; }
void nativeProflieRegisterIsServerSaveExistsCallback(bool_cb cb) { sdk.on_server_exists = cb; }
void nativeProfileRegisterPurchaseStateChangedCallback(purchase_cb cb) { sdk.on_purchase = cb; }

int nativeProfileIsProductSupported(int product) { return product >= 0 && product < PRODUCTS; }

int nativeProfileGetProductsCount(int product)
{
	return nativeProfileIsProductSupported(product) ? sdk.purchased[product] : 0;
}

int nativeProfilePurchaseProduct(int product)
{
	int state = sdk.answer_purchased ? PURCHASE_STATE_PURCHASED : PURCHASE_STATE_CANCELED;
	if (!nativeProfileIsProductSupported(product))
		return 0;
	say("purchase of product %d %s", product, state == PURCHASE_STATE_PURCHASED ? "paid" : "canceled");
	if (state == PURCHASE_STATE_PURCHASED)
		sdk.purchased[product]++;
	if (sdk.on_purchase)
		sdk.on_purchase(product, state);
	return 1;
}

void *nativeAllocateMemory(int size) { return malloc(size > 0 ? size : 1); }

void nativeShowQuitDialog(bool_cb cb)
{
	sdk.quit_open = 1;
	sdk.quit_cb = cb;
	say("quit dialog open: left half quits, right half stays");
}

void *nativeGetAppVersion(void) { return out_string("1.0"); }

int nativeIsDemoVersion(void) { return 1; }

void nativeShowDemoDialog(void) { say("demo version dialog open"); }

/* The stand-in's own exports, for tests alone. */
void hcsdkStubAnswerPurchased(int purchased) { sdk.answer_purchased = purchased; }

const char *hcsdkStubLastLine(void) { return last_line; }

/* What a device would show now: the server ad playing, the articles button and view, the server
 * copy of the active profile. */
int hcsdkStubState(const char *what)
{
	profile_t *p = active_profile();
	if (strcmp(what, "ad_playing") == 0)
		return sdk.ad_playing;
	if (strcmp(what, "articles_button") == 0)
		return sdk.articles_button;
	if (strcmp(what, "articles_open") == 0)
		return sdk.articles_open;
	if (strcmp(what, "server_exists") == 0)
		return p && p->server_exists;
	return -1;
}

void hcsdkStubReset(void)
{
	for (int i = 0; i < sdk.profiles; i++) {
		free(sdk.profile[i].save);
		free(sdk.profile[i].server);
	}
	memset(&sdk, 0, sizeof sdk);
	sdk.active = -1;
	last_line[0] = 0;
}

__attribute__((constructor)) static void start(void) { sdk.active = -1; }
