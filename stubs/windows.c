/*
 * Stand-in for Windows: the calls the program makes into kernel32 (process list, power status),
 * powrprof (power plans), dwmapi (desktop composition) and user32 (power
 * notifications), for running it under Mono on Linux. It is not Windows: the
 * stand-in machine keeps its state in plain files in $WINDOWS_STANDIN_DIR
 * (default $HOME/.windows-standin):
 *   plans        a plan on each line: its GUID and its name
 *   active       the GUID of the active plan
 *   composition  1 when desktop composition (Aero) is on, 0 when off
 *   battery      power source and percentage, "ac 100" or "dc 25"
 * Built into libkernel32.so, libpowrprof.so, libdwmapi.so and libuser32.so.
 */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <dirent.h>
#include <iconv.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef int32_t LONG;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define WM_POWERBROADCAST 0x0218
#define PBT_POWERSETTINGCHANGE 0x8013
#define MAX_PLANS 64

static const char *default_plans =
	"381b4222-f694-41f0-9685-ff5bb260df2e Balanced\n"
	"8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c High performance\n"
	"a1841308-3541-4fab-bc81-f71556f20b4a Power saver\n";

/* The folder's file NAME; the folder and the file are created with CONTENT when missing. */
static const char *state_file(const char *name, const char *content) {
	static __thread char path[4096];
	const char *dir = getenv("WINDOWS_STANDIN_DIR");
	if (dir && *dir)
		snprintf(path, sizeof path, "%s", dir);
	else
		snprintf(path, sizeof path, "%s/.windows-standin", getenv("HOME"));
	mkdir(path, 0755);
	strncat(path, "/", sizeof path - strlen(path) - 1);
	strncat(path, name, sizeof path - strlen(path) - 1);
	if (access(path, F_OK) != 0) {
		FILE *f = fopen(path, "w");
		if (f) {
			fputs(content, f);
			fclose(f);
		}
	}
	return path;
}

static void read_state(const char *name, const char *content, char *buf, size_t size) {
	FILE *f = fopen(state_file(name, content), "r");
	size_t n = f ? fread(buf, 1, size - 1, f) : 0;
	buf[n] = 0;
	if (f)
		fclose(f);
}

static void write_state(const char *name, const char *content) {
	FILE *f = fopen(state_file(name, content), "w");
	if (f) {
		fputs(content, f);
		fclose(f);
	}
}

static int parse_guid(const char *s, GUID *g) {
	return sscanf(s, "%8x-%4hx-%4hx-%2hhx%2hhx-%2hhx%2hhx%2hhx%2hhx%2hhx%2hhx",
		&g->Data1, &g->Data2, &g->Data3, &g->Data4[0], &g->Data4[1], &g->Data4[2],
		&g->Data4[3], &g->Data4[4], &g->Data4[5], &g->Data4[6], &g->Data4[7]) == 11;
}

static void format_guid(const GUID *g, char *s) {
	sprintf(s, "%08x-%04hx-%04hx-%02hhx%02hhx-%02hhx%02hhx%02hhx%02hhx%02hhx%02hhx\n",
		g->Data1, g->Data2, g->Data3, g->Data4[0], g->Data4[1], g->Data4[2],
		g->Data4[3], g->Data4[4], g->Data4[5], g->Data4[6], g->Data4[7]);
}

/* Reads the plans file: their GUIDs and, unless NAMES is NULL, names; returns how many. */
static int read_plans(GUID *guids, char names[][256]) {
	char buf[MAX_PLANS * 300], *line, *save = NULL;
	int count = 0;
	read_state("plans", default_plans, buf, sizeof buf);
	for (line = strtok_r(buf, "\n", &save); line && count < MAX_PLANS; line = strtok_r(NULL, "\n", &save)) {
		if (parse_guid(line, &guids[count])) {
			if (names)
				snprintf(names[count], 256, "%s", line[36] ? line + 37 : "");
			count++;
		}
	}
	return count;
}

static int find_plan(const GUID *g, char *name) {
	GUID guids[MAX_PLANS];
	static __thread char names[MAX_PLANS][256];
	int i, count = read_plans(guids, names);
	for (i = 0; i < count; i++) {
		if (memcmp(&guids[i], g, sizeof *g) == 0) {
			if (name)
				strcpy(name, names[i]);
			return 1;
		}
	}
	return 0;
}

/* ---- powrprof ---- */

DWORD PowerEnumerate(void *root, const GUID *scheme, const GUID *subgroup, DWORD access, DWORD index, uint8_t *buffer, DWORD *size) {
	GUID guids[MAX_PLANS];
	if (index >= (DWORD)read_plans(guids, NULL))
		return ERROR_NO_MORE_ITEMS;
	if (buffer && *size >= sizeof(GUID))
		memcpy(buffer, &guids[index], sizeof(GUID));
	else if (buffer) {
		*size = sizeof(GUID);
		return ERROR_MORE_DATA;
	}
	*size = sizeof(GUID);
	return ERROR_SUCCESS;
}

DWORD PowerReadFriendlyName(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting, uint8_t *buffer, DWORD *size) {
	char name[256], utf16[520], *in = name, *out = utf16;
	size_t inleft, outleft = sizeof utf16 - 2;
	DWORD needed;
	iconv_t cd;
	if (!find_plan(scheme, name))
		return ERROR_FILE_NOT_FOUND;
	inleft = strlen(name);
	cd = iconv_open("UTF-16LE", "UTF-8");
	iconv(cd, &in, &inleft, &out, &outleft);
	iconv_close(cd);
	out[0] = out[1] = 0;
	needed = (DWORD)(out - utf16) + 2;
	if (buffer && *size < needed) {
		*size = needed;
		return ERROR_MORE_DATA;
	}
	if (buffer)
		memcpy(buffer, utf16, needed);
	*size = needed;
	return ERROR_SUCCESS;
}

DWORD PowerGetActiveScheme(void *root, GUID **active) {
	char buf[64];
	GUID *g = malloc(sizeof(GUID));
	read_state("active", "381b4222-f694-41f0-9685-ff5bb260df2e\n", buf, sizeof buf);
	if (!parse_guid(buf, g)) {
		free(g);
		return ERROR_FILE_NOT_FOUND;
	}
	*active = g;
	return ERROR_SUCCESS;
}

DWORD PowerSetActiveScheme(void *root, const GUID *scheme) {
	char buf[64];
	if (!find_plan(scheme, NULL))
		return ERROR_FILE_NOT_FOUND;
	format_guid(scheme, buf);
	write_state("active", buf);
	return ERROR_SUCCESS;
}

/* ---- dwmapi ---- */

LONG DwmIsCompositionEnabled(int32_t *enabled) {
	char buf[8];
	read_state("composition", "1\n", buf, sizeof buf);
	*enabled = buf[0] == '1';
	return 0;
}

LONG DwmEnableComposition(unsigned int action) {
	write_state("composition", action ? "1\n" : "0\n");
	return 0;
}

/* ---- kernel32: process snapshot from /proc ---- */

typedef struct {
	DWORD dwSize;
	DWORD cntUsage;
	DWORD th32ProcessID;
	uintptr_t th32DefaultHeapID;
	DWORD th32ModuleID;
	DWORD cntThreads;
	DWORD th32ParentProcessID;
	LONG pcPriClassBase;
	DWORD dwFlags;
	char szExeFile[260];
} PROCESSENTRY32;

typedef struct {
	int count, next;
	DWORD pids[4096];
	char names[4096][16];
} Snapshot;

void *CreateToolhelp32Snapshot(DWORD flags, DWORD pid) {
	Snapshot *s = calloc(1, sizeof *s);
	DIR *proc = opendir("/proc");
	struct dirent *e;
	while (proc && (e = readdir(proc)) && s->count < 4096) {
		char path[300], stat[512], *open, *close;
		FILE *f;
		size_t n;
		if (e->d_name[0] < '0' || e->d_name[0] > '9')
			continue;
		snprintf(path, sizeof path, "/proc/%s/stat", e->d_name);
		if (!(f = fopen(path, "r")))
			continue;
		n = fread(stat, 1, sizeof stat - 1, f);
		fclose(f);
		stat[n] = 0;
		/* "pid (name) state ...": an ended process that is not yet reaped is left out */
		open = strchr(stat, '(');
		close = strrchr(stat, ')');
		if (!open || !close || close[2] == 'Z' || close[2] == 'X')
			continue;
		*close = 0;
		s->pids[s->count] = (DWORD)atoi(e->d_name);
		snprintf(s->names[s->count++], 16, "%s", open + 1);
	}
	if (proc)
		closedir(proc);
	return s;
}

int Process32Next(void *snapshot, PROCESSENTRY32 *entry) {
	Snapshot *s = snapshot;
	if (s->next >= s->count)
		return 0;
	entry->th32ProcessID = s->pids[s->next];
	snprintf(entry->szExeFile, sizeof entry->szExeFile, "%s", s->names[s->next++]);
	return 1;
}

int Process32First(void *snapshot, PROCESSENTRY32 *entry) {
	if (entry->dwSize != sizeof *entry)
		return 0;
	((Snapshot *)snapshot)->next = 0;
	return Process32Next(snapshot, entry);
}

int CloseHandle(void *handle) {
	if (!handle)
		return 0;
	free(handle);
	return 1;
}

/* ---- user32: power setting notifications ---- */

typedef struct {
	GUID PowerSetting;
	DWORD DataLength;
	DWORD Data;
} POWERBROADCAST_SETTING;

/* GUID_ACDC_POWER_SOURCE and GUID_BATTERY_PERCENTAGE_REMAINING */
static const char *setting_guids[2] = { "5d3e9a59-e9d5-4b00-a6bd-ff34ff516548", "a7ad8041-b45a-4cae-87a3-eecbb468a9e1" };

static struct { int used, pending, setting; unsigned long hwnd; } regs[16];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t watcher;
static int watching;
/* One slot a setting. X11 carries 32-bit values, so the page lies below 4 GiB. */
static POWERBROADCAST_SETTING *slots;

static void read_battery(int *values) {
	char buf[64];
	read_state("battery", "ac 100\n", buf, sizeof buf);
	values[0] = strncmp(buf, "dc", 2) == 0;
	values[1] = atoi(buf + 2);
}

/* Posts WM_POWERBROADCAST to the window as Mono's X11 driver takes a posted message. */
static void post(Display *display, Atom atom, unsigned long hwnd, int setting, int value) {
	XEvent ev;
	parse_guid(setting_guids[setting], &slots[setting].PowerSetting);
	slots[setting].DataLength = sizeof(DWORD);
	slots[setting].Data = (DWORD)value;
	memset(&ev, 0, sizeof ev);
	ev.xclient.type = ClientMessage;
	ev.xclient.window = hwnd;
	ev.xclient.message_type = atom;
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = (long)hwnd;
	ev.xclient.data.l[1] = WM_POWERBROADCAST;
	ev.xclient.data.l[2] = PBT_POWERSETTINGCHANGE;
	ev.xclient.data.l[3] = (long)(uintptr_t)&slots[setting];
	XSendEvent(display, hwnd, False, NoEventMask, &ev);
}

/* Posts each registration's value at once, and again each time the battery file changes. */
static void *watch(void *arg) {
	Display *display = XOpenDisplay(NULL);
	Atom atom;
	int last[2] = { -1, -1 }, now[2], i;
	if (!display)
		return NULL;
	atom = XInternAtom(display, "_SWF_PostMessageAtom", False);
	for (;;) {
		read_battery(now);
		pthread_mutex_lock(&lock);
		for (i = 0; i < 16; i++) {
			if (regs[i].used && (regs[i].pending || now[regs[i].setting] != last[regs[i].setting]))
				post(display, atom, regs[i].hwnd, regs[i].setting, now[regs[i].setting]);
			regs[i].pending = 0;
		}
		pthread_mutex_unlock(&lock);
		XFlush(display);
		last[0] = now[0];
		last[1] = now[1];
		usleep(100000);
	}
	return NULL;
}

void *RegisterPowerSettingNotification(void *recipient, const GUID *setting, DWORD flags) {
	GUID g;
	int i, which;
	void *result = NULL;
	for (which = 0; which < 2; which++)
		if (parse_guid(setting_guids[which], &g) && memcmp(&g, setting, sizeof g) == 0)
			break;
	if (which == 2)
		return NULL;
	pthread_mutex_lock(&lock);
	for (i = 0; !slots && i < 64; i++) {
		void *page = mmap((void *)(uintptr_t)(0x10000000 + i * 0x100000), 4096, PROT_READ | PROT_WRITE,
			MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
		if (page != MAP_FAILED)
			slots = page;
	}
	for (i = 0; slots && i < 16 && !result; i++) {
		if (!regs[i].used) {
			regs[i].used = regs[i].pending = 1;
			regs[i].setting = which;
			regs[i].hwnd = (unsigned long)(uintptr_t)recipient;
			result = (void *)(uintptr_t)(i + 1);
		}
	}
	if (result && !watching)
		watching = pthread_create(&watcher, NULL, watch, NULL) == 0;
	pthread_mutex_unlock(&lock);
	return result;
}

int UnregisterPowerSettingNotification(void *handle) {
	uintptr_t i = (uintptr_t)handle - 1;
	int result = 0;
	pthread_mutex_lock(&lock);
	if (i < 16 && regs[i].used) {
		regs[i].used = 0;
		result = 1;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

/* ---- kernel32: power status, from the battery file ---- */

typedef struct {
	uint8_t ACLineStatus;
	uint8_t BatteryFlag;
	uint8_t BatteryLifePercent;
	uint8_t SystemStatusFlag;
	DWORD BatteryLifeTime;
	DWORD BatteryFullLifeTime;
} SYSTEM_POWER_STATUS;

/* "ac N" is on line at N %, "dc N" off line at N %; the flags and times are unknown. */
int GetSystemPowerStatus(SYSTEM_POWER_STATUS *status) {
	int values[2];
	read_battery(values);
	status->ACLineStatus = values[0] ? 0 : 1;
	status->BatteryFlag = 255;
	status->BatteryLifePercent = (uint8_t)values[1];
	status->SystemStatusFlag = 0;
	status->BatteryLifeTime = status->BatteryFullLifeTime = (DWORD)-1;
	return 1;
}
