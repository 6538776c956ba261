/*
 * Stand-in for the Windows system libraries (kernel32, user32, advapi32, shfolder) that the
 * library calls by P/Invoke, so those calls run under Mono on Linux. It holds only the entry
 * points the build calls. Where Linux can, it does the real work: the running program's path,
 * the thread id, a file's times on an open file descriptor, the processor architecture, the
 * folder a CSIDL names under the user's home and a per-thread message queue. Where this machine
 * must not or cannot act, it answers plainly: ExitWindowsEx and the privilege calls report
 * success and shut nothing down; GetVersionEx reports failure, as on a system without a Windows
 * version. ZALRELIN.dll.config maps the Windows library names here.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <unistd.h>

typedef int BOOL;

/* ---- kernel32 ---- */

int GetCurrentThreadId(void)
{
    return (int)syscall(SYS_gettid);
}

void *GetCurrentProcess(void)
{
    return (void *)(intptr_t)-1; /* the pseudo handle of the calling process */
}

/*
 * The running program: for a program run by mono, the main assembly's file as Mono holds it
 * (a full path, whatever the current folder is now); otherwise the executable itself.
 */
int GetModuleFileName(void *module, char *buffer, int length)
{
    char path[PATH_MAX] = "";
    void *(*get_main)(void) = (void *(*)(void))dlsym(RTLD_DEFAULT, "mono_assembly_get_main");
    void *(*get_image)(void *) = (void *(*)(void *))dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
    const char *(*get_filename)(void *) =
        (const char *(*)(void *))dlsym(RTLD_DEFAULT, "mono_image_get_filename");
    void *assembly = get_main && get_image && get_filename ? get_main() : NULL;
    if (assembly)
        snprintf(path, sizeof path, "%s", get_filename(get_image(assembly)));
    if (path[0] == '\0') {
        ssize_t len = readlink("/proc/self/exe", path, sizeof path - 1);
        path[len > 0 ? len : 0] = '\0';
    }
    if (length <= 0)
        return 0;
    snprintf(buffer, (size_t)length, "%s", path);
    return (int)strlen(buffer);
}

typedef struct {
    uint32_t low;
    uint32_t high;
} FILETIME;

/* FILETIME counts 100 ns steps from 1601-01-01 UTC. */
static struct timespec to_timespec(const FILETIME *time)
{
    struct timespec ts;
    if (!time) {
        ts.tv_sec = 0;
        ts.tv_nsec = UTIME_OMIT;
        return ts;
    }
    int64_t ticks = (int64_t)(((uint64_t)time->high << 32) | time->low) - 116444736000000000LL;
    ts.tv_sec = ticks / 10000000;
    ts.tv_nsec = (ticks % 10000000) * 100;
    if (ts.tv_nsec < 0) {
        ts.tv_sec -= 1;
        ts.tv_nsec += 1000000000;
    }
    return ts;
}

/* Linux keeps no creation time: a creation time is accepted and has no effect. */
BOOL SetFileTime(intptr_t file, const FILETIME *creation, const FILETIME *access, const FILETIME *write)
{
    struct timespec times[2] = { to_timespec(access), to_timespec(write) };
    (void)creation;
    return futimens((int)file, times) == 0;
}

typedef struct {
    uint16_t wProcessorArchitecture;
    uint16_t wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress;
    void *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint16_t wProcessorLevel;
    uint16_t wProcessorRevision;
} SYSTEM_INFO;

void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    memset(info, 0, sizeof *info);
#if defined(__x86_64__)
    info->wProcessorArchitecture = 9; /* AMD64 */
#elif defined(__aarch64__)
    info->wProcessorArchitecture = 12; /* ARM64 */
#elif defined(__arm__)
    info->wProcessorArchitecture = 5; /* ARM */
#else
    info->wProcessorArchitecture = 0; /* INTEL */
#endif
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwAllocationGranularity = info->dwPageSize;
    info->dwNumberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
}

BOOL GetVersionEx(void *info)
{
    (void)info;
    return 0;
}

/* ---- user32: one message queue per thread ---- */

#define WM_QUIT 0x0012
#define PM_REMOVE 0x0001

typedef struct {
    void *hwnd;
    int message;
    intptr_t wParam;
    intptr_t lParam;
    int time;
    int x;
    int y;
} MSG;

typedef struct Queued {
    MSG msg;
    struct Queued *next;
} Queued;

typedef struct Queue {
    int thread;
    Queued *head, *tail;
    struct Queue *next;
} Queue;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t posted = PTHREAD_COND_INITIALIZER;
static Queue *queues;

/* Called with the lock held. */
static Queue *queue_of(int thread)
{
    Queue *q;
    for (q = queues; q; q = q->next)
        if (q->thread == thread)
            return q;
    q = calloc(1, sizeof *q);
    q->thread = thread;
    q->next = queues;
    queues = q;
    return q;
}

BOOL PostThreadMessage(int thread, int message, int wParam, int lParam)
{
    Queued *item = calloc(1, sizeof *item);
    if (!item)
        return 0;
    item->msg.message = message;
    item->msg.wParam = wParam;
    item->msg.lParam = lParam;
    pthread_mutex_lock(&lock);
    Queue *q = queue_of(thread);
    if (q->tail)
        q->tail->next = item;
    else
        q->head = item;
    q->tail = item;
    pthread_cond_broadcast(&posted);
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Called with the lock held. */
static void take(Queue *q, MSG *msg, BOOL remove)
{
    Queued *item = q->head;
    *msg = item->msg;
    if (remove) {
        q->head = item->next;
        if (!q->head)
            q->tail = NULL;
        free(item);
    }
}

BOOL PeekMessage(MSG *msg, void *hwnd, int min, int max, int remove)
{
    (void)hwnd, (void)min, (void)max;
    pthread_mutex_lock(&lock);
    Queue *q = queue_of(GetCurrentThreadId());
    BOOL found = q->head != NULL;
    if (found)
        take(q, msg, remove & PM_REMOVE);
    pthread_mutex_unlock(&lock);
    return found;
}

static BOOL get_message(MSG *msg)
{
    pthread_mutex_lock(&lock);
    Queue *q = queue_of(GetCurrentThreadId());
    while (!q->head)
        pthread_cond_wait(&posted, &lock);
    take(q, msg, 1);
    pthread_mutex_unlock(&lock);
    return msg->message != WM_QUIT;
}

BOOL GetMessageW(MSG *msg, void *hwnd, int min, int max)
{
    (void)hwnd, (void)min, (void)max;
    return get_message(msg);
}

BOOL GetMessageA(MSG *msg, void *hwnd, int min, int max)
{
    (void)hwnd, (void)min, (void)max;
    return get_message(msg);
}

BOOL WaitMessage(void)
{
    pthread_mutex_lock(&lock);
    Queue *q = queue_of(GetCurrentThreadId());
    while (!q->head)
        pthread_cond_wait(&posted, &lock);
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Thread messages carry no keys to translate and no window to dispatch to. */
BOOL TranslateMessage(const MSG *msg)
{
    (void)msg;
    return 0;
}

intptr_t DispatchMessageW(const MSG *msg)
{
    (void)msg;
    return 0;
}

intptr_t DispatchMessageA(const MSG *msg)
{
    (void)msg;
    return 0;
}

BOOL IsWindowUnicode(void *hwnd)
{
    (void)hwnd;
    return 0; /* there are no windows here */
}

BOOL ExitWindowsEx(unsigned flags, unsigned reason)
{
    (void)flags, (void)reason;
    return 1; /* reports success and shuts nothing down */
}

/* ---- advapi32: the privilege calls report success ---- */

BOOL OpenProcessToken(void *process, int access, void **token)
{
    (void)process, (void)access;
    *token = (void *)(intptr_t)1;
    return 1;
}

BOOL LookupPrivilegeValue(const char *host, const char *name, int64_t *luid)
{
    (void)host, (void)name;
    *luid = 19; /* the shutdown privilege's LUID */
    return 1;
}

BOOL AdjustTokenPrivileges(void *token, BOOL disableAll, void *state, int length, void *previous, void *returnLength)
{
    (void)token, (void)disableAll, (void)state, (void)length, (void)previous, (void)returnLength;
    return 1;
}

/* ---- shfolder ---- */

#define MAX_PATH 260 /* the size of the caller's buffer */

int SHGetFolderPath(void *owner, int csidl, void *token, int flags, char *path)
{
    static const struct { int csidl; const char *folder; } folders[] = {
        { 0x0005, "Documents" }, { 0x000d, "Music" }, { 0x000e, "Videos" }, { 0x0010, "Desktop" },
        { 0x001a, ".config" }, { 0x001c, ".local/share" }, { 0x0027, "Pictures" }, { 0x0028, "" },
    };
    const char *home = getenv("HOME");
    (void)owner, (void)token, (void)flags;
    for (size_t i = 0; i < sizeof folders / sizeof folders[0]; i++) {
        if (folders[i].csidl == (csidl & 0xff)) {
            snprintf(path, MAX_PATH, "%s%s%s", home ? home : "", folders[i].folder[0] ? "/" : "", folders[i].folder);
            return 0; /* S_OK */
        }
    }
    path[0] = '\0';
    return (int)0x80070057; /* E_INVALIDARG */
}
