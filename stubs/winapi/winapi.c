/*
 * winapi.c - stand-in for the Windows calls BarcodePrinter_API makes through P/Invoke:
 * kernel32 CreateFile/GetLastError and the setupapi SetupDi* device enumeration calls,
 * so the serial, parallel and USB jobs run under Mono on Linux.
 *
 * Build: gcc -shared -fPIC -O2 -o libwinapi.so winapi.c -ldl
 * Mono finds it through BarcodePrinter_API.dll.config (dllmap kernel32.dll/setupapi.dll).
 *
 * Devices come from WINAPI_STUB_DIR/devices.txt (default: the current directory), one a line:
 *   <class or interface GUID>|<device path>|<service>|<hardware IDs split by ;>|<friendly name>
 * A "printer" opened by CreateFile is the file WINAPI_STUB_DIR/<sanitized name>.
 *
 * Errors: Mono reads errno right after a SetLastError=true call as the Win32 error, so every
 * call stores its Win32 code both in errno and in a thread-local that GetLastError returns.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_HANDLE      6
#define ERROR_NOT_ENOUGH_MEMORY   8
#define ERROR_INVALID_DATA        13
#define ERROR_INVALID_PARAMETER   87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS       259
#define ERROR_NOT_FOUND           1168

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID guid; uint32_t flags; uintptr_t reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; GUID guid; uint32_t devInst; uintptr_t reserved; } SP_DEVINFO_DATA;
typedef struct { GUID fmtid; uint32_t pid; } DEVPROPKEY;

enum { F_GUID, F_PATH, F_SERVICE, F_HWIDS, F_NAME, NFIELDS };
typedef struct { char *field[NFIELDS]; } Device;
typedef struct { GUID guid; int count; Device *dev; } DeviceSet;

/* ---- last error ---------------------------------------------------------------------- */

static __thread uint32_t last_error;

static int fail(uint32_t code) { last_error = code; errno = (int)code; return 0; }
static int ok(void) { last_error = 0; errno = 0; return 1; }

uint32_t GetLastError(void)
{
    errno = (int)last_error;    /* Mono re-reads errno after this call too: keep it unchanged */
    return last_error;
}

/* ---- helpers ------------------------------------------------------------------------- */

static const char *stub_dir(void)
{
    const char *d = getenv("WINAPI_STUB_DIR");
    return d && *d ? d : ".";
}

static void guid_to_text(const GUID *g, char out[37])
{
    snprintf(out, 37, "%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x",
             g->d1, g->d2, g->d3, g->d4[0], g->d4[1], g->d4[2], g->d4[3],
             g->d4[4], g->d4[5], g->d4[6], g->d4[7]);
}

/* Compare a GUID from the file ("{...}" or bare) with the text form of a binary GUID. */
static int guid_matches(const char *text, const char *want)
{
    size_t n = strlen(text);
    if (n >= 2 && text[0] == '{' && text[n - 1] == '}') { text++; n -= 2; }
    return n == strlen(want) && strncasecmp(text, want, n) == 0;
}

/* UTF-8 -> UTF-16LE bytes. Returns the number of 16-bit units; out may be NULL (count only). */
static size_t to_utf16(const char *s, uint8_t *out)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more && (*p & 0xC0) == 0x80; more--) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {     /* surrogate pair */
            c -= 0x10000;
            if (out) { out[2*n] = (uint8_t)(0xD800 + (c >> 10)); out[2*n+1] = (uint8_t)((0xD800 + (c >> 10)) >> 8); }
            n++;
            c = 0xDC00 + (c & 0x3FF);
        }
        if (out) { out[2*n] = (uint8_t)c; out[2*n+1] = (uint8_t)(c >> 8); }
        n++;
    }
    return n;
}

static Device *find_device(DeviceSet *set, uintptr_t index)
{
    return set && index < (uintptr_t)set->count ? &set->dev[index] : NULL;
}

/* ---- device sets ----------------------------------------------------------------------- */

void *SetupDiGetClassDevsW(const GUID *classGuid, const uint16_t *enumerator, void *hwnd, uint32_t flags)
{
    (void)enumerator; (void)hwnd; (void)flags;
    DeviceSet *set = calloc(1, sizeof *set);
    if (!set) { fail(ERROR_NOT_ENOUGH_MEMORY); return (void *)(intptr_t)-1; }
    set->guid = *classGuid;

    char want[37], path[4096], line[4096];
    guid_to_text(classGuid, want);
    snprintf(path, sizeof path, "%s/devices.txt", stub_dir());
    FILE *f = fopen(path, "r");
    while (f && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        Device d = { { 0 } };
        char *p = line;
        for (int i = 0; i < NFIELDS; i++) {     /* split on '|'; missing fields are empty */
            d.field[i] = p;
            p += strcspn(p, "|");
            if (*p) *p++ = 0;
        }
        if (!guid_matches(d.field[F_GUID], want)) continue;
        Device *grown = realloc(set->dev, (set->count + 1) * sizeof *grown);
        if (!grown) break;
        set->dev = grown;
        for (int i = 0; i < NFIELDS; i++) d.field[i] = strdup(d.field[i]);
        set->dev[set->count++] = d;
    }
    if (f) fclose(f);
    ok();
    return set;
}

int SetupDiDestroyDeviceInfoList(void *handle)
{
    DeviceSet *set = handle;
    if (!set) return fail(ERROR_INVALID_HANDLE);
    for (int i = 0; i < set->count; i++)
        for (int j = 0; j < NFIELDS; j++) free(set->dev[i].field[j]);
    free(set->dev);
    free(set);
    return ok();
}

static void fill_devinfo(DeviceSet *set, uint32_t index, SP_DEVINFO_DATA *data)
{
    data->guid = set->guid;
    data->devInst = index;
    data->reserved = index;
}

int SetupDiEnumDeviceInfo(void *handle, uint32_t index, SP_DEVINFO_DATA *data)
{
    DeviceSet *set = handle;
    if (!set || !data) return fail(ERROR_INVALID_PARAMETER);
    if (index >= (uint32_t)set->count) return fail(ERROR_NO_MORE_ITEMS);
    fill_devinfo(set, index, data);
    return ok();
}

int SetupDiEnumDeviceInterfaces(void *handle, SP_DEVINFO_DATA *devInfo, const GUID *interfaceGuid,
                                uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    (void)devInfo;
    DeviceSet *set = handle;
    if (!set || !data || !interfaceGuid) return fail(ERROR_INVALID_PARAMETER);
    if (index >= (uint32_t)set->count) return fail(ERROR_NO_MORE_ITEMS);
    data->guid = *interfaceGuid;
    data->flags = 1;            /* SPINT_ACTIVE */
    data->reserved = index;
    return ok();
}

/* Detail buffer: { DWORD cbSize; WCHAR DevicePath[]; } - the path starts at offset 4. */
int SetupDiGetDeviceInterfaceDetailW(void *handle, SP_DEVICE_INTERFACE_DATA *iface, uint8_t *detail,
                                     uint32_t detailSize, uint32_t *requiredSize, SP_DEVINFO_DATA *devInfo)
{
    DeviceSet *set = handle;
    Device *d = iface ? find_device(set, iface->reserved) : NULL;
    if (!d) return fail(ERROR_INVALID_PARAMETER);

    uint32_t need = 4 + 2 * (uint32_t)(to_utf16(d->field[F_PATH], NULL) + 1);
    if (requiredSize) *requiredSize = need;
    if (!detail || detailSize < need) return fail(ERROR_INSUFFICIENT_BUFFER);

    size_t n = to_utf16(d->field[F_PATH], detail + 4);
    detail[4 + 2*n] = detail[5 + 2*n] = 0;
    if (devInfo) fill_devinfo(set, (uint32_t)iface->reserved, devInfo);
    return ok();
}

#define SPDRP_HARDWAREID   0x1
#define SPDRP_SERVICE      0x4
#define SPDRP_FRIENDLYNAME 0xC
#define REG_SZ       1
#define REG_MULTI_SZ 7

int SetupDiGetDeviceRegistryPropertyW(void *handle, SP_DEVINFO_DATA *devInfo, uint32_t property,
                                      uint32_t *regType, uint8_t *buffer, uint32_t size, uint32_t *requiredSize)
{
    Device *d = devInfo ? find_device(handle, devInfo->devInst) : NULL;
    if (!d) return fail(ERROR_INVALID_PARAMETER);

    const char *text;
    uint32_t type = REG_SZ;
    switch (property) {
    case SPDRP_SERVICE:      text = d->field[F_SERVICE]; break;
    case SPDRP_FRIENDLYNAME: text = d->field[F_NAME]; break;
    case SPDRP_HARDWAREID:   text = d->field[F_HWIDS]; type = REG_MULTI_SZ; break;
    default:                 return fail(ERROR_INVALID_DATA);
    }
    if (!*text) return fail(ERROR_INVALID_DATA);

    /* REG_MULTI_SZ: every ';' becomes a NUL, and the list ends with an extra NUL. */
    uint32_t need = 2 * (uint32_t)(to_utf16(text, NULL) + (type == REG_MULTI_SZ ? 2 : 1));
    if (regType) *regType = type;
    if (requiredSize) *requiredSize = need;
    if (!buffer || size < need) return fail(ERROR_INSUFFICIENT_BUFFER);

    size_t n = to_utf16(text, buffer);
    if (type == REG_MULTI_SZ)
        for (size_t i = 0; i < n; i++)
            if (buffer[2*i] == ';' && buffer[2*i+1] == 0) buffer[2*i] = 0;
    memset(buffer + 2*n, 0, need - 2*n);
    return ok();
}

int SetupDiGetDevicePropertyW(void *handle, SP_DEVINFO_DATA *devInfo, DEVPROPKEY key, uint32_t *propType,
                              uint8_t *buffer, uint32_t size, uint32_t *requiredSize, uint32_t flags)
{
    (void)handle; (void)devInfo; (void)key; (void)propType; (void)buffer; (void)size; (void)flags;
    if (requiredSize) *requiredSize = 0;
    return fail(ERROR_NOT_FOUND);
}

/* ---- CreateFile through Mono's own file layer ---------------------------------------- */
/*
 * Mono's FileStream only accepts handles made by Mono's file layer, so the file is opened by
 * invoking the managed System.IO.MonoIO.Open(string, FileMode, FileAccess, FileShare,
 * FileOptions, out MonoIOError) through the embedding API exported by the mono executable.
 */
#define MONO_TYPE_STRING 0x0e
static void *mono_fn(const char *name) { return dlsym(RTLD_DEFAULT, name); }

static void *monoio_open_method(void)
{
    static void *method;
    if (method) return method;
    if (!mono_fn("mono_runtime_invoke")) return NULL;     /* not running inside mono */
    void *image = ((void *(*)(void))mono_fn("mono_get_corlib"))();
    void *klass = ((void *(*)(void *, const char *, const char *))mono_fn("mono_class_from_name"))(image, "System.IO", "MonoIO");
    void *(*get_methods)(void *, void **) = mono_fn("mono_class_get_methods");
    const char *(*method_name)(void *) = mono_fn("mono_method_get_name");
    void *(*signature)(void *) = mono_fn("mono_method_signature");
    void *(*get_params)(void *, void **) = mono_fn("mono_signature_get_params");
    int (*type_of)(void *) = mono_fn("mono_type_get_type");

    void *iter = NULL, *m;
    while (klass && (m = get_methods(klass, &iter))) {
        void *piter = NULL, *first;
        if (strcmp(method_name(m), "Open") == 0 &&
            (first = get_params(signature(m), &piter)) && type_of(first) == MONO_TYPE_STRING)
            return method = m;
    }
    return NULL;
}

#define GENERIC_READ         0x80000000u
#define GENERIC_WRITE        0x40000000u
#define FILE_FLAG_OVERLAPPED 0x40000000u
#define FILE_OPTIONS_ASYNC   0x40000000

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *securityAttributes,
                    uint32_t disposition, uint32_t flags, void *templateFile)
{
    (void)securityAttributes; (void)templateFile;
    char path[4096];
    int len = snprintf(path, sizeof path, "%s/", stub_dir());
    for (const char *c = name; *c && len < (int)sizeof path - 1; c++)
        path[len++] = (isalnum((unsigned char)*c) || *c == '.' || *c == '-' || *c == '_') ? *c : '_';
    path[len] = 0;

    void *method = monoio_open_method();
    if (!method) { fail(ERROR_INVALID_PARAMETER); return -1; }

    int32_t mode = (int32_t)disposition;
    int32_t fileAccess = ((access & GENERIC_READ) ? 1 : 0) | ((access & GENERIC_WRITE) ? 2 : 0);
    int32_t fileShare = (int32_t)(share & 3);
    int32_t options = (flags & FILE_FLAG_OVERLAPPED) ? FILE_OPTIONS_ASYNC : 0;
    int32_t ioError = 0;
    void *str = ((void *(*)(void *, const char *))mono_fn("mono_string_new"))(
        ((void *(*)(void))mono_fn("mono_domain_get"))(), path);
    void *args[] = { str, &mode, &fileAccess, &fileShare, &options, &ioError };
    void *exc = NULL;
    void *result = ((void *(*)(void *, void *, void **, void **))mono_fn("mono_runtime_invoke"))(method, NULL, args, &exc);

    if (exc || !result || ioError) { fail(ioError ? (uint32_t)ioError : ERROR_INVALID_PARAMETER); return -1; }
    intptr_t handle = *(intptr_t *)((void *(*)(void *))mono_fn("mono_object_unbox"))(result);
    if (handle == -1) { fail(ERROR_INVALID_PARAMETER); return -1; }
    ok();
    return handle;
}
