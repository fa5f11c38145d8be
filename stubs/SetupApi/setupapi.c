/* Stand-in for Windows' SetupAPI (setupapi.dll) and the device manager behind it, for the calls
   HardwareHelperLib makes. The devices are the lines of setupapi-devices.txt beside this library:
   "<enabled|disabled> <restarts> <instance id> <description>". Enable, disable and restart
   (DIF_PROPERTYCHANGE) change that file. Built as libsetupapi.so, which Mono loads for
   "setupapi.dll". Errors are reported through errno, which Mono hands out as the last Win32 error. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_PARAMETER 87
#define DIF_PROPERTYCHANGE 0x12
#define MAX_DEVICES 64

typedef struct { int cbSize; unsigned char ClassGuid[16]; unsigned int DevInst; void *Reserved; } SP_DEVINFO_DATA;
typedef struct { int cbSize; unsigned int InstallFunction; unsigned int StateChange; unsigned int Scope; unsigned int HwProfile; } SP_PROPCHANGE_PARAMS;
typedef struct { int enabled; int restarts; char id[260]; char desc[256]; SP_PROPCHANGE_PARAMS params; } device;
typedef struct { int count; device devs[MAX_DEVICES]; } device_set;

static void list_path(char *path, size_t size)
{
    Dl_info info;
    dladdr((void *)list_path, &info);
    snprintf(path, size, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    *(slash ? slash + 1 : path) = 0;
    strncat(path, "setupapi-devices.txt", size - strlen(path) - 1);
}

static device_set *load_devices(void)
{
    char path[4096], line[600], state[16];
    list_path(path, sizeof(path));
    FILE *f = fopen(path, "r");
    if (!f) return NULL;
    device_set *set = calloc(1, sizeof(device_set));
    while (set->count < MAX_DEVICES && fgets(line, sizeof(line), f))
    {
        device *d = &set->devs[set->count];
        if (sscanf(line, "%15s %d %259s %255[^\n]", state, &d->restarts, d->id, d->desc) < 3) continue;
        d->enabled = strcmp(state, "enabled") == 0;
        set->count++;
    }
    fclose(f);
    return set;
}

static int save_devices(device_set *set)
{
    char path[4096];
    list_path(path, sizeof(path));
    FILE *f = fopen(path, "w");
    if (!f) return 0;
    for (int i = 0; i < set->count; i++)
        fprintf(f, "%s %d %s %s\n", set->devs[i].enabled ? "enabled" : "disabled", set->devs[i].restarts, set->devs[i].id, set->devs[i].desc);
    return fclose(f) == 0;
}

/* the device a SP_DEVINFO_DATA names: DevInst is its line number, counted from 1 */
static device *device_of(device_set *set, SP_DEVINFO_DATA *data)
{
    if (!set || !data || data->DevInst < 1 || data->DevInst > (unsigned)set->count) { errno = ERROR_INVALID_PARAMETER; return NULL; }
    return &set->devs[data->DevInst - 1];
}

void *SetupDiGetClassDevs(void *class_guid, intptr_t enumerator, void *parent, unsigned int flags)
{
    device_set *set = load_devices();
    if (!set) return (void *)-1;
    errno = 0;
    return set;
}

int SetupDiEnumDeviceInfo(device_set *set, unsigned int index, SP_DEVINFO_DATA *data)
{
    if (index >= (unsigned)set->count) { errno = ERROR_NO_MORE_ITEMS; return 0; }
    data->DevInst = index + 1;
    errno = 0;
    return 1;
}

int SetupDiGetDeviceRegistryProperty(device_set *set, SP_DEVINFO_DATA *data, unsigned int property, void *type, char *buffer, unsigned int size, void *required)
{
    device *d = device_of(set, data);
    if (!d || property != 0 /* SPDRP_DEVICEDESC */) { errno = ERROR_INVALID_PARAMETER; return 0; }
    snprintf(buffer, size, "%s", d->desc);
    errno = 0;
    return 1;
}

int SetupDiSetClassInstallParams(device_set *set, SP_DEVINFO_DATA *data, SP_PROPCHANGE_PARAMS *params, int size)
{
    device *d = device_of(set, data);
    if (!d || size != sizeof(SP_PROPCHANGE_PARAMS) || params->InstallFunction != DIF_PROPERTYCHANGE) { errno = ERROR_INVALID_PARAMETER; return 0; }
    d->params = *params;
    errno = 0;
    return 1;
}

/* DICS_ENABLE (1), DICS_DISABLE (2) and DICS_PROPCHANGE (3, a restart, which a disabled device refuses) */
int SetupDiCallClassInstaller(unsigned int function, device_set *set, SP_DEVINFO_DATA *data)
{
    device *d = device_of(set, data);
    if (!d || function != DIF_PROPERTYCHANGE || d->params.InstallFunction != DIF_PROPERTYCHANGE) { errno = ERROR_INVALID_PARAMETER; return 0; }
    if (d->params.StateChange == 1) d->enabled = 1;
    else if (d->params.StateChange == 2) d->enabled = 0;
    else if (d->params.StateChange == 3 && d->enabled) d->restarts++;
    else { errno = ERROR_INVALID_PARAMETER; return 0; }
    if (!save_devices(set)) return 0;
    errno = 0;
    return 1;
}

int SetupDiDestroyDeviceInfoList(device_set *set)
{
    free(set);
    errno = 0;
    return 1;
}

int CM_Get_Device_ID(unsigned int devinst, char *buffer, int length, int flags)
{
    device_set *set = load_devices();
    SP_DEVINFO_DATA data = { 0 };
    data.DevInst = devinst;
    device *d = device_of(set, &data);
    if (d) snprintf(buffer, length, "%s", d->id);
    free(set);
    return d ? 0 : 0x0D; /* CR_SUCCESS or CR_NO_SUCH_DEVINST */
}
