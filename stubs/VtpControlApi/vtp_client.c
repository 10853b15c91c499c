/*
 * Stand-in for the maker's native VtpControlApi library: it simulates one device in memory.
 * This file: IControlServiceClient (identity, clock, power and boot modes, the report bundle),
 * the network adapters, the XL driver configuration and the application channel assignments.
 */
#define _GNU_SOURCE
#include "vtp_internal.h"
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define LOCKED(expr) do { dev_lock(); expr; dev_unlock(); } while (0)
#define CHECK_PTR(p) do { if (!(p)) return VTP_E_POINTER; } while (0)

/* ================================================================ identity */
static HRESULT_T c_host_name(void *s, uint16_t *buffer, uint32_t *length)
{
    char name[256] = "";
    gethostname(name, sizeof name - 1);
    return w_out_utf8(buffer, length, name);
}
static HRESULT_T c_get_description(void *s, uint16_t *buffer, uint32_t *length)
{
    HRESULT_T hr;
    LOCKED(hr = w_out(buffer, length, g_device.description));
    return hr;
}
static HRESULT_T c_set_description(void *s, const uint16_t *description)
{
    CHECK_PTR(description);
    LOCKED(w_copy(g_device.description, 256, description));
    return VTP_S_OK;
}
static HRESULT_T c_versions(void *s, VVersionInfo *library, VVersionInfo *driver)
{
    CHECK_PTR(library && driver);
    *library = (VVersionInfo){ 1, 0, 0, 0 };
    LOCKED(*driver = g_device.xlDevices[1].driverVersion);
    return VTP_S_OK;
}
static HRESULT_T c_disk_space(void *s, VDiskSpaceInfo *info)
{
    const int64_t gib = 1024LL * 1024 * 1024;
    CHECK_PTR(info);
    info->SystemPartitionTotal = 8 * gib; info->SystemPartitionFree = 5 * gib;
    info->DataPartitionTotal = 32 * gib; info->DataPartitionFree = 30 * gib;
    dev_lock();
    for (int i = 0; i < VTP_MAX_APPS; i++)
        if (g_device.apps[i].used) {
            if (g_device.apps[i].partition == VPartition_Removable) info->DataPartitionFree -= g_device.apps[i].installedBytes;
            else info->SystemPartitionFree -= g_device.apps[i].installedBytes;
        }
    dev_unlock();
    return VTP_S_OK;
}

/* ================================================================ clock and time zone */
static void to_systemtime(int64_t ms, SYSTEMTIME_T *st)
{
    time_t t = (time_t)(ms / 1000);
    struct tm tm;
    gmtime_r(&t, &tm);
    st->Year = (uint16_t)(tm.tm_year + 1900); st->Month = (uint16_t)(tm.tm_mon + 1); st->DayOfWeek = (uint16_t)tm.tm_wday;
    st->Day = (uint16_t)tm.tm_mday; st->Hour = (uint16_t)tm.tm_hour; st->Minute = (uint16_t)tm.tm_min;
    st->Second = (uint16_t)tm.tm_sec; st->Milliseconds = (uint16_t)(ms % 1000);
}
static HRESULT_T c_get_time(void *s, SYSTEMTIME_T *utc, TIME_ZONE_INFORMATION_T *zone)
{
    CHECK_PTR(utc && zone);
    dev_lock();
    to_systemtime(now_ms() + g_device.clockOffsetMs, utc);
    *zone = g_device.zone;
    dev_unlock();
    return VTP_S_OK;
}
static HRESULT_T c_set_time(void *s, const SYSTEMTIME_T *utc, const TIME_ZONE_INFORMATION_T *zone)
{
    struct tm tm;
    CHECK_PTR(utc && zone);
    if (utc->Year < 1970 || utc->Month < 1 || utc->Month > 12 || utc->Day < 1 || utc->Day > 31 || utc->Hour > 23
        || utc->Minute > 59 || utc->Second > 59 || utc->Milliseconds > 999 || zone->Bias < -14 * 60 || zone->Bias > 14 * 60)
        return VTP_E_INVALIDARG;
    memset(&tm, 0, sizeof tm);
    tm.tm_year = utc->Year - 1900; tm.tm_mon = utc->Month - 1; tm.tm_mday = utc->Day;
    tm.tm_hour = utc->Hour; tm.tm_min = utc->Minute; tm.tm_sec = utc->Second;
    int64_t wanted = (int64_t)timegm(&tm) * 1000 + utc->Milliseconds;
    dev_lock();
    g_device.clockOffsetMs = wanted - now_ms();
    g_device.zone = *zone;
    dev_unlock();
    return VTP_S_OK;
}

/* ================================================================ image, OS, hardware */
static HRESULT_T c_image(void *s, VImageInformation *info)
{
    CHECK_PTR(info);
    memset(info, 0, sizeof *info);
    a_copy(info->ImageType, sizeof info->ImageType, "VTP");
    a_copy(info->ImageSubType, sizeof info->ImageSubType, "Standard");
    a_copy(info->ImageVersion, sizeof info->ImageVersion, "1.0.0");
    info->IsVectorImage = 1;
    return VTP_S_OK;
}
static HRESULT_T c_os(void *s, VOsInformation *info)
{
    CHECK_PTR(info);
    memset(info, 0, sizeof *info);
    a_copy(info->OsVersion, sizeof info->OsVersion, "10.0");
    a_copy(info->OsType, sizeof info->OsType, "Embedded");
    return VTP_S_OK;
}
static HRESULT_T c_hardware(void *s, uint32_t *serial, uint32_t *article, int32_t *type)
{
    CHECK_PTR(serial && article && type);
    LOCKED((*serial = g_device.serial, *article = g_device.article, *type = client_hardware_type(s)));
    return VTP_S_OK;
}

/* ================================================================ power and boot modes */
static HRESULT_T c_get_ert(void *s, uint8_t *supported, uint8_t *enabled)
{
    CHECK_PTR(supported && enabled);
    *supported = 1;
    LOCKED(*enabled = g_device.ertEnabled);
    return VTP_S_OK;
}
static HRESULT_T c_enable_ert(void *s) { LOCKED(g_device.ertEnabled = 1); return VTP_S_OK; }
static HRESULT_T c_disable_ert(void *s) { LOCKED(g_device.ertEnabled = 0); return VTP_S_OK; }
static HRESULT_T c_get_power_down(void *s, uint8_t *supported, uint32_t *delay)
{
    CHECK_PTR(supported && delay);
    *supported = 1;
    LOCKED(*delay = g_device.powerDownDelay);
    return VTP_S_OK;
}
static HRESULT_T c_set_power_down(void *s, uint32_t delay) { LOCKED(g_device.powerDownDelay = delay); return VTP_S_OK; }
static HRESULT_T c_get_horm(void *s, VHormState *state) { CHECK_PTR(state); LOCKED(*state = g_device.horm); return VTP_S_OK; }
static HRESULT_T c_enable_horm(void *s) { LOCKED(g_device.horm.HormEnabled = 1); return VTP_S_OK; }
static HRESULT_T c_disable_horm(void *s) { LOCKED(g_device.horm.HormEnabled = 0); return VTP_S_OK; }
static HRESULT_T c_reboot(void *s)
{
    dev_lock();
    for (int i = 0; i < VTP_MAX_APPS; i++) {
        VtpApp *app = &g_device.apps[i];
        if (!app->used) continue;
        for (int p = 0; p < app->procCount; p++) app->procs[p].IsRunning = 0;
        if (app->active) app_start_autostart(app, 1);
    }
    g_device.horm.ResumedFromHorm = g_device.horm.HormEnabled;
    dev_unlock();
    return VTP_S_OK;
}

/* ================================================================ application channel assignments */
static const struct { const char *name; uint32_t bit; } kBuses[] = {
    { "Can", VXlBus_Can }, { "Lin", VXlBus_Lin }, { "Flexray", VXlBus_Flexray }, { "Most", VXlBus_Most },
    { "J1708", VXlBus_J1708 }, { "Kline", VXlBus_Kline }, { "Afdx", VXlBus_Afdx }, { "Ethernet", VXlBus_Ethernet },
    { "Io", VXlBus_Io }, { "A429", VXlBus_A429 }, { "W11P", VXlBus_W11P }, { "Gnss", VXlBus_Gnss }, { "Sent", VXlBus_Sent } };
#define BUS_COUNT (sizeof kBuses / sizeof *kBuses)
static uint32_t bus_from_name(const char *name)
{
    if (!strncasecmp(name, "XlBusType", 9)) name += 9;
    for (size_t i = 0; i < BUS_COUNT; i++) if (!strcasecmp(name, kBuses[i].name)) return kBuses[i].bit;
    return 0;
}
static const char *bus_name(uint32_t bit)
{
    for (size_t i = 0; i < BUS_COUNT; i++) if (kBuses[i].bit == bit) return kBuses[i].name;
    return NULL;
}

/* under the lock: the row of (app, bus, index), made when asked as a row of the application's configuration */
static VAppChannelAssignment *assignment_row(const char *app, uint32_t bus, uint32_t index, int make)
{
    for (int i = 0; i < g_device.assignmentCount; i++) {
        VAppChannelAssignment *a = &g_device.assignments[i];
        if (!strcmp(a->AppName, app) && a->BusType == bus && a->AppChannelIdx == index) return a;
    }
    if (!make || g_device.assignmentCount == VTP_MAX_ASSIGNMENTS) return NULL;
    VAppChannelAssignment *a = &g_device.assignments[g_device.assignmentCount++];
    memset(a, 0, sizeof *a);
    a_copy(a->AppName, sizeof a->AppName, app);
    a->BusType = bus; a->AppChannelIdx = index; a->HwType = VXlHw_Application_Configuration;
    return a;
}
static HRESULT_T assignment_check(const VAppChannelAssignment *a)
{
    return a->AppName[0] && memchr(a->AppName, 0, sizeof a->AppName) && bus_name(a->BusType) ? VTP_S_OK : VTP_E_INVALIDARG;
}

static HRESULT_T c_get_assignments(void *s, IAppChannelAssignmentList **list)
{
    CHECK_PTR(list);
    LOCKED(*list = reclist_new(&kAssignListVtbl, g_device.assignments, (uint32_t)g_device.assignmentCount, sizeof(VAppChannelAssignment)));
    return *list ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
/* a row written without hardware (HwType Undef) keeps no hardware: it goes back to the application's configuration */
static HRESULT_T c_set_assignment(void *s, const VAppChannelAssignment *assignment)
{
    VAppChannelAssignment *row;
    CHECK_PTR(assignment);
    if (assignment_check(assignment) < 0) return VTP_E_INVALIDARG;
    dev_lock();
    if ((row = assignment_row(assignment->AppName, assignment->BusType, assignment->AppChannelIdx, 1))) *row = *assignment;
    if (row && row->HwType == VXlHw_Undef) row->HwType = VXlHw_Application_Configuration;
    dev_unlock();
    return row ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
static HRESULT_T c_set_max_channels(void *s, const uint16_t *appName, const uint16_t *busName, uint32_t maxChannels)
{
    HRESULT_T hr = VTP_S_OK;
    CHECK_PTR(appName && busName);
    char *app = w_to_utf8(appName), *bus = w_to_utf8(busName);
    uint32_t bit = bus_from_name(bus);
    if (!*app || strlen(app) >= 64 || !bit || maxChannels > VTP_MAX_ASSIGNMENTS) hr = VTP_E_INVALIDARG;
    else {
        dev_lock();
        int kept = 0;
        for (int i = 0; i < g_device.assignmentCount; i++) {
            VAppChannelAssignment *a = &g_device.assignments[i];
            if (strcmp(a->AppName, app) || a->BusType != bit || a->AppChannelIdx < maxChannels) g_device.assignments[kept++] = *a;
        }
        g_device.assignmentCount = kept;
        for (uint32_t i = 0; i < maxChannels; i++)
            if (!assignment_row(app, bit, i, 1)) { hr = VTP_E_OUTOFMEMORY; break; }
        dev_unlock();
    }
    free(app); free(bus);
    return hr;
}

static char *export_text(void)   /* under the lock; malloc'ed JSON */
{
    char *text = NULL;
    size_t size = 0;
    FILE *f = open_memstream(&text, &size);
    fputs("{\"AppChannelAssignments\":[", f);
    for (int i = 0; i < g_device.assignmentCount; i++) {
        const VAppChannelAssignment *a = &g_device.assignments[i];
        fputs(i ? ",\n  {\"AppName\":\"" : "\n  {\"AppName\":\"", f);
        for (const char *c = a->AppName; *c; c++) { if (*c == '"' || *c == '\\') fputc('\\', f); fputc(*c, f); }
        fprintf(f, "\",\"Bus\":\"XlBusType%s\",\"AppChannelIdx\":%u,\"HwType\":%d,\"HwIndex\":%u,\"HwChannel\":%u}",
                bus_name(a->BusType), a->AppChannelIdx, a->HwType, a->HwIndex, a->HwChannel);
    }
    fputs("\n]}\n", f);
    fclose(f);
    return text;
}
static HRESULT_T c_export(void *s, uint16_t *buffer, uint32_t *length)
{
    char *text;
    HRESULT_T hr;
    LOCKED(text = export_text());
    hr = w_out_utf8(buffer, length, text);
    free(text);
    return hr;
}
/* the value after "key": inside [p, end), or NULL */
static const char *json_value(const char *p, const char *end, const char *key)
{
    size_t n = strlen(key);
    for (; p + n + 2 <= end; p++)
        if (*p == '"' && !strncmp(p + 1, key, n) && p[n + 1] == '"') {
            for (p += n + 2; p < end && (*p == ' ' || *p == ':' || *p == '\t' || *p == '\n' || *p == '\r'); p++) {}
            return p < end ? p : NULL;
        }
    return NULL;
}
static int json_string(const char *p, const char *end, char *out, size_t capacity)
{
    size_t n = 0;
    if (!p || *p++ != '"') return 0;
    for (; p < end && *p != '"'; p++) {
        if (*p == '\\' && p + 1 < end) p++;
        if (n + 1 >= capacity) return 0;
        out[n++] = *p;
    }
    out[n] = 0;
    return p < end;
}
static int json_number(const char *p, long long *value)
{
    char *after;
    if (!p) return 0;
    *value = strtoll(p, &after, 10);
    return after != p;
}
static HRESULT_T c_import(void *s, const uint16_t *text)
{
    static VAppChannelAssignment rows[VTP_MAX_ASSIGNMENTS];
    static pthread_mutex_t rowsLock = PTHREAD_MUTEX_INITIALIZER;
    HRESULT_T hr = VTP_S_OK;
    int count = 0;
    CHECK_PTR(text);
    char *json = w_to_utf8(text), *p = strstr(json, "\"AppChannelAssignments\""), *list = p ? strchr(p, '[') : NULL;
    if (!list) { free(json); return VTP_E_INVALIDARG; }
    pthread_mutex_lock(&rowsLock);
    for (p = list + 1; hr >= 0 && (p = strchr(p, '{')); ) {
        char *end = strchr(p, '}'), bus[32] = "";
        long long idx = 0, type = 0, index = 0, channel = 0;
        VAppChannelAssignment *a = &rows[count];
        if (!end || count == VTP_MAX_ASSIGNMENTS) { hr = VTP_E_INVALIDARG; break; }
        memset(a, 0, sizeof *a);
        if (!json_string(json_value(p, end, "AppName"), end, a->AppName, sizeof a->AppName)
            || !json_string(json_value(p, end, "Bus"), end, bus, sizeof bus)
            || !json_number(json_value(p, end, "AppChannelIdx"), &idx) || !json_number(json_value(p, end, "HwType"), &type)
            || !json_number(json_value(p, end, "HwIndex"), &index) || !json_number(json_value(p, end, "HwChannel"), &channel)
            || idx < 0 || index < 0 || channel < 0)
            hr = VTP_E_INVALIDARG;
        a->BusType = bus_from_name(bus); a->AppChannelIdx = (uint32_t)idx; a->HwType = (int32_t)type;
        a->HwIndex = (uint32_t)index; a->HwChannel = (uint32_t)channel;
        if (a->HwType == VXlHw_Undef) a->HwType = VXlHw_Application_Configuration;   /* as c_set_assignment */
        if (hr >= 0 && (hr = assignment_check(a)) >= 0) count++;
        p = end + 1;
    }
    if (hr >= 0)
        LOCKED((memcpy(g_device.assignments, rows, count * sizeof *rows), g_device.assignmentCount = count));
    pthread_mutex_unlock(&rowsLock);
    free(json);
    return hr;
}

/* ================================================================ the XL driver configuration */
static HRESULT_T d_common(void *s, VXlCommonDrvConfig *config)
{
    CHECK_PTR(config);
    LOCKED((config->deviceCount = (uint32_t)g_device.xlDeviceCount, config->channelCount = (uint32_t)g_device.xlChannelCount));
    config->deviceCfgSizeDll = sizeof(VXlDeviceDrvConfig);
    config->channelCfgSizeDll = sizeof(s_xl_channel_drv_config_int);
    return VTP_S_OK;
}
static HRESULT_T copy_rows(void *rows, int32_t *cfgSize, int32_t *count, const void *src, int n, size_t size)
{
    CHECK_PTR(cfgSize && count);
    if (*cfgSize != (int32_t)size) { *cfgSize = (int32_t)size; return VTP_E_INVALIDARG; }
    if (!rows || *count < n) { *count = n; return VTP_E_INSUFFICIENT_BUFFER; }
    memcpy(rows, src, n * size);
    *count = n;
    return VTP_S_OK;
}
static HRESULT_T d_devices(void *s, VXlDeviceDrvConfig *rows, int32_t *cfgSize, int32_t *count)
{
    HRESULT_T hr;
    LOCKED(hr = copy_rows(rows, cfgSize, count, g_device.xlDevices, g_device.xlDeviceCount, sizeof *rows));
    return hr;
}
static HRESULT_T d_channels(void *s, s_xl_channel_drv_config_int *rows, int32_t *cfgSize, int32_t *count)
{
    HRESULT_T hr;
    LOCKED(hr = copy_rows(rows, cfgSize, count, g_device.xlChannels, g_device.xlChannelCount, sizeof *rows));
    return hr;
}
static HRESULT_T d_assignments(void *s, uint32_t channelIndex, IAppChannelAssignmentList **list)
{
    VAppChannelAssignment found[VTP_MAX_ASSIGNMENTS];
    uint32_t n = 0;
    CHECK_PTR(list);
    *list = NULL;
    dev_lock();
    for (int c = 0; c < g_device.xlChannelCount; c++) {
        const s_xl_channel_drv_config_int *ch = &g_device.xlChannels[c];
        const VXlDeviceDrvConfig *dev = &g_device.xlDevices[ch->deviceIndex];
        if (ch->channelIndex != channelIndex) continue;
        for (int i = 0; i < g_device.assignmentCount; i++) {
            const VAppChannelAssignment *a = &g_device.assignments[i];
            if ((uint32_t)a->HwType == dev->hwType && a->HwIndex == dev->hwIndex && a->HwChannel == ch->hwChannel) found[n++] = *a;
        }
        *list = reclist_new(&kAssignListVtbl, found, n, sizeof *found);
        dev_unlock();
        return *list ? VTP_S_OK : VTP_E_OUTOFMEMORY;
    }
    dev_unlock();
    return VTP_E_NOT_FOUND;
}
static const IVectorDriverConfigurationVtbl kDriverVtbl = { FN(obj_addref), FN(obj_release), FN(d_common), FN(d_devices), FN(d_channels), FN(d_assignments) };
static HRESULT_T c_driver_config(void *s, IVectorDriverConfiguration **config)
{
    CHECK_PTR(config);
    return (*config = obj_new(sizeof(VtpObject), &kDriverVtbl, NULL)) ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
static HRESULT_T c_get_sync(void *s, uint8_t *enabled) { CHECK_PTR(enabled); LOCKED(*enabled = g_device.driverSync); return VTP_S_OK; }
static HRESULT_T c_set_sync(void *s, int32_t enabled) { LOCKED(g_device.driverSync = enabled != 0); return VTP_S_OK; }

static HRESULT_T write_file(const char *path, const void *data, size_t size)
{
    FILE *f = fopen(path, "wb");
    if (!f) return VTP_HRESULT_FROM_ERRNO(errno);
    size_t written = fwrite(data, 1, size, f);
    if (fclose(f) != 0 || written != size) return VTP_E_FAIL;
    return VTP_S_OK;
}
/* one tool: <dir>/<folder>/<exe>, a placeholder file with the given text */
static HRESULT_T write_tool(const char *dir, const char *folder, const char *exe, const char *text, size_t size)
{
    char *path = NULL;
    HRESULT_T hr;
    if (asprintf(&path, "%s/%s", dir, folder) < 0) return VTP_E_OUTOFMEMORY;
    hr = mkdir(path, 0777) == 0 || errno == EEXIST ? VTP_S_OK : VTP_HRESULT_FROM_ERRNO(errno);
    free(path);
    if (hr < 0) return hr;
    if (asprintf(&path, "%s/%s/%s", dir, folder, exe) < 0) return VTP_E_OUTOFMEMORY;
    hr = write_file(path, text, size);
    free(path);
    return hr;
}
/* the tools go where the plug-in looks for them (its ChannelMappingV3HwConfigEth/TsFolderName and
   …ExeName under the target folder); each is a placeholder that names the device's hardware */
static HRESULT_T c_download_tools(void *s, const uint16_t *folder)
{
    struct stat st;
    HRESULT_T hr;
    CHECK_PTR(folder);
    char *dir = w_to_utf8(folder), *text = NULL;
    size_t size = 0;
    if (!*dir || stat(dir, &st) != 0 || !S_ISDIR(st.st_mode)) { free(dir); return (HRESULT_T)0x80070003; }
    FILE *f = open_memstream(&text, &size);
    dev_lock();
    fprintf(f, "Hardware configuration tools of the simulated device\n");
    for (int i = 0; i < g_device.xlDeviceCount; i++)
        fprintf(f, "%s: type %u, index %u, %u channels\n", g_device.xlDevices[i].name, g_device.xlDevices[i].hwType,
                g_device.xlDevices[i].hwIndex, g_device.xlDevices[i].channelCount);
    dev_unlock();
    fclose(f);
    hr = write_tool(dir, "Ethernet Configuration", "ETH_Configuration.exe", text, size);
    if (hr >= 0) hr = write_tool(dir, "Time Synchronization", "TS_Configuration.exe", text, size);
    free(text); free(dir);
    return hr;
}

/* ================================================================ the report bundle (a zip, entries stored) */
static uint32_t crc32_of(const unsigned char *p, size_t n)
{
    uint32_t crc = 0xFFFFFFFFu;
    while (n--) { crc ^= *p++; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1))); }
    return ~crc;
}
static void put16(FILE *f, unsigned v) { fputc(v & 0xFF, f); fputc((v >> 8) & 0xFF, f); }
static void put32(FILE *f, uint32_t v) { put16(f, v & 0xFFFF); put16(f, v >> 16); }
static HRESULT_T write_zip(const char *path, const char *const names[], char *const data[], const size_t sizes[], int n, const SYSTEMTIME_T *st)
{
    FILE *f = fopen(path, "wb");
    uint32_t offsets[4], crcs[4], start;
    unsigned time = (st->Hour << 11) | (st->Minute << 5) | (st->Second / 2), date = ((st->Year - 1980) << 9) | (st->Month << 5) | st->Day;
    if (!f) return VTP_HRESULT_FROM_ERRNO(errno);
    for (int i = 0; i < n; i++) {
        offsets[i] = (uint32_t)ftell(f); crcs[i] = crc32_of((const unsigned char *)data[i], sizes[i]);
        put32(f, 0x04034b50); put16(f, 20); put16(f, 0); put16(f, 0); put16(f, time); put16(f, date);
        put32(f, crcs[i]); put32(f, (uint32_t)sizes[i]); put32(f, (uint32_t)sizes[i]); put16(f, (unsigned)strlen(names[i])); put16(f, 0);
        fputs(names[i], f); fwrite(data[i], 1, sizes[i], f);
    }
    start = (uint32_t)ftell(f);
    for (int i = 0; i < n; i++) {
        put32(f, 0x02014b50); put16(f, 20); put16(f, 20); put16(f, 0); put16(f, 0); put16(f, time); put16(f, date);
        put32(f, crcs[i]); put32(f, (uint32_t)sizes[i]); put32(f, (uint32_t)sizes[i]); put16(f, (unsigned)strlen(names[i]));
        put16(f, 0); put16(f, 0); put16(f, 0); put16(f, 0); put32(f, 0); put32(f, offsets[i]); fputs(names[i], f);
    }
    uint32_t end = (uint32_t)ftell(f);
    put32(f, 0x06054b50); put16(f, 0); put16(f, 0); put16(f, n); put16(f, n); put32(f, end - start); put32(f, start); put16(f, 0);
    return fclose(f) == 0 ? VTP_S_OK : VTP_E_FAIL;
}
static void write_w(FILE *f, const char *label, const uint16_t *w) { char *s = w_to_utf8(w); fprintf(f, "%s%s\n", label, s); free(s); }
static HRESULT_T c_log_files(void *s, const uint16_t *targetFile)
{
    static const char *const names[] = { "device.log", "channel-assignments.json" };
    char *data[2] = { NULL, NULL }, *path;
    size_t sizes[2] = { 0, 0 };
    SYSTEMTIME_T st;
    HRESULT_T hr;
    CHECK_PTR(targetFile);
    if (!w_len(targetFile)) return VTP_E_INVALIDARG;
    FILE *f = open_memstream(&data[0], &sizes[0]);
    dev_lock();
    to_systemtime(now_ms() + g_device.clockOffsetMs, &st);
    fprintf(f, "Device time (UTC): %04u-%02u-%02u %02u:%02u:%02u\n", st.Year, st.Month, st.Day, st.Hour, st.Minute, st.Second);
    write_w(f, "Description: ", g_device.description);
    fprintf(f, "Serial number: %u\nArticle number: %u\nExtended real time: %u\nPower-down delay: %u\nHORM enabled: %u\nDriver sync: %u\n",
            g_device.serial, g_device.article, g_device.ertEnabled, g_device.powerDownDelay, g_device.horm.HormEnabled, g_device.driverSync);
    for (int i = 0; i < g_device.adapterCount; i++) {
        const VtpAdapterState *a = &g_device.adapters[i];
        const unsigned char *ip = (const unsigned char *)&a->ip.Ipv4Address;
        write_w(f, "Adapter: ", a->description);
        fprintf(f, "  address %u.%u.%u.%u, DHCP %u, MTU %d\n", ip[0], ip[1], ip[2], ip[3], a->ip.DhcpEnabled, a->mtu);
    }
    for (int i = 0; i < VTP_MAX_APPS; i++) {
        const VtpApp *app = &g_device.apps[i];
        if (!app->used) continue;
        write_w(f, "Application: ", app->id);
        fprintf(f, "  active %d\n", app->active);
        for (int p = 0; p < app->procCount; p++) {
            write_w(f, "  process: ", app->procs[p].Executable.Alias);
            fprintf(f, "    id %d, running %u\n", app->procs[p].ProcessId, app->procs[p].IsRunning);
        }
    }
    data[1] = export_text();
    dev_unlock();
    fclose(f);
    sizes[1] = strlen(data[1]);
    path = w_to_utf8(targetFile);
    hr = write_zip(path, names, data, sizes, 2, &st);
    free(path); free(data[0]); free(data[1]);
    return hr;
}

/* ================================================================ network adapters */
typedef struct VtpAdapter { VtpObject o; int index; VtpAdapterState state; } VtpAdapter;
typedef struct VtpAdvanced { VtpObject o; VtpAdapter *adapter; } VtpAdvanced;

static HRESULT_T a_description(VtpAdapter *s, uint16_t *buffer, uint32_t *length) { return w_out(buffer, length, s->state.description); }
static HRESULT_T a_type(VtpAdapter *s, int32_t *type) { CHECK_PTR(type); *type = s->state.type; return VTP_S_OK; }
static HRESULT_T a_get_ip(VtpAdapter *s, VIpv4Config *config) { CHECK_PTR(config); *config = s->state.ip; return VTP_S_OK; }
static HRESULT_T a_set_ip(VtpAdapter *s, const VIpv4Config *config) { CHECK_PTR(config); s->state.ip = *config; return VTP_S_OK; }
static HRESULT_T a_state(VtpAdapter *s, int32_t *state) { CHECK_PTR(state); *state = s->state.state; return VTP_S_OK; }
static void advanced_destroy(void *self) { obj_release(((VtpAdvanced *)self)->adapter); }
static HRESULT_T n_enable(VtpAdvanced *s) { s->adapter->state.moderation = VIntMod_Enabled; return VTP_S_OK; }
static HRESULT_T n_disable(VtpAdvanced *s) { s->adapter->state.moderation = VIntMod_Disabled; return VTP_S_OK; }
static HRESULT_T n_set_mtu(VtpAdvanced *s, int32_t *mtu)
{
    CHECK_PTR(mtu);
    if (*mtu != VMtu_1500 && *mtu != VMtu_4074 && *mtu != VMtu_9000) { *mtu = s->adapter->state.mtu; return VTP_E_INVALIDARG; }
    s->adapter->state.mtu = *mtu;
    return VTP_S_OK;
}
static HRESULT_T n_get_mtu(VtpAdvanced *s, int32_t *mtu) { CHECK_PTR(mtu); *mtu = s->adapter->state.mtu; return VTP_S_OK; }
static HRESULT_T n_moderation(VtpAdvanced *s, int32_t *state) { CHECK_PTR(state); *state = s->adapter->state.moderation; return VTP_S_OK; }
static HRESULT_T n_mac(VtpAdvanced *s, uint64_t *mac) { CHECK_PTR(mac); *mac = s->adapter->state.mac; return VTP_S_OK; }
static const IAdvancedNetworkParametersVtbl kAdvancedVtbl = { FN(obj_addref), FN(obj_release), FN(n_enable), FN(n_disable),
    FN(n_set_mtu), FN(n_get_mtu), FN(n_moderation), FN(n_mac) };
static HRESULT_T a_advanced(VtpAdapter *s, IAdvancedNetworkParameters **parameters)
{
    VtpAdvanced *p;
    CHECK_PTR(parameters);
    if (!(p = obj_new(sizeof *p, &kAdvancedVtbl, advanced_destroy))) return VTP_E_OUTOFMEMORY;
    obj_addref(s);
    p->adapter = s;
    *parameters = (IAdvancedNetworkParameters *)p;
    return VTP_S_OK;
}
static const INetworkAdapterVtbl kAdapterVtbl = { FN(obj_addref), FN(obj_release), FN(a_description), FN(a_type),
    FN(a_get_ip), FN(a_set_ip), FN(a_advanced), FN(a_state) };

static HRESULT_T get_adapters_run(VtpJob *job)
{
    void *items[VTP_MAX_ADAPTERS];
    uint32_t n = 0;
    job_report(job, 0);
    dev_lock();
    for (int i = 0; i < g_device.adapterCount; i++) {
        VtpAdapter *a = obj_new(sizeof *a, &kAdapterVtbl, NULL);
        if (!a) break;
        a->index = i; a->state = g_device.adapters[i];
        items[n++] = a;
    }
    dev_unlock();
    job_report(job, 50);
    void *list = objlist_new(&kAdapterListVtbl, items, n);
    if (!list) return VTP_E_OUTOFMEMORY;
    *(INetworkAdapterList **)job->data = list;   /* the caller's slot is filled before 100 */
    return VTP_S_OK;
}
static HRESULT_T c_start_get_adapters(void *s, IProgressNotificationHandler *handler, INetworkAdapterList **list)
{
    CHECK_PTR(handler && list);
    *list = NULL;
    return job_start(handler, get_adapters_run, list, NULL);
}
static int valid_netmask(uint32_t networkOrder)
{
    const unsigned char *b = (const unsigned char *)&networkOrder;
    uint32_t m = ((uint32_t)b[0] << 24) | ((uint32_t)b[1] << 16) | ((uint32_t)b[2] << 8) | b[3];
    return m != 0 && ((~m + 1) & ~m) == 0;
}
static HRESULT_T set_adapter_run(VtpJob *job)
{
    VtpAdapter *a = job->data;
    job_report(job, 0);
    if (!a->state.ip.DhcpEnabled && (a->state.ip.Ipv4Address == 0 || !valid_netmask(a->state.ip.Ipv4Netmask))) return VTP_E_INVALIDARG;
    job_report(job, 50);
    dev_lock();
    VtpAdapterState *d = &g_device.adapters[a->index];
    d->ip = a->state.ip; d->mtu = a->state.mtu; d->moderation = a->state.moderation;
    dev_unlock();
    return VTP_S_OK;
}
static HRESULT_T c_start_set_adapter(void *s, INetworkAdapter *adapter, IProgressNotificationHandler *handler)
{
    VtpAdapter *copy;
    CHECK_PTR(handler);
    if (!obj_is(adapter, &kAdapterVtbl)) return VTP_E_INVALIDARG;
    if (!(copy = malloc(sizeof *copy))) return VTP_E_OUTOFMEMORY;
    *copy = *(VtpAdapter *)adapter;   /* what the adapter holds now is written */
    return job_start(handler, set_adapter_run, copy, free);
}
static HRESULT_T c_get_dns(void *s, INetworkAdapter *adapter, uint32_t *dns)
{
    CHECK_PTR(dns);
    if (!obj_is(adapter, &kAdapterVtbl)) return VTP_E_INVALIDARG;
    LOCKED(*dns = g_device.adapters[((VtpAdapter *)adapter)->index].dns);
    return VTP_S_OK;
}
static HRESULT_T c_set_dns(void *s, INetworkAdapter *adapter, uint32_t dns)
{
    if (!obj_is(adapter, &kAdapterVtbl)) return VTP_E_INVALIDARG;
    LOCKED(g_device.adapters[((VtpAdapter *)adapter)->index].dns = dns);
    return VTP_S_OK;
}

/* ================================================================ applications */
static HRESULT_T c_list_apps(void *s, IVtpApplicationList **list)
{
    void *items[VTP_MAX_APPS];
    uint32_t n = 0;
    CHECK_PTR(list);
    dev_lock();
    for (int i = 0; i < VTP_MAX_APPS; i++)
        if (g_device.apps[i].used && (items[n] = app_handle_new(g_device.apps[i].id))) n++;
    dev_unlock();
    return (*list = objlist_new(&kAppListVtbl, items, n)) ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
static HRESULT_T c_app_by_id(void *s, const uint16_t *id, IVtpApplication **application)
{
    int found;
    CHECK_PTR(id && application);
    *application = NULL;
    LOCKED(found = dev_find_app(id) != NULL);
    if (!found) return VTP_E_NOT_FOUND;
    return (*application = app_handle_new(id)) ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
static HRESULT_T c_install(void *s, IVtpApplicationSetupInfo *setup, IProgressNotificationHandler *handler) { return app_install(setup, handler); }

const IControlServiceClientVtbl kClientVtbl = {
    FN(obj_addref), FN(obj_release),
    FN(c_host_name), FN(c_get_description), FN(c_set_description), FN(c_versions), FN(c_disk_space), FN(c_get_time), FN(c_set_time),
    FN(c_image), FN(c_os), FN(c_hardware), FN(c_get_ert), FN(c_enable_ert), FN(c_disable_ert), FN(c_get_power_down), FN(c_set_power_down),
    FN(c_get_horm), FN(c_enable_horm), FN(c_disable_horm), FN(c_reboot), FN(c_log_files),
    FN(c_start_get_adapters), FN(c_start_set_adapter), FN(c_get_dns), FN(c_set_dns),
    FN(c_list_apps), FN(c_app_by_id), FN(c_install), FN(c_driver_config), FN(c_get_assignments), FN(c_set_assignment),
    FN(c_set_max_channels), FN(c_import), FN(c_export), FN(c_download_tools), FN(c_get_sync), FN(c_set_sync) };
