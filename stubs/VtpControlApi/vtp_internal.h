/*
 * Stand-in for the maker's native VtpControlApi library: it simulates one device in memory.
 * Internal declarations shared by the stand-in's C files (not part of the library's boundary).
 */
#ifndef VTP_INTERNAL_H
#define VTP_INTERNAL_H

#include "VtpControlApi.h"
#include <pthread.h>
#include <stddef.h>

#define VTP_MAX_APPS 16
#define VTP_MAX_EXES 8
#define VTP_MAX_REGS 16
#define VTP_MAX_SOURCES 32
#define VTP_MAX_ADAPTERS 4
#define VTP_MAX_ASSIGNMENTS 128
#define VTP_MAX_XL_DEVICES 4
#define VTP_MAX_XL_CHANNELS 16
#define VTP_HRESULT_FROM_ERRNO(e) ((HRESULT_T)(0x80070000u | ((e) == ENOENT ? 2u : (e) == ENOTDIR ? 3u : (e) == EACCES ? 5u : 31u)))

/* ---- reference-counted objects: every object starts with this, so the vtable pointer comes first */
typedef struct VtpObject { const void *vtbl; int refs; void (*destroy)(void *self); } VtpObject;
void *obj_new(size_t size, const void *vtbl, void (*destroy)(void *self));
uint16_t obj_addref(void *self);
uint16_t obj_release(void *self);
int obj_is(const void *self, const void *vtbl);
#define FN(f) ((void *)(f))

/* ---- UTF-16 strings */
size_t w_len(const uint16_t *s);
void w_copy(uint16_t *dst, size_t capacity, const uint16_t *src);
int w_eq(const uint16_t *a, const uint16_t *b);
void w_from_utf8(uint16_t *dst, size_t capacity, const char *src);
char *w_to_utf8(const uint16_t *s);                     /* malloc'ed, never NULL */
HRESULT_T w_out(uint16_t *buffer, uint32_t *length, const uint16_t *value);
HRESULT_T w_out_utf8(uint16_t *buffer, uint32_t *length, const char *value);
void a_copy(char *dst, size_t capacity, const char *src);

/* ---- the simulated device */
typedef struct VtpApp {
    int used, hidden, active, exclusive, partition, hasVersion, exeCount, regCount, procCount;
    uint16_t id[128], name[128], folder[256], plugin[128], postInstall[256];
    VVersionInfo version;
    VAppExecutableInformation exes[VTP_MAX_EXES];
    VRegistryValue regs[VTP_MAX_REGS];
    VAppProcessInformation2 procs[VTP_MAX_EXES];
    int64_t installedBytes;
} VtpApp;

typedef struct VtpAdapterState {
    uint16_t description[128];
    int32_t type, state, mtu, moderation;
    VIpv4Config ip;
    uint32_t dns;
    uint64_t mac;
} VtpAdapterState;

typedef struct VtpDevice {
    pthread_mutex_t lock;
    uint16_t description[256];
    int64_t clockOffsetMs;
    TIME_ZONE_INFORMATION_T zone;
    uint8_t ertEnabled, driverSync;
    uint32_t powerDownDelay, serial, article;
    int32_t hardwareType;
    VHormState horm;
    int adapterCount, assignmentCount, xlDeviceCount, xlChannelCount, nextProcessId;
    VtpAdapterState adapters[VTP_MAX_ADAPTERS];
    VtpApp apps[VTP_MAX_APPS];
    VAppChannelAssignment assignments[VTP_MAX_ASSIGNMENTS];
    VXlDeviceDrvConfig xlDevices[VTP_MAX_XL_DEVICES];
    s_xl_channel_drv_config_int xlChannels[VTP_MAX_XL_CHANNELS];
} VtpDevice;

extern VtpDevice g_device;
void dev_lock(void);    /* initializes the device on first use; recursive */
void dev_unlock(void);
VtpApp *dev_find_app(const uint16_t *id);   /* under the lock */
void app_start_autostart(VtpApp *app, int atBoot);
int64_t now_ms(void);

/* ---- snapshot lists */
void *reclist_new(const void *vtbl, const void *items, uint32_t count, size_t itemSize);
void *objlist_new(const void *vtbl, void **items, uint32_t count); /* takes over the references */
extern const IVtpApplicationListVtbl kAppListVtbl;
extern const IVAppExecutableInformationListVtbl kExeListVtbl;
extern const IProcessInformationListVtbl kProcListVtbl;
extern const IRegistryValueListVtbl kRegListVtbl;
extern const IAppChannelAssignmentListVtbl kAssignListVtbl;
extern const INetworkAdapterListVtbl kAdapterListVtbl;

/* ---- Start... calls: the job runs on its own thread and reports through the handler */
typedef struct VtpJob VtpJob;
typedef HRESULT_T (*VtpJobRun)(VtpJob *job);
struct VtpJob { IProgressNotificationHandler *handler; VtpJobRun run; void *data; void (*freeData)(void *data); uint16_t progress; };
HRESULT_T job_start(IProgressNotificationHandler *handler, VtpJobRun run, void *data, void (*freeData)(void *data));
int job_report(VtpJob *job, uint16_t progress);  /* reports S_OK progress (0..99), sleeps a little */

/* ---- objects made by one file and used by another */
IVtpApplication *app_handle_new(const uint16_t *id);
extern const IVtpApplicationSetupInfoVtbl kSetupVtbl;
typedef struct VtpSetup {
    VtpObject o;
    VtpApp app;
    int sourceCount;
    char *sources[VTP_MAX_SOURCES];
} VtpSetup;
void setup_destroy(void *self);
HRESULT_T app_install(IVtpApplicationSetupInfo *setup, IProgressNotificationHandler *handler);
extern const IControlServiceClientVtbl kClientVtbl;
int32_t client_hardware_type(const void *client);   /* under the lock */

#endif
