/*
 * Stand-in for the app updater SDK (AppUpGradeSDK.dll). GetUpgradeInfo asks the update service
 * (the device stand-in's cloud side, at update.url in the stand-in configuration, see standin.h)
 * GET update/GetAppUpdateVersion?version=<update.version, the installed version> and answers the
 * callback, before it returns, with the hex of {"RtnCode": the service's code, "UpdateAppInfo":
 * {versionName, size, newFeatures, downurl from the offer's updateVersion, updateSize,
 * updateDetails, updatePath}} (no UpdateAppInfo when the service offers nothing), or with false
 * when the service can't be reached. UpgradeDownLoad fetches the package at the URL into the folder
 * (a Windows path with a trailing backslash is taken too) as MemoSpaceSetup.crdownload while it
 * downloads, then under the URL's file name: 0 done, -1 failed. Plain HTTP only.
 */
#include <netdb.h>
#include <stdint.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>
#include "standin.h"

#define OK 0
#define FAIL (-1)
#define PARTIAL_NAME "MemoSpaceSetup.crdownload"

/* 1: true (4-byte BOOL), 0: false */
typedef int (*upgrade_callback)(int result, const char *response);

/*
 * GET of an http:// URL; the body goes to out (a file) or into body (up to size - 1 bytes).
 * Returns the HTTP status, or -1 when the server can't be reached or the reply is cut short.
 */
static int http_get(const char *url, FILE *out, char *body, size_t size)
{
    char host[256], port[8] = "80", request[4096], buffer[8192];
    const char *start = url + 7, *path, *colon;
    struct addrinfo hints = { 0 }, *address = NULL;
    long status = -1, length = -1, received = 0;
    size_t kept = 0, head = 0;
    int fd = -1, inBody = 0;
    if (strncmp(url, "http://", 7) != 0)
        return -1;
    path = strchr(start, '/');
    if (!path)
        path = start + strlen(start);
    colon = memchr(start, ':', (size_t)(path - start));
    snprintf(host, sizeof host, "%.*s", (int)((colon ? colon : path) - start), start);
    if (colon)
        snprintf(port, sizeof port, "%.*s", (int)(path - colon - 1), colon + 1);
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &address) != 0)
        return -1;
    fd = socket(address->ai_family, address->ai_socktype, address->ai_protocol);
    if (fd < 0 || connect(fd, address->ai_addr, address->ai_addrlen) != 0) {
        if (fd >= 0)
            close(fd);
        freeaddrinfo(address);
        return -1;
    }
    freeaddrinfo(address);
    snprintf(request, sizeof request, "GET %s HTTP/1.0\r\nHost: %s:%s\r\nConnection: close\r\n\r\n", path[0] ? path : "/", host, port);
    if (send(fd, request, strlen(request), MSG_NOSIGNAL) < 0) {
        close(fd);
        return -1;
    }
    for (;;) {
        ssize_t n = recv(fd, buffer + head, sizeof buffer - 1 - head, 0);
        if (n <= 0)
            break;
        char *data = buffer;
        size_t len = head + (size_t)n;
        if (!inBody) {
            buffer[len] = '\0';
            char *end = strstr(buffer, "\r\n\r\n");
            if (!end) {
                head = len;
                if (head < sizeof buffer - 1)
                    continue;
                break;
            }
            *end = '\0';
            sscanf(buffer, "HTTP/%*s %ld", &status);
            for (char *line = strstr(buffer, "\r\n"); line; line = strstr(line + 2, "\r\n"))
                if (strncasecmp(line + 2, "Content-Length:", 15) == 0)
                    length = atol(line + 17);
            data = end + 4;
            len -= (size_t)(data - buffer);
            inBody = 1;
            head = 0;
        }
        received += (long)len;
        if (out)
            fwrite(data, 1, len, out);
        else if (kept < size - 1) {
            size_t copy = len < size - 1 - kept ? len : size - 1 - kept;
            memcpy(body + kept, data, copy);
            kept += copy;
        }
    }
    close(fd);
    if (body)
        body[kept] = '\0';
    return inBody && (length < 0 || received == length) ? (int)status : -1;
}

/* the value of "key" in json (string or number, string escapes decoded) into out; 1 when found */
static int json_value(const char *json, const char *key, char *out, size_t size)
{
    char quoted[128];
    size_t at = 0;
    snprintf(quoted, sizeof quoted, "\"%s\"", key);
    const char *p = strstr(json, quoted);
    out[0] = '\0';
    if (!p)
        return 0;
    p += strlen(quoted);
    while (*p == ' ' || *p == ':')
        p++;
    if (*p != '"') {
        while (*p && !strchr(",}] \r\n", *p) && at < size - 1)
            out[at++] = *p++;
        out[at] = '\0';
        return 1;
    }
    for (p++; *p && *p != '"' && at + 4 < size; p++) {
        if (*p != '\\') {
            out[at++] = *p;
            continue;
        }
        p++;
        if (*p == 'u') {
            unsigned int code = (unsigned int)strtoul((char[5]){ p[1], p[2], p[3], p[4], 0 }, NULL, 16);
            p += 4;
            if (code >= 0xD800 && code < 0xDC00 && p[1] == '\\' && p[2] == 'u') {
                code = 0x10000 + ((code - 0xD800) << 10) + ((unsigned int)strtoul((char[5]){ p[3], p[4], p[5], p[6], 0 }, NULL, 16) - 0xDC00);
                p += 6;
            }
            if (code < 0x80) {
                out[at++] = (char)code;
            } else if (code < 0x800) {
                out[at++] = (char)(0xC0 | code >> 6);
                out[at++] = (char)(0x80 | (code & 0x3F));
            } else if (code < 0x10000) {
                out[at++] = (char)(0xE0 | code >> 12);
                out[at++] = (char)(0x80 | ((code >> 6) & 0x3F));
                out[at++] = (char)(0x80 | (code & 0x3F));
            } else {
                out[at++] = (char)(0xF0 | code >> 18);
                out[at++] = (char)(0x80 | ((code >> 12) & 0x3F));
                out[at++] = (char)(0x80 | ((code >> 6) & 0x3F));
                out[at++] = (char)(0x80 | (code & 0x3F));
            }
        } else {
            out[at++] = *p == 'n' ? '\n' : *p == 't' ? '\t' : *p == 'r' ? '\r' : *p == 'b' ? '\b' : *p == 'f' ? '\f' : *p;
        }
    }
    out[at] = '\0';
    return 1;
}

/* appends "name":"value" (JSON-escaped) and a comma */
static size_t add_string(char *out, size_t at, size_t size, const char *name, const char *value)
{
    at += (size_t)snprintf(out + at, size - at, "\"%s\":\"", name);
    for (const unsigned char *c = (const unsigned char *)value; *c && at + 8 < size; c++) {
        if (*c == '"' || *c == '\\')
            at += (size_t)snprintf(out + at, size - at, "\\%c", *c);
        else if (*c < 0x20)
            at += (size_t)snprintf(out + at, size - at, "\\u%04x", *c);
        else
            out[at++] = (char)*c;
    }
    return at + (size_t)snprintf(out + at, size - at, "\",");
}

int GetUpgradeInfo(upgrade_callback callback)
{
    char base[1024], version[64], url[1200], reply[16384], code[16], value[4096];
    char json[16384], hex[sizeof json * 2 + 1];
    size_t at;
    standin_get("update.url", base, sizeof base);
    standin_get("update.version", version, sizeof version);
    snprintf(url, sizeof url, "%s%supdate/GetAppUpdateVersion?version=%s", base, base[0] && base[strlen(base) - 1] == '/' ? "" : "/", version);
    if (!base[0] || http_get(url, NULL, reply, sizeof reply) != 200 || !json_value(reply, "code", code, sizeof code)) {
        callback(0, "");
        return FAIL;
    }
    at = (size_t)snprintf(json, sizeof json, "{\"RtnCode\":%d", atoi(code));
    if (atoi(code) == 0 && json_value(reply, "updateVersion", value, sizeof value)) {
        at += (size_t)snprintf(json + at, sizeof json - at, ",\"UpdateAppInfo\":{");
        at = add_string(json, at, sizeof json, "versionName", value);
        json_value(reply, "updateDetails", value, sizeof value);
        at = add_string(json, at, sizeof json, "newFeatures", value);
        json_value(reply, "updatePath", value, sizeof value);
        at = add_string(json, at, sizeof json, "downurl", value);
        json_value(reply, "updateSize", value, sizeof value);
        at += (size_t)snprintf(json + at, sizeof json - at, "\"size\":%lld}", atoll(value));
    }
    snprintf(json + at, sizeof json - at, "}");
    standin_hex(json, hex);
    callback(1, hex);
    return OK;
}

int UpgradeDownLoad(const char *downloadUrl, const char *path, const char *versionName)
{
    char dir[1024], partial[1200], final[1500];
    const char *name = downloadUrl ? strrchr(downloadUrl, '/') : NULL;
    (void)versionName;
    if (!path || !name || !name[1] || strchr(name, '?'))
        return FAIL;
    snprintf(dir, sizeof dir, "%s", path);
    for (char *c = dir; *c; c++)
        if (*c == '\\')
            *c = '/';
    size_t len = strlen(dir);
    while (len > 1 && dir[len - 1] == '/')
        dir[--len] = '\0';
    mkdir(dir, 0777);
    snprintf(partial, sizeof partial, "%s/%s", dir, PARTIAL_NAME);
    snprintf(final, sizeof final, "%s/%s", dir, name + 1);
    FILE *out = fopen(partial, "wb");
    if (!out)
        return FAIL;
    int status = http_get(downloadUrl, out, NULL, 0);
    fclose(out);
    if (status != 200 || rename(partial, final) != 0) {
        remove(partial);
        return FAIL;
    }
    return OK;
}
