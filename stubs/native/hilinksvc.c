/*
 * Stand-in for the link-service SDK (PcHilinkSvc.dll). The account's devices and the connect
 * information it hands out come from the stand-in configuration (standin.h):
 *   devices          JSON array of the account's devices {productType, productid, productName,
 *                    deviceSN, deviceid, deviceName (base64 of UTF-8), deviceStatus, role,
 *                    memberGroupStatus, homeType}; missing or empty: none
 *   connect.devId    the device it can connect to, at connect.httpUrl, connect.httpsUrl,
 *                    connect.dataHttpUrl, connect.dataHttpsUrl (the device stand-in on
 *                    127.0.0.1), with connect.session, connect.token, connect.dataSession,
 *                    connect.dataToken, connect.user, connect.safeMode; connect.code, when
 *                    not 0, is the device's refusal instead (8005 powered off, 8011, 8211)
 *   event.<n>        a device event, n = 1, 2, ...: "<serviceId> <JSON message>"; while the
 *                    service runs, each distinct event is delivered once, hex-encoded, to the
 *                    callback registered for serviceId (with its notifyType), when there is one.
 *                    The app reads {"devId", "services":[{"sid", "data"}]} for fileChange,
 *                    diskChange, repairModeSwitch, format and restore, and {"devId", "status", ...}
 *                    for deviceStatus, deviceDeleted and the home device/member removals
 * Results and events come through the callbacks, on the stand-in's own threads.
 */
#include <pthread.h>
#include <stdint.h>
#include <unistd.h>
#include "standin.h"

#define OK 0
#define FAIL (-1)
#define NO_CONNECT_INFO 1
#define MAX_REGISTRATIONS 32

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

typedef struct {
    char notifyType[64];
    char serviceId[64];
    hdc_event_callback callback;
} Registration;

static int started;
static Registration registrations[MAX_REGISTRATIONS];
static int registrationCount;
static char **delivered;
static size_t deliveredCount;
static int delivering;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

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
    char devId[128], safeMode[16], code[16], matchId[33] = { 0 };
    char json[8192], hex[sizeof json * 2 + 1];
    size_t at;
    standin_get("connect.devId", devId, sizeof devId);
    standin_get("connect.code", code, sizeof code);
    if (devId[0] && strcmp(devId, request->devId) == 0 && atoi(code) == 0) {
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
        snprintf(json, sizeof json, "{\"code\":%d,\"matchId\":\"\"}", atoi(code) ? atoi(code) : NO_CONNECT_INFO);
    }
    standin_hex(json, hex);
    ((hdc_event_callback)request->callback)("", "startService", hex);
    free(request);
    return NULL;
}

/* 1 when the event was delivered before, else records it */
static int was_delivered(const char *event)
{
    for (size_t i = 0; i < deliveredCount; i++)
        if (strcmp(delivered[i], event) == 0)
            return 1;
    delivered = realloc(delivered, (deliveredCount + 1) * sizeof *delivered);
    delivered[deliveredCount++] = strdup(event);
    return 0;
}

/* delivers the configured events to the registered callbacks, as the device pushes them */
static void *deliver_events(void *arg)
{
    char key[32], notifyType[64];
    char *event = malloc(STANDIN_LINE), *hex = malloc(STANDIN_LINE * 2 + 1);
    (void)arg;
    for (;;) {
        for (int n = 1; started; n++) {
            hdc_event_callback callback = NULL;
            snprintf(key, sizeof key, "event.%d", n);
            if (!standin_get(key, event, STANDIN_LINE))
                break;
            size_t idLength = strcspn(event, " ");
            const char *json = event + idLength + strspn(event + idLength, " ");
            pthread_mutex_lock(&lock);
            for (int i = 0; i < registrationCount; i++) {
                if (strlen(registrations[i].serviceId) == idLength && strncmp(registrations[i].serviceId, event, idLength) == 0) {
                    callback = registrations[i].callback;
                    strcpy(notifyType, registrations[i].notifyType);
                }
            }
            if (callback && was_delivered(event))
                callback = NULL;
            pthread_mutex_unlock(&lock);
            if (!callback)
                continue;
            standin_hex(json, hex);
            event[idLength] = '\0';
            callback(notifyType, event, hex);
        }
        usleep(100000);
    }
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
    int i;
    pthread_t thread;
    if (!notifyType || !serviceId || !callback || strlen(notifyType) >= 64 || strlen(serviceId) >= 64)
        return FAIL;
    pthread_mutex_lock(&lock);
    for (i = 0; i < registrationCount && strcmp(registrations[i].serviceId, serviceId) != 0; i++)
        ;
    if (i == MAX_REGISTRATIONS) {
        pthread_mutex_unlock(&lock);
        return FAIL;
    }
    strcpy(registrations[i].notifyType, notifyType);
    strcpy(registrations[i].serviceId, serviceId);
    registrations[i].callback = callback;
    if (i == registrationCount)
        registrationCount++;
    if (!delivering && pthread_create(&thread, NULL, deliver_events, NULL) == 0) {
        pthread_detach(thread);
        delivering = 1;
    }
    pthread_mutex_unlock(&lock);
    return OK;
}

int TriggerHdcUploadLog(HdcUploadLogInfo *info)
{
    char devId[128];
    standin_get("connect.devId", devId, sizeof devId);
    return started && info && devId[0] && strcmp(devId, info->deviceId) == 0 ? OK : FAIL;
}
