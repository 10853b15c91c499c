/*
 * Stand-in for the maker's native VtpControlApi library: it simulates one device in memory.
 * This file: objects and strings, the device's starting state, snapshot lists, the worker that
 * runs Start... calls, the exports, the connection infos and the connection (this machine only).
 */
#define _GNU_SOURCE
#include "vtp_internal.h"
#include <arpa/inet.h>
#include <ctype.h>
#include <errno.h>
#include <ifaddrs.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

/* ================================================================ objects */
void *obj_new(size_t size, const void *vtbl, void (*destroy)(void *self))
{
    VtpObject *o = calloc(1, size);
    if (o) { o->vtbl = vtbl; o->refs = 1; o->destroy = destroy; }
    return o;
}
uint16_t obj_addref(void *self) { return (uint16_t)__atomic_add_fetch(&((VtpObject *)self)->refs, 1, __ATOMIC_SEQ_CST); }
uint16_t obj_release(void *self)
{
    VtpObject *o = self;
    int left = __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
    if (left == 0) { if (o->destroy) o->destroy(o); free(o); }
    return (uint16_t)(left < 0 ? 0 : left);
}
int obj_is(const void *self, const void *vtbl) { return self && ((const VtpObject *)self)->vtbl == vtbl; }

/* ================================================================ strings */
size_t w_len(const uint16_t *s) { size_t n = 0; if (s) while (s[n]) n++; return n; }
void w_copy(uint16_t *dst, size_t capacity, const uint16_t *src)
{
    size_t n = w_len(src);
    if (n >= capacity) n = capacity - 1;
    if (n) memcpy(dst, src, n * 2);
    dst[n] = 0;
}
int w_eq(const uint16_t *a, const uint16_t *b)
{
    size_t n = w_len(a);
    return n == w_len(b) && (n == 0 || memcmp(a, b, n * 2) == 0);
}
void a_copy(char *dst, size_t capacity, const char *src)
{
    size_t n = src ? strlen(src) : 0;
    if (n >= capacity) n = capacity - 1;
    if (n) memcpy(dst, src, n);
    dst[n] = 0;
}
char *w_to_utf8(const uint16_t *s)
{
    size_t n = w_len(s), o = 0;
    unsigned char *out = malloc(n * 3 + 1);
    if (!out) abort();
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (unsigned char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return (char *)out;
}
/* decodes UTF-8 into dst; returns the number of UTF-16 units the whole text needs (without NUL) */
static size_t utf8_decode(uint16_t *dst, size_t capacity, const char *src)
{
    const unsigned char *p = (const unsigned char *)(src ? src : "");
    size_t o = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more && (*p & 0xC0) == 0x80; more--) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (dst && o + 2 < capacity) { dst[o] = 0xD800 + ((c - 0x10000) >> 10); dst[o + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
            o += 2;
        } else { if (dst && o + 1 < capacity) dst[o] = (uint16_t)c; o++; }
    }
    if (dst && capacity) dst[o < capacity ? o : capacity - 1] = 0;
    return o;
}
void w_from_utf8(uint16_t *dst, size_t capacity, const char *src) { utf8_decode(dst, capacity, src); }
HRESULT_T w_out(uint16_t *buffer, uint32_t *length, const uint16_t *value)
{
    if (!length) return VTP_E_POINTER;
    uint32_t need = (uint32_t)w_len(value) + 1, capacity = *length;
    *length = need;
    if (!buffer || capacity < need) return VTP_E_INSUFFICIENT_BUFFER;
    w_copy(buffer, need, value);
    return VTP_S_OK;
}
HRESULT_T w_out_utf8(uint16_t *buffer, uint32_t *length, const char *value)
{
    if (!length) return VTP_E_POINTER;
    uint32_t need = (uint32_t)utf8_decode(NULL, 0, value) + 1, capacity = *length;
    *length = need;
    if (!buffer || capacity < need) return VTP_E_INSUFFICIENT_BUFFER;
    utf8_decode(buffer, need, value);
    return VTP_S_OK;
}

/* ================================================================ the device and its starting state */
VtpDevice g_device;
static pthread_once_t s_once = PTHREAD_ONCE_INIT;

int64_t now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static void add_adapter(const char *name, int32_t type, int32_t state, const char *ip, const char *mask, const char *gw, int dhcp, uint64_t mac)
{
    VtpAdapterState *a = &g_device.adapters[g_device.adapterCount++];
    w_from_utf8(a->description, 128, name);
    a->type = type; a->state = state; a->mtu = VMtu_1500; a->moderation = VIntMod_Enabled; a->mac = mac;
    inet_pton(AF_INET, ip, &a->ip.Ipv4Address); inet_pton(AF_INET, mask, &a->ip.Ipv4Netmask); inet_pton(AF_INET, gw, &a->ip.Ipv4Gateway);
    a->ip.DhcpEnabled = (uint8_t)dhcp;
    a->dns = a->ip.Ipv4Gateway;
}

static void add_app(const char *id, const char *name, int hidden, int partition, const char *alias, const char *exe, int mode)
{
    VtpApp *app = &g_device.apps[0];
    while (app->used) app++;
    app->used = 1; app->hidden = hidden; app->partition = partition; app->hasVersion = 1;
    app->version = (VVersionInfo){ 1, 0, 0, 0 };
    w_from_utf8(app->id, 128, id); w_from_utf8(app->name, 128, name);
    char folder[200];
    snprintf(folder, sizeof folder, "C:\\VtpApps\\%s", id);
    w_from_utf8(app->folder, 256, folder);
    VAppExecutableInformation *x = &app->exes[app->exeCount++];
    w_from_utf8(x->Alias, 255, alias); w_from_utf8(x->ExecPath, 255, exe);
    x->StartOptions.AutoStartMode = mode;
    VRegistryValue *r = &app->regs[app->regCount++];
    r->Root = 2; r->Type = 1;   /* local machine, string */
    w_from_utf8(r->Key, 255, "SOFTWARE\\VtpApps"); w_from_utf8(r->Name, 128, id);
    a_copy(r->Value, sizeof r->Value, folder);
}

/* bus-active capabilities: the bus-type bits with the active bits (bus type << 16); tools: capability
   bit 36 offers the Ethernet configuration tool, bit 37 the time synchronization tool */
static void add_xl_channel(uint32_t device, uint32_t hwChannel, uint32_t busType, const char *trx, uint64_t tools)
{
    s_xl_channel_drv_config_int *c = &g_device.xlChannels[g_device.xlChannelCount];
    c->hwChannel = hwChannel; c->channelIndex = (uint32_t)g_device.xlChannelCount++; c->deviceIndex = device;
    c->busType = busType; c->channelCapabilities = busType | tools;
    c->channelBusActiveCapabilities = busType | (uint64_t)busType << 16;
    c->connectedBusType = busType; c->interfaceVersion = 3; c->currentlyAvailableTimestamps = 1;
    a_copy(c->trxName, sizeof c->trxName, trx);
    g_device.xlDevices[device].channelCount++;
}

static void add_assignment(const char *app, uint32_t bus, uint32_t idx, int32_t hwType, uint32_t hwChannel)
{
    VAppChannelAssignment *a = &g_device.assignments[g_device.assignmentCount++];
    a_copy(a->AppName, sizeof a->AppName, app);
    a->BusType = bus; a->AppChannelIdx = idx; a->HwType = hwType; a->HwIndex = 0; a->HwChannel = hwChannel;
}

static void device_init(void)
{
    pthread_mutexattr_t attr;
    pthread_mutexattr_init(&attr);
    pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&g_device.lock, &attr);
    w_from_utf8(g_device.description, 256, "Simulated VTP device");
    w_from_utf8(g_device.zone.StandardName, 32, "Coordinated Universal Time");
    w_from_utf8(g_device.zone.DaylightName, 32, "Coordinated Universal Time");
    g_device.serial = 4711; g_device.article = 17000; g_device.hardwareType = VHW_VN89XX;
    g_device.powerDownDelay = 30; g_device.horm.HormSupported = 1; g_device.nextProcessId = 1000;
    add_adapter("Ethernet", VNetIf_Ethernet, VNetState_Connected, "192.168.0.10", "255.255.255.0", "192.168.0.1", 0, 0x0000A1B2C3D40001ull);
    add_adapter("Wireless LAN", VNetIf_Wlan, VNetState_Disconnected, "0.0.0.0", "0.0.0.0", "0.0.0.0", 1, 0x0000A1B2C3D40002ull);
    add_app("Vtp.DataLogger", "Data Logger", 0, VPartition_User, "logger", "C:\\VtpApps\\Vtp.DataLogger\\logger.exe", VAutoStart_OnAppActivate);
    add_app("Vtp.SystemService", "System Service", 1, VPartition_All, "service", "C:\\VtpApps\\Vtp.SystemService\\service.exe", VAutoStart_Active);
    for (int i = 0; i < VTP_MAX_APPS; i++)
        if (g_device.apps[i].used) { g_device.apps[i].active = 1; app_start_autostart(&g_device.apps[i], 1); }
    VXlDeviceDrvConfig *d = &g_device.xlDevices[g_device.xlDeviceCount++];
    d->hwType = VXlHw_Vector_Driver; a_copy(d->name, sizeof d->name, "Virtual driver");
    d = &g_device.xlDevices[g_device.xlDeviceCount++];
    d->hwType = VXlHw_VtpDevice; d->hwIndex = 0; d->articleNumber = g_device.article; d->serialNumber = g_device.serial;
    a_copy(d->name, sizeof d->name, "VTP device");
    d->driverVersion = (VVersionInfo){ 1, 0, 0, 0 }; d->fwVersion = (VVersionInfo){ 1, 0, 0, 0 };
    d->channelStartIndex = (uint32_t)g_device.xlChannelCount;
    add_xl_channel(1, 0, VXlBus_Can, "On-board CAN", 0);
    add_xl_channel(1, 1, VXlBus_Can, "On-board CAN", 0);
    add_xl_channel(1, 2, VXlBus_Lin, "On-board LIN", 0);
    add_xl_channel(1, 3, VXlBus_Ethernet, "On-board Ethernet", 1ull << 36);
    add_xl_channel(1, 4, VXlBus_Ethernet, "On-board Ethernet (time sync)", 1ull << 37);
    add_assignment("CANoe", VXlBus_Can, 0, VXlHw_VtpDevice, 0);
    add_assignment("CANoe", VXlBus_Can, 1, VXlHw_VtpDevice, 1);
}

void dev_lock(void) { pthread_once(&s_once, device_init); pthread_mutex_lock(&g_device.lock); }
void dev_unlock(void) { pthread_mutex_unlock(&g_device.lock); }

VtpApp *dev_find_app(const uint16_t *id)
{
    if (!w_len(id)) return NULL;
    for (int i = 0; i < VTP_MAX_APPS; i++)
        if (g_device.apps[i].used && w_eq(g_device.apps[i].id, id)) return &g_device.apps[i];
    return NULL;
}

/* ================================================================ snapshot lists */
typedef struct RecList { VtpObject o; uint32_t count; size_t size; unsigned char data[]; } RecList;
typedef struct ObjList { VtpObject o; uint32_t count; void *items[]; } ObjList;

static HRESULT_T list_count(void *self, uint32_t *count)
{
    if (!count) return VTP_E_POINTER;
    *count = ((RecList *)self)->count;   /* RecList and ObjList both keep the count right after the object */
    return VTP_S_OK;
}
static HRESULT_T rec_item(RecList *self, uint32_t index, void *item)
{
    if (!item) return VTP_E_POINTER;
    if (index >= self->count) return VTP_E_INVALIDARG;
    memcpy(item, self->data + index * self->size, self->size);
    return VTP_S_OK;
}
static HRESULT_T obj_item(ObjList *self, uint32_t index, void **item)
{
    if (!item) return VTP_E_POINTER;
    if (index >= self->count) return VTP_E_INVALIDARG;
    obj_addref(self->items[index]);
    *item = self->items[index];
    return VTP_S_OK;
}
static void objlist_destroy(void *self)
{
    ObjList *l = self;
    for (uint32_t i = 0; i < l->count; i++) obj_release(l->items[i]);
}
void *reclist_new(const void *vtbl, const void *items, uint32_t count, size_t itemSize)
{
    RecList *l = obj_new(sizeof(RecList) + count * itemSize + 1, vtbl, NULL);
    if (!l) return NULL;
    l->count = count; l->size = itemSize;
    if (count) memcpy(l->data, items, count * itemSize);
    return l;
}
void *objlist_new(const void *vtbl, void **items, uint32_t count)
{
    ObjList *l = obj_new(sizeof(ObjList) + (count + 1) * sizeof(void *), vtbl, objlist_destroy);
    if (!l) { for (uint32_t i = 0; i < count; i++) obj_release(items[i]); return NULL; }
    l->count = count;
    if (count) memcpy(l->items, items, count * sizeof(void *));
    return l;
}
#define REC_LIST_VTBL { FN(obj_addref), FN(obj_release), FN(list_count), FN(rec_item) }
#define OBJ_LIST_VTBL { FN(obj_addref), FN(obj_release), FN(list_count), FN(obj_item) }
const IVtpApplicationListVtbl kAppListVtbl = OBJ_LIST_VTBL;
const INetworkAdapterListVtbl kAdapterListVtbl = OBJ_LIST_VTBL;
const IVAppExecutableInformationListVtbl kExeListVtbl = REC_LIST_VTBL;
const IProcessInformationListVtbl kProcListVtbl = REC_LIST_VTBL;
const IRegistryValueListVtbl kRegListVtbl = REC_LIST_VTBL;
const IAppChannelAssignmentListVtbl kAssignListVtbl = REC_LIST_VTBL;

/* ================================================================ Start... jobs */
static void *job_thread(void *arg)
{
    VtpJob *job = arg;
    HRESULT_T hr = job->run(job);
    if (hr >= 0) hr = VTP_S_OK;
    job->handler->vtbl->OnProgress(job->handler, hr >= 0 ? 100 : job->progress, hr);
    job->handler->vtbl->Release(job->handler);
    if (job->freeData) job->freeData(job->data);
    free(job);
    return NULL;
}
int job_report(VtpJob *job, uint16_t progress)
{
    usleep(5000);
    job->progress = progress;
    return job->handler->vtbl->OnProgress(job->handler, progress, VTP_S_OK);
}
HRESULT_T job_start(IProgressNotificationHandler *handler, VtpJobRun run, void *data, void (*freeData)(void *data))
{
    VtpJob *job = calloc(1, sizeof *job);
    pthread_t thread;
    pthread_attr_t attr;
    if (!job) { if (freeData) freeData(data); return VTP_E_OUTOFMEMORY; }
    job->handler = handler; job->run = run; job->data = data; job->freeData = freeData;
    handler->vtbl->AddRef(handler);
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    if (pthread_create(&thread, &attr, job_thread, job) != 0) {
        handler->vtbl->Release(handler);
        if (freeData) freeData(data);
        free(job);
        pthread_attr_destroy(&attr);
        return VTP_E_FAIL;
    }
    pthread_attr_destroy(&attr);
    return VTP_S_OK;
}

/* ================================================================ connection infos */
typedef struct VtpConnectionInfo {
    VtpObject o;
    int32_t type;
    uint32_t hwType, hwIndex, address;
    uint16_t port;
    uint16_t *text;   /* host name or serialized remote-core configuration */
} VtpConnectionInfo;

static void info_destroy(void *self) { free(((VtpConnectionInfo *)self)->text); }
static HRESULT_T info_type(VtpConnectionInfo *s, int32_t *type) { if (!type) return VTP_E_POINTER; *type = s->type; return VTP_S_OK; }
static HRESULT_T info_set_u32(uint32_t *field, uint32_t value) { *field = value; return VTP_S_OK; }
static HRESULT_T info_get_u32(uint32_t *field, uint32_t *value) { if (!value) return VTP_E_POINTER; *value = *field; return VTP_S_OK; }
static HRESULT_T usb_set_type(VtpConnectionInfo *s, uint32_t v) { return info_set_u32(&s->hwType, v); }
static HRESULT_T usb_get_type(VtpConnectionInfo *s, uint32_t *v) { return info_get_u32(&s->hwType, v); }
static HRESULT_T usb_set_index(VtpConnectionInfo *s, uint32_t v) { return info_set_u32(&s->hwIndex, v); }
static HRESULT_T usb_get_index(VtpConnectionInfo *s, uint32_t *v) { return info_get_u32(&s->hwIndex, v); }
static HRESULT_T net_set_address(VtpConnectionInfo *s, uint32_t v) { return info_set_u32(&s->address, v); }
static HRESULT_T net_get_address(VtpConnectionInfo *s, uint32_t *v) { return info_get_u32(&s->address, v); }
static HRESULT_T net_set_port(VtpConnectionInfo *s, uint16_t v) { s->port = v; return VTP_S_OK; }
static HRESULT_T net_get_port(VtpConnectionInfo *s, uint16_t *v) { if (!v) return VTP_E_POINTER; *v = s->port; return VTP_S_OK; }
static HRESULT_T info_set_text(VtpConnectionInfo *s, const uint16_t *text)
{
    if (!text) return VTP_E_POINTER;
    size_t n = w_len(text) + 1;
    uint16_t *copy = malloc(n * 2);
    if (!copy) return VTP_E_OUTOFMEMORY;
    w_copy(copy, n, text);
    free(s->text);
    s->text = copy;
    return VTP_S_OK;
}
static HRESULT_T info_get_text(VtpConnectionInfo *s, uint16_t *buffer, uint32_t *length) { return w_out(buffer, length, s->text); }

static const IUsbConnectionInfoVtbl kUsbInfoVtbl = { FN(obj_addref), FN(obj_release), FN(info_type),
    FN(usb_set_type), FN(usb_get_type), FN(usb_set_index), FN(usb_get_index) };
static const INetworkConnectionInfoVtbl kNetInfoVtbl = { FN(obj_addref), FN(obj_release), FN(info_type),
    FN(net_set_address), FN(net_get_address), FN(net_set_port), FN(net_get_port), FN(info_set_text), FN(info_get_text) };
static const IInternetConnectionInfoVtbl kInternetInfoVtbl = { FN(obj_addref), FN(obj_release), FN(info_type),
    FN(info_set_text), FN(info_get_text) };

static HRESULT_T info_create(void **out, const void *vtbl, int32_t type)
{
    if (!out) return VTP_E_POINTER;
    pthread_once(&s_once, device_init);
    VtpConnectionInfo *info = obj_new(sizeof *info, vtbl, info_destroy);
    if (!info) return VTP_E_OUTOFMEMORY;
    info->type = type;
    *out = info;
    return VTP_S_OK;
}
HRESULT_T CreateUsbConnectionInfo(IUsbConnectionInfo **i) { return info_create((void **)i, &kUsbInfoVtbl, VConnectionType_Usb); }
HRESULT_T CreateIPConnectionInfo(INetworkConnectionInfo **i) { return info_create((void **)i, &kNetInfoVtbl, VConnectionType_IP); }
HRESULT_T CreateHostnameConnectionInfo(INetworkConnectionInfo **i) { return info_create((void **)i, &kNetInfoVtbl, VConnectionType_Hostname); }
HRESULT_T CreateInternetConnectionInfo(IInternetConnectionInfo **i) { return info_create((void **)i, &kInternetInfoVtbl, VConnectionType_Internet); }

/* ================================================================ this machine only */
static int is_local_address(const struct sockaddr *sa)
{
    struct ifaddrs *list, *it;
    int local = 0;
    if (sa->sa_family == AF_INET && (ntohl(((const struct sockaddr_in *)sa)->sin_addr.s_addr) >> 24) == 127) return 1;
    if (sa->sa_family == AF_INET6 && IN6_IS_ADDR_LOOPBACK(&((const struct sockaddr_in6 *)sa)->sin6_addr)) return 1;
    if (getifaddrs(&list) != 0) return 0;
    for (it = list; it && !local; it = it->ifa_next) {
        if (!it->ifa_addr || it->ifa_addr->sa_family != sa->sa_family) continue;
        if (sa->sa_family == AF_INET)
            local = ((const struct sockaddr_in *)sa)->sin_addr.s_addr == ((struct sockaddr_in *)it->ifa_addr)->sin_addr.s_addr;
        else if (sa->sa_family == AF_INET6)
            local = !memcmp(&((const struct sockaddr_in6 *)sa)->sin6_addr, &((struct sockaddr_in6 *)it->ifa_addr)->sin6_addr, 16);
    }
    freeifaddrs(list);
    return local;
}
static int is_local_host(const char *host)
{
    char own[256] = "";
    struct addrinfo hints, *res, *it;
    int local = 0;
    if (!*host) return 0;
    gethostname(own, sizeof own - 1);
    if (!strcasecmp(host, "localhost") || !strcasecmp(host, own)) return 1;
    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_UNSPEC;
    if (getaddrinfo(host, NULL, &hints, &res) != 0) return 0;
    for (it = res; it && !local; it = it->ai_next) local = is_local_address(it->ai_addr);
    freeaddrinfo(res);
    return local;
}
/* a remote-core configuration names its host somewhere in its text: accept it when one of its
   words (letters, digits, '.', '-', ':') is a name or address of this machine */
static int names_local_host(const char *text)
{
    char word[256];
    while (*text) {
        size_t n = 0;
        while (*text && !(isalnum((unsigned char)*text) || strchr(".-", *text))) text++;
        while (*text && (isalnum((unsigned char)*text) || strchr(".-", *text))) { if (n < sizeof word - 1) word[n++] = *text; text++; }
        word[n] = 0;
        if (n && (isalpha((unsigned char)word[0]) || strchr(word, '.')) && is_local_host(word)) return 1;
    }
    return 0;
}

static int is_this_machine(const VtpConnectionInfo *info)
{
    struct sockaddr_in sa;
    char *text;
    int local = 0;
    switch (info->type) {
    case VConnectionType_Usb: return 1;
    case VConnectionType_IP:
        memset(&sa, 0, sizeof sa);
        sa.sin_family = AF_INET;
        memcpy(&sa.sin_addr.s_addr, &info->address, 4);   /* network-order bytes */
        return is_local_address((struct sockaddr *)&sa);
    case VConnectionType_Hostname:
    case VConnectionType_Internet:
        text = w_to_utf8(info->text);
        local = info->type == VConnectionType_Hostname ? is_local_host(text) : names_local_host(text);
        free(text);
        return local;
    }
    return 0;
}

/* ================================================================ the connection */
typedef struct VtpConnection { VtpObject o; VtpConnectionInfo *info; } VtpConnection;
static void connection_destroy(void *self) { obj_release(((VtpConnection *)self)->info); }
static HRESULT_T connection_is_connected(VtpConnection *s, uint8_t *connected) { if (!connected) return VTP_E_POINTER; *connected = 1; return VTP_S_OK; }
static HRESULT_T connection_info(VtpConnection *s, IConnectionInfo **info)
{
    if (!info) return VTP_E_POINTER;
    obj_addref(s->info);
    *info = (IConnectionInfo *)s->info;
    return VTP_S_OK;
}
static const IControlServiceConnectionVtbl kConnectionVtbl = { FN(obj_addref), FN(obj_release), FN(connection_is_connected), FN(connection_info) };

HRESULT_T CreateControlServiceConnection(IConnectionInfo *connectionInfo, IControlServiceConnection **connection)
{
    VtpConnectionInfo *src = (VtpConnectionInfo *)connectionInfo, *copy;
    VtpConnection *c;
    if (!connection) return VTP_E_POINTER;
    *connection = NULL;
    if (!obj_is(src, &kUsbInfoVtbl) && !obj_is(src, &kNetInfoVtbl) && !obj_is(src, &kInternetInfoVtbl)) return VTP_E_INVALIDARG;
    if (!is_this_machine(src)) return VTP_E_HOST_UNREACHABLE;
    /* the connection keeps its own copy, so later changes to the caller's info do not move it */
    copy = obj_new(sizeof *copy, src->o.vtbl, info_destroy);
    c = obj_new(sizeof *c, &kConnectionVtbl, connection_destroy);
    if (!copy || !c) { free(copy); free(c); return VTP_E_OUTOFMEMORY; }
    copy->type = src->type; copy->hwType = src->hwType; copy->hwIndex = src->hwIndex;
    copy->address = src->address; copy->port = src->port;
    if (src->text) info_set_text(copy, src->text);
    c->info = copy;
    *connection = (IControlServiceConnection *)c;
    return VTP_S_OK;
}

typedef struct VtpClient { VtpObject o; VtpConnection *connection; } VtpClient;
static void client_destroy(void *self) { obj_release(((VtpClient *)self)->connection); }
HRESULT_T CreateControlServiceClient(IControlServiceConnection *connection, IControlServiceClient **client)
{
    VtpClient *c;
    if (!client) return VTP_E_POINTER;
    *client = NULL;
    if (!obj_is(connection, &kConnectionVtbl)) return VTP_E_NOT_CONNECTED;
    if (!(c = obj_new(sizeof *c, &kClientVtbl, client_destroy))) return VTP_E_OUTOFMEMORY;
    obj_addref(connection);
    c->connection = (VtpConnection *)connection;
    *client = (IControlServiceClient *)c;
    return VTP_S_OK;
}

/* under the lock: the hardware type a USB connection names (its hwType), the device's own type otherwise */
int32_t client_hardware_type(const void *client)
{
    const VtpConnectionInfo *info = ((const VtpClient *)client)->connection->info;
    return info->type == VConnectionType_Usb && info->hwType > VHW_VNONE && info->hwType <= VHW_VN89XX ? (int32_t)info->hwType : g_device.hardwareType;
}

HRESULT_T CreateVtpApplicationSetupInfo(IVtpApplicationSetupInfo **setupInfo)
{
    if (!setupInfo) return VTP_E_POINTER;
    pthread_once(&s_once, device_init);
    if (!(*setupInfo = obj_new(sizeof(VtpSetup), &kSetupVtbl, setup_destroy))) return VTP_E_OUTOFMEMORY;
    return VTP_S_OK;
}

/* ================================================================ other exports */
HRESULT_T GetXlHardwareName(int32_t hardwareType, int32_t xlHardwareType, char **name)
{
    static const char *const devices[] = { NULL, "VN8800", "VCOMMANDER", "VL5X", "VRACECAR", "VN8945", "VN8970", "VQ8800", "VXDYNO", "VN89XX" };
    static const char *const xl[] = { NULL, "Virtual driver", "Virtual Ethernet PHY", "Virtual controller", "Application configuration" };
    if (!name) return VTP_E_POINTER;
    *name = NULL;
    if (xlHardwareType == VXlHw_VtpDevice) {
        if (hardwareType <= 0 || hardwareType >= (int32_t)(sizeof devices / sizeof *devices)) return VTP_E_INVALIDARG;
        *name = (char *)devices[hardwareType];
    } else {
        if (xlHardwareType <= 0 || xlHardwareType >= (int32_t)(sizeof xl / sizeof *xl)) return VTP_E_INVALIDARG;
        *name = (char *)xl[xlHardwareType];
    }
    return VTP_S_OK;
}

static VFileLoggerConfig s_fileLogger = { 2, 0xFFFFFFFFu };
static VDebuggerLoggerConfig s_debuggerLogger = { 0, 0 };
static pthread_mutex_t s_loggerLock = PTHREAD_MUTEX_INITIALIZER;
static HRESULT_T logger_copy(void *dst, const void *src)
{
    if (!dst || !src) return VTP_E_POINTER;
    pthread_mutex_lock(&s_loggerLock);
    memcpy(dst, src, 8);
    pthread_mutex_unlock(&s_loggerLock);
    return VTP_S_OK;
}
HRESULT_T SetFileLoggerConfigurationClient(VFileLoggerConfig *config) { return logger_copy(config ? &s_fileLogger : NULL, config); }
HRESULT_T GetFileLoggerConfigurationClient(VFileLoggerConfig *config) { return logger_copy(config, &s_fileLogger); }
HRESULT_T SetDebuggerLoggerConfigurationClient(VDebuggerLoggerConfig *config) { return logger_copy(config ? &s_debuggerLogger : NULL, config); }
HRESULT_T GetDebuggerLoggerConfigurationClient(VDebuggerLoggerConfig *config) { return logger_copy(config, &s_debuggerLogger); }

HRESULT_T GetClientUpdateToolPath(uint16_t *path, char *version) { (void)path; (void)version; return VTP_E_NOTIMPL; }
HRESULT_T IsRemoteCoreSupported(uint8_t *supported) { (void)supported; return VTP_E_NOTIMPL; }
HRESULT_T CreateLogService(IControlServiceConnection *c, IVtpLogService **s) { (void)c; if (s) *s = NULL; return VTP_E_NOTIMPL; }
HRESULT_T CreatePrivateClientInterface(IControlServiceConnection *c, IPrivateClient **p) { (void)c; if (p) *p = NULL; return VTP_E_NOTIMPL; }
HRESULT_T CreateBroadcastDiscoveryResults(IBroadcastDiscoveryResults **r) { if (r) *r = NULL; return VTP_E_NOTIMPL; }
HRESULT_T CreateDiscoveryResults(IDiscoveryResults **r) { if (r) *r = NULL; return VTP_E_NOTIMPL; }
HRESULT_T GetDiscoveryService(IDiscoveryService **s) { if (s) *s = NULL; return VTP_E_NOTIMPL; }
