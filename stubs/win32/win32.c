/*
 * Stand-in for Windows' kernel32, user32, hid and setupapi under Mono on Linux, with a simulated
 * capacitive keyboard behind them. Built as libkernel32.so with libuser32.so, libhid.so and
 * libsetupapi.so linked to it, so all four share one state.
 *
 * The keyboard is attached while the file named by the environment variable GENERICHID_KEYBOARD
 * exists. Its lines are "usage value": a key's HID usage and its sensor value 0-255. While the
 * keyboard is open it sends them as sensor reports each time the file changes and about every
 * 100 ms. Everything it sends and receives is masked with the program's key bytes.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

typedef int BOOL;
typedef void *HANDLE;

#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WM_DEVICECHANGE 0x219
#define DBT_DEVICEARRIVAL 0x8000
#define DBT_DEVICEREMOVECOMPLETE 0x8004
#define DBT_DEVTYP_DEVICEINTERFACE 5
#define HIDP_STATUS_SUCCESS 0x110000
#define REPORT_LENGTH 65
#define QUEUE_LENGTH 64
#define STATE_SIZE 8192

static const char DEVICE_PATH[] = "\\\\?\\hid#vid_24ae&pid_4021&mi_01&col01#7&2b8c1a3f&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

/* The program's key bytes (FrmMain.key). */
static const unsigned char key[64] = {
    0x38, 0x79, 0xFE, 0xFA, 0xF3, 0x90, 0xBD, 0x4F, 0xFB, 0x27, 0x1C, 0x8A, 0xDF, 0x15, 0xF5, 0xCA,
    0x36, 0xD8, 0xEE, 0xBA, 0xDA, 0x20, 0x34, 0xB9, 0x67, 0x3C, 0xE6, 0x76, 0x93, 0x7D, 0x5D, 0x2A,
    0x26, 0x12, 0x5E, 0x2E, 0xBC, 0xF8, 0x60, 0x80, 0x34, 0x4C, 0xC4, 0x32, 0x53, 0x58, 0xC5, 0xB8,
    0x88, 0xA1, 0x64, 0xA7, 0x01, 0x3A, 0x2C, 0x50, 0x53, 0x6C, 0xDD, 0xA7, 0x80, 0x38, 0xCB, 0xF0 };

static const unsigned char keyboard_id[8] = { 0x4B, 0x43, 0x33, 0x32, 0x30, 0x55, 0x1A, 0xC7 };

/* Command 4's commands, numbered from 1 in byte 10 (FrmMain.OutCommands). */
static const char *const command_names[] = { "SetMode", "ProductTestMode", "ExitProductTestMode", "CAPS_MODE", "AutoCheck", "SetConfig", "TMA3XX_RESET" };

/* The two parameters that SetConfig sets and command 5 reads, as the keyboard starts. */
static const unsigned char initial_parameters[2] = { 100, 50 };
static unsigned char parameters[2] = { 100, 50 };

typedef struct {
    uintptr_t Internal, InternalHigh;
    uint32_t Offset, OffsetHigh;
    HANDLE hEvent;
} OVERLAPPED;

typedef struct {
    uint32_t Size;
    uint16_t VendorID, ProductID, VersionNumber;
} HIDD_ATTRIBUTES;

/* Mono's embedding API, from the mono executable that loads this library. */
extern void *mono_get_root_domain(void);
extern void *mono_thread_attach(void *domain);
extern void mono_thread_detach(void *thread);
extern void *mono_image_loaded(const char *name);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t ready = PTHREAD_COND_INITIALIZER;
static int attached;
static HANDLE device;               /* the open keyboard, or NULL */
static uintptr_t next_handle = 0x10000;
static char state[STATE_SIZE];      /* the state file's text */
static unsigned char queue[QUEUE_LENGTH][REPORT_LENGTH];
static int queue_head, queue_count;
static struct { unsigned char *buffer; uint32_t length; OVERLAPPED *overlapped; } pending;
static HANDLE windows[16];
static int window_count;

/* Handles are never small numbers: Mono closes a SafeFileHandle as one of its own descriptors. */
static HANDLE new_handle(void)
{
    return (HANDLE)__sync_add_and_fetch(&next_handle, 1);
}

/* Calls XplatUI.PostMessage or SendMessage, which reach the window's queue under Mono. */
static intptr_t xplatui(const char *name, size_t result_size, HANDLE hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    void *image = mono_image_loaded("System.Windows.Forms");
    void *args[4] = { &hwnd, &msg, &wparam, &lparam };
    void *exc = NULL, *result;
    intptr_t value = 0;

    if (!image)
        return 0;
    result = mono_runtime_invoke(mono_class_get_method_from_name(mono_class_from_name(image, "System.Windows.Forms", "XplatUI"), name, 4), NULL, args, &exc);
    if (result && !exc)
        memcpy(&value, mono_object_unbox(result), result_size);
    return value;
}

/* Queues a report for the pending read, masked; called with the lock held. */
static void send_report(unsigned char *report)
{
    int i;

    for (i = 1; i < 64; i++)
        report[i] ^= key[i];
    if (queue_count < QUEUE_LENGTH) {
        memcpy(queue[(queue_head + queue_count) % QUEUE_LENGTH], report, REPORT_LENGTH);
        queue_count++;
    }
    pthread_cond_broadcast(&ready);
}

/* Byte 1 = 3, bytes 2..17 sixteen usages, bytes 18..33 their values; a short last report
 * repeats its last entry. */
static void send_sensor_reports(void)
{
    int usage[256], value[256], n = 0, u, v, used, first, i;
    const char *text = state;

    while (n < 256 && sscanf(text, "%d %d%n", &u, &v, &used) == 2) {
        usage[n] = u;
        value[n++] = v;
        text += used;
    }
    for (first = 0; first < n; first += 16) {
        unsigned char report[REPORT_LENGTH] = { 0 };
        report[1] = 3;
        for (i = 0; i < 16; i++) {
            int k = first + i < n ? first + i : n - 1;
            report[2 + i] = usage[k];
            report[18 + i] = value[k];
        }
        send_report(report);
    }
}

static void send_identity(void)
{
    unsigned char report[REPORT_LENGTH] = { 0 };
    int i;

    report[1] = 1;
    for (i = 0; i < 8; i++) {
        report[2 + i] = keyboard_id[i];
        report[10] += keyboard_id[i];
    }
    send_report(report);
}

/* Posts WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE naming the keyboard. It runs on a
 * thread of its own, attached to Mono while it posts and ended after. */
static void *post_device_change(void *event)
{
    static unsigned char message[2][28 + sizeof DEVICE_PATH];
    unsigned char *broadcast = message[event == (void *)DBT_DEVICEARRIVAL ? 0 : 1];
    HANDLE recipients[16];
    int count, i;
    void *thread;

    *(int32_t *)broadcast = sizeof message[0];
    *(int32_t *)(broadcast + 4) = DBT_DEVTYP_DEVICEINTERFACE;
    memcpy(broadcast + 28, DEVICE_PATH, sizeof DEVICE_PATH);
    pthread_mutex_lock(&lock);
    count = window_count;
    memcpy(recipients, windows, sizeof windows);
    pthread_mutex_unlock(&lock);
    if (count == 0)
        return NULL;
    thread = mono_thread_attach(mono_get_root_domain());
    for (i = 0; i < count; i++)
        xplatui("PostMessage", 1, recipients[i], WM_DEVICECHANGE, (intptr_t)event, (intptr_t)broadcast);
    mono_thread_detach(thread);
    return NULL;
}

static void notify(intptr_t event)
{
    pthread_t thread;

    if (pthread_create(&thread, NULL, post_device_change, (void *)event) == 0)
        pthread_join(thread, NULL);
}

/* Plugs and unplugs the keyboard with its state file, and sends its readings while it is open. */
static void poll_state(void)
{
    static char text[STATE_SIZE];
    static int since;
    const char *path = getenv("GENERICHID_KEYBOARD");
    FILE *file = path ? fopen(path, "r") : NULL;
    int changed, present = file != NULL;

    text[0] = 0;
    if (file) {
        text[fread(text, 1, STATE_SIZE - 1, file)] = 0;
        fclose(file);
    }
    pthread_mutex_lock(&lock);
    if (present != attached) {
        attached = present;
        device = NULL;
        pending.overlapped = NULL;
        queue_count = 0;
        pthread_mutex_unlock(&lock);
        notify(present ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE);
        pthread_mutex_lock(&lock);
    }
    changed = strcmp(text, state) != 0;
    strcpy(state, text);
    since += 20;
    if (device && (changed || since >= 100)) {
        send_sensor_reports();
        since = 0;
    }
    pthread_mutex_unlock(&lock);
}

static void *watch(void *unused)
{
    for (;;) {
        usleep(20000);
        poll_state();
    }
    return unused;
}

/* The keyboard's state is read once before the first call, then every 20 ms. */
__attribute__((constructor)) static void start(void)
{
    pthread_t thread;

    poll_state();
    pthread_create(&thread, NULL, watch, NULL);
    pthread_detach(thread);
}

/* kernel32 */

HANDLE CreateEvent(void *attributes, BOOL manual_reset, BOOL initial_state, const char *name)
{
    return new_handle();
}

BOOL CloseHandle(HANDLE handle)
{
    return 1;
}

HANDLE CreateFile(const char *path, uint32_t access, uint32_t share, void *attributes, uint32_t disposition, uint32_t flags, HANDLE template_file)
{
    HANDLE handle = INVALID_HANDLE_VALUE;

    pthread_mutex_lock(&lock);
    if (attached && strcasecmp(path, DEVICE_PATH) == 0) {
        device = handle = new_handle();
        pending.overlapped = NULL;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

/* Leaves the read pending; WaitForSingleObject completes it. */
BOOL ReadFile(HANDLE handle, unsigned char *buffer, uint32_t length, uint32_t *read, OVERLAPPED *overlapped)
{
    pthread_mutex_lock(&lock);
    if (handle == device && device) {
        pending.buffer = buffer;
        pending.length = length < REPORT_LENGTH ? length : REPORT_LENGTH;
        pending.overlapped = overlapped;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

uint32_t WaitForSingleObject(HANDLE event, uint32_t milliseconds)
{
    struct timespec until;

    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += milliseconds / 1000;
    until.tv_nsec += (milliseconds % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L) {
        until.tv_sec++;
        until.tv_nsec -= 1000000000L;
    }
    pthread_mutex_lock(&lock);
    while (!(pending.overlapped && pending.overlapped->hEvent == event && queue_count > 0)) {
        if (pthread_cond_timedwait(&ready, &lock, &until) == ETIMEDOUT) {
            pthread_mutex_unlock(&lock);
            return WAIT_TIMEOUT;
        }
    }
    memcpy(pending.buffer, queue[queue_head], pending.length);
    pending.overlapped->InternalHigh = pending.length;
    pending.overlapped = NULL;
    queue_head = (queue_head + 1) % QUEUE_LENGTH;
    queue_count--;
    pthread_mutex_unlock(&lock);
    return WAIT_OBJECT_0;
}

BOOL GetOverlappedResult(HANDLE handle, OVERLAPPED *overlapped, uint32_t *transferred, BOOL wait)
{
    *transferred = overlapped->InternalHigh;
    return 1;
}

BOOL CancelIo(HANDLE handle)
{
    pthread_mutex_lock(&lock);
    if (handle == device)
        pending.overlapped = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Byte 1 = 5, bytes 2 and 3 the parameters. */
static void send_parameters(void)
{
    unsigned char report[REPORT_LENGTH] = { 0 };

    report[1] = 5;
    memcpy(report + 2, parameters, sizeof parameters);
    send_report(report);
}

/* Command 4 carries one of command_names and its values in bytes 10..12; it prints them. */
static void run_command(const unsigned char *buffer)
{
    int number = buffer[10] ^ key[10], first = buffer[11] ^ key[11], second = buffer[12] ^ key[12];
    const char *name = number >= 1 && number <= 7 ? command_names[number - 1] : "?";

    fprintf(stderr, " %s", name);
    if (strcmp(name, "SetMode") == 0)
        fprintf(stderr, " %d", first);
    else if (strcmp(name, "SetConfig") == 0) {
        fprintf(stderr, " %d %d", first, second);
        parameters[0] = first;
        parameters[1] = second;
    } else if (strcmp(name, "TMA3XX_RESET") == 0)
        memcpy(parameters, initial_parameters, sizeof parameters);
}

/* Command 1 gets the identity reply, command 3 the sensor reports, command 5 the parameters. */
BOOL WriteFile(HANDLE handle, const unsigned char *buffer, uint32_t length, uint32_t *written, OVERLAPPED *overlapped)
{
    BOOL ok;

    pthread_mutex_lock(&lock);
    ok = handle == device && device && length > 12;
    if (ok) {
        int command = buffer[1] ^ key[1];
        fprintf(stderr, "keyboard: command %d", command);
        if (command == 4)
            run_command(buffer);
        fprintf(stderr, "\n");
        if (command == 1)
            send_identity();
        else if (command == 3)
            send_sensor_reports();
        else if (command == 5)
            send_parameters();
        *written = length;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* hid */

void HidD_GetHidGuid(unsigned char *guid)
{
    static const unsigned char hid_guid[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };

    memcpy(guid, hid_guid, sizeof hid_guid);
}

unsigned char HidD_GetAttributes(HANDLE handle, HIDD_ATTRIBUTES *attributes)
{
    if (handle != device || !device)
        return 0;
    attributes->VendorID = 0x24AE;
    attributes->ProductID = 0x4021;
    attributes->VersionNumber = 1;
    return 1;
}

unsigned char HidD_GetPreparsedData(HANDLE handle, void **data)
{
    *data = handle;
    return handle == device && device;
}

unsigned char HidD_FreePreparsedData(void *data)
{
    return 1;
}

/* Usage, usage page, then the input and output report lengths, of 64 bytes in all. */
int32_t HidP_GetCaps(void *data, uint16_t *caps)
{
    memset(caps, 0, 64);
    caps[0] = 0x01;
    caps[1] = 0xFF00;
    caps[2] = REPORT_LENGTH;
    caps[3] = REPORT_LENGTH;
    return HIDP_STATUS_SUCCESS;
}

unsigned char HidD_GetNumInputBuffers(HANDLE handle, uint32_t *buffers)
{
    *buffers = QUEUE_LENGTH;
    return 1;
}

/* setupapi: the keyboard is the one HID interface, while it is attached. */

HANDLE SetupDiGetClassDevs(const void *guid, const char *enumerator, HANDLE parent, uint32_t flags)
{
    return new_handle();
}

BOOL SetupDiEnumDeviceInterfaces(HANDLE set, void *info, const void *guid, uint32_t index, void *data)
{
    BOOL found;

    pthread_mutex_lock(&lock);
    found = attached && index == 0;
    pthread_mutex_unlock(&lock);
    return found;
}

BOOL SetupDiGetDeviceInterfaceDetail(HANDLE set, void *data, unsigned char *detail, uint32_t size, uint32_t *required, void *info)
{
    *required = 4 + sizeof DEVICE_PATH;
    if (!detail || size < *required)
        return 0;
    memcpy(detail + 4, DEVICE_PATH, sizeof DEVICE_PATH);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(HANDLE set)
{
    return 1;
}

/* user32 */

BOOL PostMessage(HANDLE hwnd, int msg, int wparam, int lparam)
{
    return xplatui("PostMessage", 1, hwnd, msg, wparam, lparam) != 0;
}

intptr_t SendMessage(HANDLE hwnd, int msg, int wparam, int lparam)
{
    return xplatui("SendMessage", sizeof(intptr_t), hwnd, msg, wparam, lparam);
}

HANDLE RegisterDeviceNotification(HANDLE hwnd, void *filter, uint32_t flags)
{
    pthread_mutex_lock(&lock);
    if (window_count < 16)
        windows[window_count++] = hwnd;
    pthread_mutex_unlock(&lock);
    return hwnd;
}

BOOL UnregisterDeviceNotification(HANDLE notification)
{
    int i;

    pthread_mutex_lock(&lock);
    for (i = 0; i < window_count; i++)
        if (windows[i] == notification)
            windows[i--] = windows[--window_count];
    pthread_mutex_unlock(&lock);
    return 1;
}

/* The keyboard hook and the window calls below are plain stand-ins that answer success. */

HANDLE SetWindowsHookEx(int id, void *proc, HANDLE module, uint32_t thread)
{
    return new_handle();
}

BOOL UnhookWindowsHookEx(HANDLE hook)
{
    return 1;
}

BOOL ReleaseCapture(void)
{
    return 1;
}

BOOL ShowWindowAsync(HANDLE hwnd, int show)
{
    return 1;
}

BOOL SetForegroundWindow(HANDLE hwnd)
{
    return 1;
}
