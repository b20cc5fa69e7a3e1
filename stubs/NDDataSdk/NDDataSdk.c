/* Stand-in for the native analytics SDK (libNDDataSdkEx). There is no analytics server here: every
 * call is appended, with its arguments, to NDDataSdk.log in the SDK directory that Init receives
 * (before Init, in this library's own folder). Init succeeds for a non-empty app key. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

static char record_dir[4096];

static void record(const char *format, ...)
{
    char path[4200];
    if (!record_dir[0]) {
        Dl_info info;
        if (dladdr((void *)record, &info) && info.dli_fname) {
            strncpy(record_dir, info.dli_fname, sizeof record_dir - 1);
            char *slash = strrchr(record_dir, '/');
            if (slash) *slash = '\0'; else strcpy(record_dir, ".");
        }
    }
    snprintf(path, sizeof path, "%s/NDDataSdk.log", record_dir);
    FILE *file = fopen(path, "a");
    if (!file) return;
    va_list args;
    va_start(args, format);
    vfprintf(file, format, args);
    va_end(args);
    fputc('\n', file);
    fclose(file);
}

/* The SDK directory arrives as UTF-16; it is kept as UTF-8. */
static void utf16_to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        uint32_t c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | c >> 18; out[n++] = 0x80 | (c >> 12 & 0x3F); out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = '\0';
}

int Init(const uint16_t *sdkDirectory, const char *appKey, const char *appVersion, const char *channel, int envType)
{
    utf16_to_utf8(sdkDirectory, record_dir, sizeof record_dir);
    size_t length = strlen(record_dir);
    if (length > 1 && record_dir[length - 1] == '/') record_dir[length - 1] = '\0';
    int ok = appKey && appKey[0];
    record("Init appKey=%s version=%s channel=%s envType=%d -> %s", appKey, appVersion, channel, envType, ok ? "true" : "false");
    return ok;
}

void Release(void) { record("Release"); }
void Login(int64_t userId, const char *accountId) { record("Login userId=%lld accountId=%s", (long long)userId, accountId); }
void Logout(void) { record("Logout"); }
void AddEvent(const char *eventId) { record("AddEvent eventId=%s", eventId); }
void AddEventAttribute(const char *eventId, const char *attribute) { record("AddEventAttribute eventId=%s attribute=%s", eventId, attribute); }
void SetDebugMode(int isDebugMode) { record("SetDebugMode %s", isDebugMode ? "true" : "false"); }

int AddException(const char *exceptionType, int level, const char *description)
{
    record("AddException type=%s level=%d description=%s", exceptionType, level, description);
    return 1;
}

/* Each map attribute points at a key and a value of 260 characters each. */
static void record_map(const char *call, const char *eventId, char **attributes, int count, const char *value)
{
    char line[8192];
    int n = snprintf(line, sizeof line, "%s eventId=%s", call, eventId);
    for (int i = 0; i < count && n < (int)sizeof line; i++)
        n += snprintf(line + n, sizeof line - n, " %.260s=%.260s", attributes[i], attributes[i] + 260);
    record("%s%s", line, value);
}

void AddEventMap(const char *eventId, char **attributes, int count) { record_map("AddEventMap", eventId, attributes, count, ""); }

void AddEventMapValue(const char *eventId, char **attributes, int count, int value)
{
    char text[32];
    snprintf(text, sizeof text, " value=%d", value);
    record_map("AddEventMapValue", eventId, attributes, count, text);
}
