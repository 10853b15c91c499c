/*
 * Stand-in for the maker's native VtpControlApi library: it simulates one device in memory.
 * This file: the installed applications (IVtpApplication, their executables and processes),
 * the setup info and the install and uninstall that run on a worker thread.
 */
#define _GNU_SOURCE
#include "vtp_internal.h"
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define CHECK_PTR(p) do { if (!(p)) return VTP_E_POINTER; } while (0)

/* ================================================================ executables and processes (under the lock) */
static VAppExecutableInformation *find_exe(VtpApp *app, const uint16_t *alias)
{
    for (int i = 0; i < app->exeCount; i++) if (w_eq(app->exes[i].Alias, alias)) return &app->exes[i];
    return NULL;
}
static VAppProcessInformation2 *start_process(VtpApp *app, const VAppExecutableInformation *exe, const uint16_t *args)
{
    VAppProcessInformation2 *p = NULL;
    for (int i = 0; i < app->procCount && !p; i++) if (w_eq(app->procs[i].Executable.Alias, exe->Alias)) p = &app->procs[i];
    if (!p) p = &app->procs[app->procCount++];   /* one process per executable at most */
    memset(p, 0, sizeof *p);
    p->IsRunning = 1;
    p->Executable = *exe;
    if (w_len(args)) w_copy(p->Executable.StartOptions.CmdLineArgs, 256, args);
    p->ProcessId = g_device.nextProcessId++;
    return p;
}
static void stop_all(VtpApp *app)
{
    for (int i = 0; i < app->procCount; i++) { app->procs[i].IsRunning = 0; app->procs[i].ExitCode = 0; }
}
void app_start_autostart(VtpApp *app, int atBoot)
{
    for (int i = 0; i < app->exeCount; i++) {
        int mode = app->exes[i].StartOptions.AutoStartMode;
        if (mode == VAutoStart_OnAppActivate || (atBoot && mode == VAutoStart_Active)) start_process(app, &app->exes[i], NULL);
    }
}

/* ================================================================ IVtpApplication: a handle on an installed application */
typedef struct VtpAppHandle { VtpObject o; uint16_t id[128]; } VtpAppHandle;
#define WITH_APP(self) VtpApp *app; dev_lock(); \
    if (!(app = dev_find_app(((VtpAppHandle *)(self))->id))) { dev_unlock(); return VTP_E_NOT_FOUND; }
#define DONE(hr) do { HRESULT_T r_ = (hr); dev_unlock(); return r_; } while (0)

static HRESULT_T h_id(void *s, uint16_t *buffer, uint32_t *length) { WITH_APP(s) DONE(w_out(buffer, length, app->id)); }
static HRESULT_T h_name(void *s, uint16_t *buffer, uint32_t *length) { WITH_APP(s) DONE(w_out(buffer, length, app->name)); }
static HRESULT_T h_version(void *s, VVersionInfo *version)
{
    CHECK_PTR(version);
    WITH_APP(s)
    *version = app->version;
    DONE(app->hasVersion ? VTP_S_OK : VTP_S_FALSE);
}
static HRESULT_T h_flag(void *s, uint8_t *out, size_t field)
{
    CHECK_PTR(out);
    WITH_APP(s)
    *out = *(int *)((char *)app + field) != 0;
    DONE(VTP_S_OK);
}
static HRESULT_T h_hidden(void *s, uint8_t *v) { return h_flag(s, v, offsetof(VtpApp, hidden)); }
static HRESULT_T h_active(void *s, uint8_t *v) { return h_flag(s, v, offsetof(VtpApp, active)); }
static HRESULT_T h_exclusive(void *s, uint8_t *v) { return h_flag(s, v, offsetof(VtpApp, exclusive)); }
static HRESULT_T h_partition(void *s, int32_t *partition) { CHECK_PTR(partition); WITH_APP(s) *partition = app->partition; DONE(VTP_S_OK); }
static HRESULT_T h_plugin(void *s, VAppPluginInformation *info)
{
    CHECK_PTR(info);
    WITH_APP(s)
    size_t n = w_len(app->folder);
    memset(info, 0, sizeof *info);
    w_copy(info->Path, 255, app->folder);
    if (w_len(app->plugin) && n + 1 < 254) { info->Path[n] = '\\'; w_copy(info->Path + n + 1, 255 - n - 1, app->plugin); }
    info->Exists = w_len(app->plugin) != 0;
    DONE(VTP_S_OK);
}
static HRESULT_T h_list(void **list, const void *vtbl, const void *items, int count, size_t size)
{
    CHECK_PTR(list);
    return (*list = reclist_new(vtbl, items, (uint32_t)count, size)) ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
static HRESULT_T h_regs(void *s, IRegistryValueList **l) { CHECK_PTR(l); WITH_APP(s) DONE(h_list((void **)l, &kRegListVtbl, app->regs, app->regCount, sizeof *app->regs)); }
static HRESULT_T h_procs(void *s, IProcessInformationList **l) { CHECK_PTR(l); WITH_APP(s) DONE(h_list((void **)l, &kProcListVtbl, app->procs, app->procCount, sizeof *app->procs)); }
static HRESULT_T h_exes(void *s, IVAppExecutableInformationList **l) { CHECK_PTR(l); WITH_APP(s) DONE(h_list((void **)l, &kExeListVtbl, app->exes, app->exeCount, sizeof *app->exes)); }
static HRESULT_T h_activate(void *s)
{
    WITH_APP(s)
    if (!app->active) { app->active = 1; app_start_autostart(app, 0); }
    DONE(VTP_S_OK);
}
static HRESULT_T h_deactivate(void *s) { WITH_APP(s) stop_all(app); app->active = 0; DONE(VTP_S_OK); }
static HRESULT_T h_start_impl(void *s, const uint16_t *alias, const uint16_t *args, VAppProcessInformation2 *process, int stopFirst)
{
    VAppExecutableInformation *exe;
    CHECK_PTR(alias && process);
    WITH_APP(s)
    if (!(exe = find_exe(app, alias))) DONE(VTP_E_NOT_FOUND);
    if (stopFirst) stop_all(app);
    *process = *start_process(app, exe, args);
    DONE(VTP_S_OK);
}
static HRESULT_T h_start(void *s, const uint16_t *a, const uint16_t *g, VAppProcessInformation2 *p) { return h_start_impl(s, a, g, p, 0); }
static HRESULT_T h_stop_start(void *s, const uint16_t *a, const uint16_t *g, VAppProcessInformation2 *p) { return h_start_impl(s, a, g, p, 1); }
static HRESULT_T h_stop(void *s) { WITH_APP(s) stop_all(app); DONE(VTP_S_OK); }
static HRESULT_T h_get_options(void *s, const uint16_t *alias, VAppExecutableStartConfiguration *config)
{
    VAppExecutableInformation *exe;
    CHECK_PTR(alias && config);
    WITH_APP(s)
    if (!(exe = find_exe(app, alias))) DONE(VTP_E_NOT_FOUND);
    *config = exe->StartOptions;
    DONE(VTP_S_OK);
}
static HRESULT_T h_set_options(void *s, const uint16_t *alias, const VAppExecutableStartConfiguration *config)
{
    VAppExecutableInformation *exe;
    CHECK_PTR(alias && config);
    if (config->AutoStartMode < VAutoStart_Manual || config->AutoStartMode > VAutoStart_Active) return VTP_E_INVALIDARG;
    WITH_APP(s)
    if (!(exe = find_exe(app, alias))) DONE(VTP_E_NOT_FOUND);
    exe->StartOptions = *config;
    exe->StartOptions.CmdLineArgs[255] = 0;
    DONE(VTP_S_OK);
}

static HRESULT_T uninstall_run(VtpJob *job)
{
    VtpApp *app;
    job_report(job, 0);
    dev_lock();
    if ((app = dev_find_app(job->data))) { stop_all(app); memset(app, 0, sizeof *app); }
    dev_unlock();
    if (!app) return VTP_E_NOT_FOUND;
    job_report(job, 50);
    return VTP_S_OK;
}
static HRESULT_T h_uninstall(void *s, IProgressNotificationHandler *handler)
{
    uint16_t *id;
    CHECK_PTR(handler);
    {
        WITH_APP(s)
        (void)app;
        dev_unlock();
    }
    if (!(id = malloc(sizeof ((VtpAppHandle *)s)->id))) return VTP_E_OUTOFMEMORY;
    memcpy(id, ((VtpAppHandle *)s)->id, sizeof ((VtpAppHandle *)s)->id);
    return job_start(handler, uninstall_run, id, free);
}

static const IVtpApplicationVtbl kAppVtbl = { FN(obj_addref), FN(obj_release),
    FN(h_id), FN(h_name), FN(h_version), FN(h_hidden), FN(h_active), FN(h_exclusive), FN(h_partition), FN(h_plugin),
    FN(h_regs), FN(h_procs), FN(h_exes), FN(h_activate), FN(h_deactivate), FN(h_start), FN(h_stop), FN(h_stop_start),
    FN(h_get_options), FN(h_set_options), FN(h_uninstall) };

IVtpApplication *app_handle_new(const uint16_t *id)
{
    VtpAppHandle *h = obj_new(sizeof *h, &kAppVtbl, NULL);
    if (h) w_copy(h->id, 128, id);
    return (IVtpApplication *)h;
}

/* ================================================================ IVtpApplicationSetupInfo */
void setup_destroy(void *self)
{
    VtpSetup *s = self;
    for (int i = 0; i < s->sourceCount; i++) free(s->sources[i]);
}
static HRESULT_T set_text(uint16_t *field, size_t capacity, const uint16_t *value)
{
    CHECK_PTR(value);
    w_copy(field, capacity, value);
    return VTP_S_OK;
}
static HRESULT_T s_id(VtpSetup *s, const uint16_t *v) { return set_text(s->app.id, 128, v); }
static HRESULT_T s_name(VtpSetup *s, const uint16_t *v) { return set_text(s->app.name, 128, v); }
static HRESULT_T s_folder(VtpSetup *s, const uint16_t *v) { return set_text(s->app.folder, 256, v); }
static HRESULT_T s_plugin(VtpSetup *s, const uint16_t *v) { return set_text(s->app.plugin, 128, v); }
static HRESULT_T s_post_install(VtpSetup *s, const uint16_t *v) { return set_text(s->app.postInstall, 256, v); }
static HRESULT_T s_partition(VtpSetup *s, int32_t partition)
{
    if (partition < VPartition_All || partition > VPartition_Removable) return VTP_E_INVALIDARG;
    s->app.partition = partition;
    return VTP_S_OK;
}
static HRESULT_T s_version(VtpSetup *s, const VVersionInfo *version)
{
    CHECK_PTR(version);
    s->app.version = *version;
    s->app.hasVersion = 1;
    return VTP_S_OK;
}
static HRESULT_T s_exe(VtpSetup *s, const VAppExecutableInformation *exe)
{
    VAppExecutableInformation *slot;
    CHECK_PTR(exe);
    if (!exe->Alias[0] || exe->StartOptions.AutoStartMode < VAutoStart_Manual || exe->StartOptions.AutoStartMode > VAutoStart_Active)
        return VTP_E_INVALIDARG;
    if (!(slot = find_exe(&s->app, exe->Alias))) {
        if (s->app.exeCount == VTP_MAX_EXES) return VTP_E_OUTOFMEMORY;
        slot = &s->app.exes[s->app.exeCount++];
    }
    *slot = *exe;
    slot->Alias[254] = slot->ExecPath[254] = slot->StartOptions.CmdLineArgs[255] = 0;
    return VTP_S_OK;
}
static HRESULT_T s_registry(VtpSetup *s, const VRegistryValue *value)
{
    CHECK_PTR(value);
    if (!value->Name[0] && !value->Key[0]) return VTP_E_INVALIDARG;
    if (s->app.regCount == VTP_MAX_REGS) return VTP_E_OUTOFMEMORY;
    s->app.regs[s->app.regCount++] = *value;
    return VTP_S_OK;
}
static HRESULT_T s_exclusive(VtpSetup *s) { s->app.exclusive = 1; return VTP_S_OK; }
static HRESULT_T s_folder_extra(VtpSetup *s, const uint16_t *path, int32_t writeFilterExclusion)
{
    (void)s; (void)writeFilterExclusion;
    CHECK_PTR(path);
    return w_len(path) ? VTP_S_OK : VTP_E_INVALIDARG;
}
static HRESULT_T s_source(VtpSetup *s, const uint16_t *sourcePath, const uint16_t *relativeTarget)
{
    CHECK_PTR(sourcePath && relativeTarget);
    if (!w_len(sourcePath)) return VTP_E_INVALIDARG;
    if (s->sourceCount == VTP_MAX_SOURCES) return VTP_E_OUTOFMEMORY;
    s->sources[s->sourceCount++] = w_to_utf8(sourcePath);
    return VTP_S_OK;
}
const IVtpApplicationSetupInfoVtbl kSetupVtbl = { FN(obj_addref), FN(obj_release),
    FN(s_id), FN(s_name), FN(s_partition), FN(s_folder), FN(s_version), FN(s_exe), FN(s_plugin), FN(s_registry),
    FN(s_exclusive), FN(s_folder_extra), FN(s_post_install), FN(s_source) };

/* ================================================================ install: the application is built from the setup info */
static void setup_copy_free(void *data) { setup_destroy(data); free(data); }
static HRESULT_T install_run(VtpJob *job)
{
    VtpSetup *setup = job->data;
    VtpApp *slot;
    int64_t bytes = 0;
    struct stat st;
    job_report(job, 0);
    for (int i = 0; i < setup->sourceCount; i++) {   /* the package's files are "copied" to the device */
        if (stat(setup->sources[i], &st) != 0) return VTP_HRESULT_FROM_ERRNO(errno);
        bytes += st.st_size;
        job_report(job, (uint16_t)(10 + 80 * (i + 1) / setup->sourceCount));
    }
    dev_lock();
    if ((slot = dev_find_app(setup->app.id))) { stop_all(slot); setup->app.active = slot->active; }
    for (int i = 0; i < VTP_MAX_APPS && !slot; i++) if (!g_device.apps[i].used) slot = &g_device.apps[i];
    if (slot) {
        *slot = setup->app;
        slot->used = 1;
        slot->installedBytes = bytes;
        if (slot->active) app_start_autostart(slot, 0);
    }
    dev_unlock();
    return slot ? VTP_S_OK : VTP_E_OUTOFMEMORY;
}
HRESULT_T app_install(IVtpApplicationSetupInfo *setupInfo, IProgressNotificationHandler *handler)
{
    VtpSetup *setup = (VtpSetup *)setupInfo, *copy;
    CHECK_PTR(handler);
    if (!obj_is(setup, &kSetupVtbl) || !setup->app.id[0]) return VTP_E_INVALIDARG;
    if (!(copy = malloc(sizeof *copy))) return VTP_E_OUTOFMEMORY;
    *copy = *setup;   /* later changes to the setup info do not touch this install */
    for (int i = 0; i < copy->sourceCount; i++) copy->sources[i] = strdup(setup->sources[i]);
    return job_start(handler, install_run, copy, setup_copy_free);
}
