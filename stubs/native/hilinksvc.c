/*
 * Stand-in for the link-service SDK (PcHilinkSvc.dll). The account's devices and the connect
 * information it hands out come from the stand-in configuration (standin.h):
 *   devices          JSON array of the account's devices {productType, productid, productName,
 *                    deviceSN, deviceid, deviceName (base64 of UTF-8), deviceStatus, role,
 *                    memberGroupStatus, homeType}; missing or empty: none
 *   connect.devId    the device it can connect to, at connect.httpUrl, connect.httpsUrl,
 *                    connect.dataHttpUrl, connect.dataHttpsUrl (the device stand-in on
 *                    127.0.0.1), with connect.session, connect.token, connect.dataSession,
 *                    connect.dataToken, connect.user, connect.safeMode
 * Results come through the callbacks, on the stand-in's own threads. It has no device events to
 * deliver, so RegisterHdcEvtCallback only accepts the registration.
 */
#include <pthread.h>
#include <stdint.h>
#include "standin.h"

#define OK 0
#define FAIL (-1)
#define NO_CONNECT_INFO 1

typedef int (*hdcs_callback)(const char *json);
typedef int (*hdc_event_callback)(const char *notifyType, const char *sid, const char *msgr);

typedef struct {
    char faultNumber[32];
    char faultType[12];
    char diagnoseTag[16];
    char diagnoseMac[20];
    char crashAction[20];
    char deviceId[128];
    int logReportType;
} HdcUploadLogInfo;

typedef struct {
    void *callback;
    char devId[128];
} Request;

static int started;

static void start(void *(*run)(void *), void *callback, const char *devId)
{
    Request *request = calloc(1, sizeof *request);
    pthread_t thread;
    request->callback = callback;
    if (devId)
        strncpy(request->devId, devId, sizeof request->devId - 1);
    if (pthread_create(&thread, NULL, run, request) == 0)
        pthread_detach(thread);
    else
        free(request);
}

/* appends "name":"value" with the value from key, JSON-escaped */
static size_t add_string(char *out, size_t at, size_t size, const char *name, const char *key)
{
    char value[1024];
    standin_get(key, value, sizeof value);
    at += (size_t)snprintf(out + at, size - at, "\"%s\":\"", name);
    for (const char *c = value; *c && at + 3 < size; c++) {
        if (*c == '"' || *c == '\\')
            out[at++] = '\\';
        out[at++] = *c;
    }
    at += (size_t)snprintf(out + at, size - at, "\",");
    return at;
}

static void *list_devices(void *arg)
{
    Request *request = arg;
    char *devices = malloc(STANDIN_LINE);
    standin_get("devices", devices, STANDIN_LINE);
    ((hdcs_callback)request->callback)(devices[0] ? devices : "null");
    free(devices);
    free(request);
    return NULL;
}

static void *connect_info(void *arg)
{
    Request *request = arg;
    char devId[128], safeMode[16], matchId[33] = { 0 };
    char json[8192], hex[sizeof json * 2 + 1];
    size_t at;
    standin_get("connect.devId", devId, sizeof devId);
    if (devId[0] && strcmp(devId, request->devId) == 0) {
        unsigned char random[16] = { 0 };
        FILE *f = fopen("/dev/urandom", "rb");
        if (f) {
            if (fread(random, 1, sizeof random, f) != sizeof random)
                memset(random, 0, sizeof random);
            fclose(f);
        }
        for (int i = 0; i < 16; i++)
            sprintf(matchId + i * 2, "%02x", random[i]);
        standin_get("connect.safeMode", safeMode, sizeof safeMode);
        at = (size_t)snprintf(json, sizeof json, "{\"code\":0,\"matchId\":\"%s\",\"keyId\":\"\",\"algorithm\":\"\",\"chain\":\"\",\"curve\":\"\",\"encrypted\":{\"devId\":\"%s\",", matchId, devId);
        at = add_string(json, at, sizeof json, "http_url", "connect.httpUrl");
        at = add_string(json, at, sizeof json, "https_url", "connect.httpsUrl");
        at = add_string(json, at, sizeof json, "httpUrlData", "connect.dataHttpUrl");
        at = add_string(json, at, sizeof json, "httpsUrlData", "connect.dataHttpsUrl");
        at = add_string(json, at, sizeof json, "session", "connect.session");
        at = add_string(json, at, sizeof json, "token", "connect.token");
        at = add_string(json, at, sizeof json, "session_data", "connect.dataSession");
        at = add_string(json, at, sizeof json, "token_data", "connect.dataToken");
        at = add_string(json, at, sizeof json, "user", "connect.user");
        snprintf(json + at, sizeof json - at, "\"tunlId\":\"\",\"status\":0,\"safeMode\":%d,\"diskCode\":0,\"RepairMode\":0,\"sysCode\":0}}", atoi(safeMode));
    } else {
        snprintf(json, sizeof json, "{\"code\":%d,\"matchId\":\"\"}", NO_CONNECT_INFO);
    }
    for (size_t i = 0; json[i]; i++)
        sprintf(hex + i * 2, "%02x", (unsigned char)json[i]);
    ((hdc_event_callback)request->callback)("", "startService", hex);
    free(request);
    return NULL;
}

int PcHilinkSvcStart(void)
{
    if (!standin_config_exists())
        return FAIL;
    started = 1;
    return OK;
}

int PcHilinkSvcStop(void)
{
    started = 0;
    return OK;
}

int GetLoginAccountHdcsWithCallback(hdcs_callback callback)
{
    if (!started)
        return FAIL;
    start(list_devices, (void *)callback, NULL);
    return OK;
}

int GetHdcConnectInfoByCallback(const char *devId, hdc_event_callback callback)
{
    if (!started)
        return FAIL;
    start(connect_info, (void *)callback, devId);
    return OK;
}

int RegisterHdcEvtCallback(const char *notifyType, const char *serviceId, hdc_event_callback callback)
{
    (void)notifyType;
    return serviceId && callback ? OK : FAIL;
}

int TriggerHdcUploadLog(HdcUploadLogInfo *info)
{
    char devId[128];
    standin_get("connect.devId", devId, sizeof devId);
    return started && info && devId[0] && strcmp(devId, info->deviceId) == 0 ? OK : FAIL;
}
