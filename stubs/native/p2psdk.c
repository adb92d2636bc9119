/*
 * Stand-in for the P2P SDK behind KcpContext (P2PSDK.dll). Its tunnel is loopback TCP instead of a
 * KCP session through the cloud: P2PTunnelCreate checks that the device address it is given
 * accepts connections, reports the result, then opens a session to the registered listener. On a
 * session, each socket id in the frames the proxy sends ([remoteTid, type, sid, 0, len_hi, len_lo],
 * payload) gets its own TCP connection to that address, opened by the id's first Ctrl/Data frame;
 * the device's replies come back through the listener's stream callback as frames of type
 * KC_REQ_OPEN (the first) and KC_REQ_DATA, then TC_REQ_CLOSE_SOCKET when the device closes.
 * TC_REQ_CLOSE_SOCKET from the proxy closes the id's connection, KC_DETECT frames are echoed.
 * A session is an RfcSession block from malloc: RfcSessionClose frees it, while one dropped by
 * P2PFree is left to the caller to free. Sessions here neither expire nor drop on their own, so the
 * listener's expired and closed callbacks are never called.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define OK 0
#define FAIL (-1)
#define P2P_INVALID_LOCAL_TID 65732618
#define P2P_INVALID_INPUT_ERR 65732620
#define TUNNEL_CREATE_FAIL 65732622
#define P2P_NOT_FOUND_PORTS_ERR 65732624
#define P2P_TUNNEL_NOT_CREATE_FAIL 65732626

#define CTRL 1
#define DATA 2
#define KC_REQ_OPEN 3
#define KC_REQ_DATA 4
#define TC_REQ_CLOSE_SOCKET 5
#define KC_DETECT 6

#define HEADER 6
#define CHUNK 4096
#define MAX_TID 255
#define MAX_TUNNELS 16
#define MAX_SID 256
#define LISTENER_WAIT_MS 5000

typedef struct {
    char appId[40];
    char p2pToken[512];
    char remoteTid[64];
    uint32_t sessionType;
    uint32_t status;
} RfcSession;

typedef void (*session_opened)(RfcSession *session);
typedef void (*session_expired)(RfcSession *session, unsigned int expireTime);
typedef void (*session_closed)(RfcSession *session);
typedef void (*stream_accepted)(RfcSession *session, const unsigned char *data, unsigned int len);
typedef void (*tunnel_result)(int code);

typedef struct {
    RfcSession *session;            /* NULL: free */
    int localTid;
    struct sockaddr_in device;
    int sockets[MAX_SID];           /* connection per socket id, -1: none */
} Tunnel;

typedef struct {
    RfcSession *session;
    int localTid, sid, fd;
    unsigned char frame[HEADER + CHUNK];
    size_t len;
    char localTidText[64], ip[64];
    int port;
    tunnel_result result;
} Job;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int initialized;
static char token[64], sd[64];
static unsigned char tids[MAX_TID + 1];
static int remote_tid;
static struct {
    char sd[64];
    session_opened opened;
    stream_accepted accepted;
} listener;
static Tunnel tunnels[MAX_TUNNELS];

static void random_hex(char *out, int bytes)
{
    unsigned char random[32] = { 0 };
    FILE *f = fopen("/dev/urandom", "rb");
    if (f) {
        if (fread(random, 1, (size_t)bytes, f) != (size_t)bytes)
            memset(random, 0, sizeof random);
        fclose(f);
    }
    for (int i = 0; i < bytes; i++)
        sprintf(out + i * 2, "%02x", random[i]);
}

static void start(void *(*run)(void *), Job *job)
{
    pthread_t thread;
    if (pthread_create(&thread, NULL, run, job) == 0)
        pthread_detach(thread);
    else
        free(job);
}

/* the tunnel of a live session; call with the lock held */
static Tunnel *find(const RfcSession *session)
{
    for (int i = 0; session && i < MAX_TUNNELS; i++)
        if (tunnels[i].session == session)
            return &tunnels[i];
    return NULL;
}

static void close_sockets(Tunnel *tunnel)
{
    for (int sid = 0; sid < MAX_SID; sid++) {
        if (tunnel->sockets[sid] >= 0)
            shutdown(tunnel->sockets[sid], SHUT_RDWR);
        tunnel->sockets[sid] = -1;
    }
}

static void header(unsigned char *frame, int localTid, int type, int sid, size_t len)
{
    frame[0] = (unsigned char)localTid;
    frame[1] = (unsigned char)type;
    frame[2] = (unsigned char)sid;
    frame[3] = 0;
    frame[4] = (unsigned char)(len >> 8);
    frame[5] = (unsigned char)len;
}

/* hands a frame to the listener; 0 when the session is gone */
static int deliver(RfcSession *session, const unsigned char *frame, size_t len)
{
    pthread_mutex_lock(&lock);
    stream_accepted accepted = find(session) ? listener.accepted : NULL;
    pthread_mutex_unlock(&lock);
    if (!accepted)
        return 0;
    accepted(session, frame, (unsigned int)len);
    return 1;
}

static void *deliver_job(void *arg)
{
    Job *job = arg;
    deliver(job->session, job->frame, job->len);
    free(job);
    return NULL;
}

static void deliver_later(RfcSession *session, const unsigned char *frame, size_t len)
{
    Job *job = calloc(1, sizeof *job);
    job->session = session;
    memcpy(job->frame, frame, len);
    job->len = len;
    start(deliver_job, job);
}

/* streams one connection's replies back as frames */
static void *read_device(void *arg)
{
    Job *job = arg;
    int type = KC_REQ_OPEN;
    for (;;) {
        ssize_t n = recv(job->fd, job->frame + HEADER, CHUNK, 0);
        if (n <= 0)
            break;
        header(job->frame, job->localTid, type, job->sid, (size_t)n);
        type = KC_REQ_DATA;
        if (!deliver(job->session, job->frame, HEADER + (size_t)n))
            break;
    }
    pthread_mutex_lock(&lock);
    Tunnel *tunnel = find(job->session);
    int closedByDevice = tunnel && tunnel->sockets[job->sid] == job->fd;
    if (closedByDevice)
        tunnel->sockets[job->sid] = -1;
    pthread_mutex_unlock(&lock);
    close(job->fd);
    if (closedByDevice) {
        header(job->frame, job->localTid, TC_REQ_CLOSE_SOCKET, job->sid, 0);
        deliver(job->session, job->frame, HEADER);
    }
    free(job);
    return NULL;
}

static int connect_to(const struct sockaddr_in *address)
{
    int fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd >= 0 && connect(fd, (const struct sockaddr *)address, sizeof *address) != 0) {
        close(fd);
        fd = -1;
    }
    return fd;
}

static void *create_tunnel(void *arg)
{
    Job *job = arg;
    struct sockaddr_in device = { 0 };
    int code = OK, fd, localTid = atoi(job->localTidText);
    RfcSession *session = NULL;
    device.sin_family = AF_INET;
    device.sin_port = htons((uint16_t)job->port);
    pthread_mutex_lock(&lock);
    int known = localTid > 0 && localTid <= MAX_TID && tids[localTid];
    pthread_mutex_unlock(&lock);
    if (!known)
        code = P2P_INVALID_LOCAL_TID;
    else if (job->port <= 0 || job->port > 65535 || inet_pton(AF_INET, job->ip, &device.sin_addr) != 1)
        code = P2P_INVALID_INPUT_ERR;
    else if ((fd = connect_to(&device)) < 0)
        code = TUNNEL_CREATE_FAIL;
    else {
        close(fd);
        session = calloc(1, sizeof *session);
        pthread_mutex_lock(&lock);
        Tunnel *tunnel = NULL;
        for (int i = 0; !tunnel && i < MAX_TUNNELS; i++)
            if (!tunnels[i].session)
                tunnel = &tunnels[i];
        if (tunnel) {
            strcpy(session->p2pToken, token);
            remote_tid = remote_tid % MAX_TID + 1;
            sprintf(session->remoteTid, "%d", remote_tid);
            session->sessionType = 1;
            tunnel->session = session;
            tunnel->localTid = localTid;
            tunnel->device = device;
            for (int sid = 0; sid < MAX_SID; sid++)
                tunnel->sockets[sid] = -1;
        }
        pthread_mutex_unlock(&lock);
        if (!tunnel) {
            free(session);
            session = NULL;
            code = TUNNEL_CREATE_FAIL;
        }
    }
    job->result(code);
    for (int waited = 0; session && waited < LISTENER_WAIT_MS; waited += 50) {
        pthread_mutex_lock(&lock);
        session_opened opened = find(session) ? listener.opened : NULL;
        pthread_mutex_unlock(&lock);
        if (opened) {
            opened(session);
            break;
        }
        usleep(50 * 1000);
    }
    free(job);
    return NULL;
}

int P2PInit(const char *workPath, const char *certPath)
{
    if (!workPath || !certPath)
        return P2P_INVALID_INPUT_ERR;
    pthread_mutex_lock(&lock);
    initialized = 1;
    pthread_mutex_unlock(&lock);
    return OK;
}

void P2PFree(void)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_TUNNELS; i++) {
        if (tunnels[i].session)
            close_sockets(&tunnels[i]);
        tunnels[i].session = NULL;
    }
    memset(&listener, 0, sizeof listener);
    memset(tids, 0, sizeof tids);
    token[0] = sd[0] = '\0';
    initialized = 0;
    pthread_mutex_unlock(&lock);
}

int P2PGetToken(int refetch, char *tokenOut, int tokenSize, char *sdOut, int sdSize)
{
    int result = FAIL;
    pthread_mutex_lock(&lock);
    if (initialized && tokenSize > 32 && sdSize > 16) {
        if (refetch || !token[0])
            random_hex(token, 16);
        if (!sd[0])
            random_hex(sd, 8);
        strcpy(tokenOut, token);
        strcpy(sdOut, sd);
        result = OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int RfcRegisterSessionListener(const char *sdIn, session_opened opened, session_expired expired, session_closed closed, stream_accepted accepted)
{
    int result = P2P_INVALID_INPUT_ERR;
    (void)expired;
    (void)closed;
    pthread_mutex_lock(&lock);
    if (initialized && sdIn && sd[0] && strcmp(sdIn, sd) == 0 && opened && accepted) {
        strcpy(listener.sd, sd);
        listener.opened = opened;
        listener.accepted = accepted;
        result = OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int RfcRemoveSessionListener(const char *sdIn)
{
    int result = P2P_INVALID_INPUT_ERR;
    pthread_mutex_lock(&lock);
    if (sdIn && listener.sd[0] && strcmp(sdIn, listener.sd) == 0) {
        memset(&listener, 0, sizeof listener);
        result = OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int P2PAllocLocalTunnelId(const char *sdIn, char *tid, int size)
{
    int result = P2P_INVALID_INPUT_ERR;
    pthread_mutex_lock(&lock);
    if (initialized && sdIn && sd[0] && strcmp(sdIn, sd) == 0 && size > 3) {
        result = P2P_NOT_FOUND_PORTS_ERR;
        for (int i = 1; i <= MAX_TID && result != OK; i++) {
            if (!tids[i]) {
                tids[i] = 1;
                sprintf(tid, "%d", i);
                result = OK;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int P2PTunnelCreate(const char *localTid, const char *devId, const char *ip, int port, tunnel_result result)
{
    (void)devId;
    if (!initialized || !localTid || !ip || !result)
        return P2P_INVALID_INPUT_ERR;
    Job *job = calloc(1, sizeof *job);
    strncpy(job->localTidText, localTid, sizeof job->localTidText - 1);
    strncpy(job->ip, ip, sizeof job->ip - 1);
    job->port = port;
    job->result = result;
    start(create_tunnel, job);
    return OK;
}

int P2PTunnelDelete(const char *localTid, const char *devId, const char *ip, int port)
{
    int result = P2P_TUNNEL_NOT_CREATE_FAIL, tid = localTid ? atoi(localTid) : 0;
    (void)devId;
    (void)ip;
    (void)port;
    pthread_mutex_lock(&lock);
    if (initialized && tid > 0 && tid <= MAX_TID && tids[tid]) {
        tids[tid] = 0;
        result = OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int RfcRefreshSession(const char *sdIn, RfcSession *session, const char *tokenIn)
{
    int result = P2P_INVALID_INPUT_ERR;
    pthread_mutex_lock(&lock);
    if (sdIn && strcmp(sdIn, sd) == 0 && tokenIn && find(session)) {
        strncpy(session->p2pToken, tokenIn, sizeof session->p2pToken - 1);
        result = OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int RfcSessionClose(RfcSession *session)
{
    pthread_mutex_lock(&lock);
    Tunnel *tunnel = find(session);
    if (tunnel) {
        close_sockets(tunnel);
        tunnel->session = NULL;
    }
    pthread_mutex_unlock(&lock);
    if (!tunnel)
        return P2P_INVALID_INPUT_ERR;
    free(session);
    return OK;
}

int RfcSessionSendStream(RfcSession *session, const unsigned char *data, unsigned int len)
{
    if (!data || len < HEADER)
        return FAIL;
    size_t payload = (size_t)data[4] << 8 | data[5];
    if (HEADER + payload > len || payload > CHUNK)
        return FAIL;
    int type = data[1], sid = data[2], fd;
    pthread_mutex_lock(&lock);
    Tunnel *tunnel = find(session);
    struct sockaddr_in device = tunnel ? tunnel->device : (struct sockaddr_in){ 0 };
    int localTid = tunnel ? tunnel->localTid : 0;
    fd = tunnel ? tunnel->sockets[sid] : -1;
    if (tunnel && type == TC_REQ_CLOSE_SOCKET) {
        if (fd >= 0)
            shutdown(fd, SHUT_RDWR);
        tunnel->sockets[sid] = -1;
    }
    pthread_mutex_unlock(&lock);
    if (!tunnel)
        return FAIL;
    if (type == KC_DETECT) {
        unsigned char frame[HEADER + CHUNK];
        memcpy(frame, data, HEADER + payload);
        frame[0] = (unsigned char)localTid;
        deliver_later(session, frame, HEADER + payload);
        return OK;
    }
    if (type == TC_REQ_CLOSE_SOCKET)
        return OK;
    if (type != CTRL && type != DATA)
        return FAIL;
    if (fd < 0) {
        fd = connect_to(&device);
        if (fd < 0) {
            unsigned char frame[HEADER];
            header(frame, localTid, TC_REQ_CLOSE_SOCKET, sid, 0);
            deliver_later(session, frame, HEADER);
            return OK;
        }
        pthread_mutex_lock(&lock);
        tunnel = find(session);
        if (tunnel)
            tunnel->sockets[sid] = fd;
        pthread_mutex_unlock(&lock);
        if (!tunnel) {
            close(fd);
            return FAIL;
        }
        Job *job = calloc(1, sizeof *job);
        job->session = session;
        job->localTid = localTid;
        job->sid = sid;
        job->fd = fd;
        start(read_device, job);
    }
    for (size_t sent = 0; sent < payload;) {
        ssize_t n = send(fd, data + HEADER + sent, payload - sent, MSG_NOSIGNAL);
        if (n <= 0) {
            shutdown(fd, SHUT_RDWR);
            break;
        }
        sent += (size_t)n;
    }
    return OK;
}
