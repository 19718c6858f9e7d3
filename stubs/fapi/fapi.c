/* Stand-in for fapi.dll, the fingerprint sensor library that Beldator.ElraTor's Fapi64 calls (Mono loads it
 * as libfapi.so from the program's folder). It is not a sensor driver: there is one sensor, device 1, and the
 * finger lying on it is the text in the environment variable FAPI_STANDIN_FINGER (unset or empty: no finger).
 * A capture reports to the caller's callback once, then the template is a 64-bit FNV-1a hash of that text, so
 * the same finger matches itself and nothing else. Archives are text files, one "ID template" line per user,
 * written at each change; passwords, matcher engines and security levels are taken and not used.
 * Only the device, archive, user list, enrol, verify, identify and error-text calls are exported. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define FAPI_OK 0
#define FAPI_E_ARCHIVE_NO_MORE_ENTRIES 711200 /* the value Fapi64.EnumUsers waits for */
/* Codes of this stand-in (799xxx), explained by FAPIGetErrorText. */
#define SI_E_PARAM 799001
#define SI_E_FILE 799002
#define SI_E_READONLY 799003
#define SI_E_NO_DEVICE 799004
#define SI_E_NO_MORE_DEVICES 799005
#define SI_E_NO_FINGER 799006
#define SI_E_CANCELLED 799007
#define SI_E_USER_EXISTS 799008
#define SI_E_NO_USER 799009

#define ID_SIZE 9 /* 8 characters and NUL, as FapiUserData.ID */

enum { NEW_IMAGE = 0, ENROLLMENT_LAST_IMAGE = 5 };          /* FapiCallbackReason */
enum { MESSAGE_PROVIDED = 4 };                              /* FapiCallbackParameterBitmask */
enum { CONTINUE = 0, CANCEL = 1 };                          /* FapiCallbackResponse */
enum { MSG_OK = 1, MSG_NO_FINGER = 3 };                     /* FapiCallbackMessage */
enum { READ = 0, WRITE = 1, APPEND = 2, READ_CACHED = 3, WRITE_CACHED = 4, APPEND_CACHED = 5 }; /* FapiOpenMode */

typedef int (*universal_callback)(int reason, int provided, int *response, void *rawData, int quality, int message);

typedef struct { void *handle; } fapi_handle;               /* FapiDevice, FapiArchive */
typedef struct { char ID[ID_SIZE]; } fapi_user_data;        /* FapiUserData */

typedef struct {
    char *path;
    int writable, count;
    char (*ids)[ID_SIZE];
    uint64_t *templates;
} archive;

static uint64_t fnv1a(const char *s)
{
    uint64_t h = 1469598103934665603ULL;
    for (; *s; s++)
        h = (h ^ (unsigned char)*s) * 1099511628211ULL;
    return h;
}

static int capture(universal_callback cb, int reason, uint64_t *template_out)
{
    const char *finger = getenv("FAPI_STANDIN_FINGER");
    int present = finger && *finger, response = CONTINUE;
    if (cb)
        cb(reason, MESSAGE_PROVIDED, &response, NULL, 0, present ? MSG_OK : MSG_NO_FINGER);
    if (response == CANCEL)
        return SI_E_CANCELLED;
    if (!present)
        return SI_E_NO_FINGER;
    *template_out = fnv1a(finger);
    return FAPI_OK;
}

static int find(archive *a, const char *id)
{
    int i;
    for (i = 0; i < a->count; i++)
        if (strncmp(a->ids[i], id, ID_SIZE) == 0)
            return i;
    return -1;
}

static void add(archive *a, const char *id, uint64_t t)
{
    a->ids = realloc(a->ids, (a->count + 1) * sizeof *a->ids);
    a->templates = realloc(a->templates, (a->count + 1) * sizeof *a->templates);
    strncpy(a->ids[a->count], id, ID_SIZE - 1);
    a->ids[a->count][ID_SIZE - 1] = 0;
    a->templates[a->count++] = t;
}

static int save(archive *a)
{
    int i;
    FILE *f = fopen(a->path, "w");
    if (!f)
        return SI_E_FILE;
    for (i = 0; i < a->count; i++)
        fprintf(f, "%s %016llx\n", a->ids[i], (unsigned long long)a->templates[i]);
    return fclose(f) == 0 ? FAPI_OK : SI_E_FILE;
}

int FAPIGetErrorText(int code, char *text)
{
    const char *s;
    switch (code) {
    case FAPI_OK: s = "OK"; break;
    case FAPI_E_ARCHIVE_NO_MORE_ENTRIES: s = "No more entries in the archive"; break;
    case SI_E_PARAM: s = "Invalid parameter"; break;
    case SI_E_FILE: s = "The archive file cannot be read or written"; break;
    case SI_E_READONLY: s = "The archive is opened for reading only"; break;
    case SI_E_NO_DEVICE: s = "No such device"; break;
    case SI_E_NO_MORE_DEVICES: s = "No more devices"; break;
    case SI_E_NO_FINGER: s = "No finger on the sensor"; break;
    case SI_E_CANCELLED: s = "Cancelled by the callback"; break;
    case SI_E_USER_EXISTS: s = "The ID is already in the archive"; break;
    case SI_E_NO_USER: s = "The ID is not in the archive"; break;
    default: return SI_E_PARAM;
    }
    snprintf(text, 256, "%s", s);
    return FAPI_OK;
}

int FAPIEnumDevices(void **iterator, uint32_t *deviceID, void *usbDeviceDescriptor)
{
    if (*iterator)
        return SI_E_NO_MORE_DEVICES;
    *iterator = (void *)1;
    *deviceID = 1;
    return FAPI_OK;
}

int FAPIAcquireDeviceEx(uint32_t deviceID, fapi_handle *device)
{
    if (deviceID != 1)
        return SI_E_NO_DEVICE;
    device->handle = (void *)1;
    return FAPI_OK;
}

int FAPIReleaseDevice(fapi_handle *device)
{
    if (!device->handle)
        return SI_E_NO_DEVICE;
    device->handle = NULL;
    return FAPI_OK;
}

int FAPIAcquireArchiveEx(const char *name, int mode, void *password, fapi_handle *out)
{
    char id[64];
    unsigned long long t;
    FILE *f;
    archive *a;
    if (!name || !*name)
        return SI_E_PARAM;
    a = calloc(1, sizeof *a);
    a->path = strdup(name);
    a->writable = mode != READ && mode != READ_CACHED;
    if (mode != WRITE && mode != WRITE_CACHED) {
        if ((f = fopen(name, "r")) != NULL) {
            while (fscanf(f, "%63s %llx", id, &t) == 2)
                add(a, id, t);
            fclose(f);
        } else if (!a->writable) {
            free(a->path);
            free(a);
            return SI_E_FILE;
        }
    }
    if (a->writable && save(a) != FAPI_OK) {
        free(a->path);
        free(a);
        return SI_E_FILE;
    }
    out->handle = a;
    return FAPI_OK;
}

int FAPIReleaseArchive(fapi_handle *handle)
{
    archive *a = handle->handle;
    if (!a)
        return SI_E_PARAM;
    free(a->path);
    free(a->ids);
    free(a->templates);
    free(a);
    handle->handle = NULL;
    return FAPI_OK;
}

int FAPIEnumUsers(fapi_handle *handle, fapi_user_data *user, void **iterator)
{
    archive *a = handle->handle;
    intptr_t i = (intptr_t)*iterator;
    if (!a)
        return SI_E_PARAM;
    if (i >= a->count)
        return FAPI_E_ARCHIVE_NO_MORE_ENTRIES;
    memcpy(user->ID, a->ids[i], ID_SIZE);
    *iterator = (void *)(i + 1);
    return FAPI_OK;
}

int FAPIGetUserData(fapi_handle *handle, const char *id, fapi_user_data *user)
{
    archive *a = handle->handle;
    int i = a ? find(a, id) : -1;
    if (i < 0)
        return a ? SI_E_NO_USER : SI_E_PARAM;
    memcpy(user->ID, a->ids[i], ID_SIZE);
    return FAPI_OK;
}

int FAPIDeleteUser(fapi_handle *handle, const char *id)
{
    archive *a = handle->handle;
    int i = a ? find(a, id) : -1;
    if (!a)
        return SI_E_PARAM;
    if (!a->writable)
        return SI_E_READONLY;
    if (i < 0)
        return SI_E_NO_USER;
    a->count--;
    memmove(a->ids + i, a->ids + i + 1, (a->count - i) * sizeof *a->ids);
    memmove(a->templates + i, a->templates + i + 1, (a->count - i) * sizeof *a->templates);
    return save(a);
}

int FAPIEnrollmentEx(fapi_handle *device, int captureMode, fapi_handle *handle, fapi_user_data *user,
                     int timeout, universal_callback cb)
{
    archive *a = handle->handle;
    uint64_t t;
    int ret;
    if (!device->handle)
        return SI_E_NO_DEVICE;
    if (!a || !user->ID[0])
        return SI_E_PARAM;
    if (!a->writable)
        return SI_E_READONLY;
    if (find(a, user->ID) >= 0)
        return SI_E_USER_EXISTS;
    if ((ret = capture(cb, ENROLLMENT_LAST_IMAGE, &t)) != FAPI_OK)
        return ret;
    add(a, user->ID, t);
    return save(a);
}

int FAPILiveVerifyEx(fapi_handle *device, fapi_handle *handle, const char *id, int timeout, universal_callback cb,
                     int matcherEngine, int securityLevel, int *result)
{
    archive *a = handle->handle;
    uint64_t t;
    int i, ret;
    if (!device->handle)
        return SI_E_NO_DEVICE;
    if (!a)
        return SI_E_PARAM;
    if ((i = find(a, id)) < 0)
        return SI_E_NO_USER;
    if ((ret = capture(cb, NEW_IMAGE, &t)) != FAPI_OK)
        return ret;
    *result = a->templates[i] == t ? 0 : 1; /* FapiResult KNOWN / UNKNOWN */
    return FAPI_OK;
}

int FAPILiveIdentifyEx(fapi_handle *device, fapi_handle *handle, int timeout, universal_callback cb,
                       int matcherEngine, int securityLevel, char *id, int *result)
{
    archive *a = handle->handle;
    uint64_t t;
    int i, ret;
    if (!device->handle)
        return SI_E_NO_DEVICE;
    if (!a)
        return SI_E_PARAM;
    if ((ret = capture(cb, NEW_IMAGE, &t)) != FAPI_OK)
        return ret;
    id[0] = 0;
    *result = 1;
    for (i = 0; i < a->count; i++)
        if (a->templates[i] == t) {
            memcpy(id, a->ids[i], ID_SIZE);
            *result = 0;
            break;
        }
    return FAPI_OK;
}
