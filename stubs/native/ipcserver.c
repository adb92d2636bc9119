/*
 * Stand-in for MemoSeverReceive.dll, the app's side of the pipe the sync program sends to.
 * StartIpcServer listens on the named pipe (on Linux a .NET NamedPipeClientStream for "name"
 * connects to the Unix socket $TMPDIR/CoreFxPipe_name, so that is where it listens) and serves
 * each connection on its own thread: one message framed as IPCHelper frames it (uint32 msgType,
 * uint32 command, int32 length, UTF-8 text, little-endian) goes to the callback, and the text the
 * callback returns goes back as int32 length and UTF-8 text.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

#define PIPE_PREFIX "\\\\.\\pipe\\"

/* returns text the caller frees (the marshaller allocates it with malloc) */
typedef char *(*tran_sync_callback)(int msgType, int command, const char *data);

typedef struct {
    int fd;
    tran_sync_callback callback;
} Connection;

static int read_all(int fd, void *buffer, size_t len)
{
    for (size_t done = 0; done < len;) {
        ssize_t n = read(fd, (char *)buffer + done, len - done);
        if (n <= 0)
            return 0;
        done += (size_t)n;
    }
    return 1;
}

static int write_all(int fd, const void *buffer, size_t len)
{
    for (size_t done = 0; done < len;) {
        ssize_t n = send(fd, (const char *)buffer + done, len - done, MSG_NOSIGNAL);
        if (n <= 0)
            return 0;
        done += (size_t)n;
    }
    return 1;
}

static void *serve(void *arg)
{
    Connection *connection = arg;
    uint32_t head[3];
    if (read_all(connection->fd, head, sizeof head) && (int32_t)head[2] >= 0) {
        char *data = malloc((size_t)head[2] + 1);
        if (data && read_all(connection->fd, data, head[2])) {
            data[head[2]] = '\0';
            char *reply = connection->callback((int)head[0], (int)head[1], data);
            int32_t len = reply ? (int32_t)strlen(reply) : 0;
            if (write_all(connection->fd, &len, sizeof len))
                write_all(connection->fd, reply, (size_t)len);
            free(reply);
        }
        free(data);
    }
    close(connection->fd);
    free(connection);
    return NULL;
}

static void *accept_loop(void *arg)
{
    Connection *server = arg;
    for (;;) {
        int fd = accept(server->fd, NULL, NULL);
        if (fd < 0)
            continue;
        Connection *connection = malloc(sizeof *connection);
        pthread_t thread;
        connection->fd = fd;
        connection->callback = server->callback;
        if (pthread_create(&thread, NULL, serve, connection) == 0) {
            pthread_detach(thread);
        } else {
            close(fd);
            free(connection);
        }
    }
    return NULL;
}

int StartIpcServer(const char *pipeName, tran_sync_callback callback)
{
    struct sockaddr_un address = { 0 };
    const char *tmp = getenv("TMPDIR");
    pthread_t thread;
    if (!pipeName || !callback)
        return 0;
    if (strncmp(pipeName, PIPE_PREFIX, strlen(PIPE_PREFIX)) == 0)
        pipeName += strlen(PIPE_PREFIX);
    if (!tmp || !tmp[0])
        tmp = "/tmp";
    address.sun_family = AF_UNIX;
    if (snprintf(address.sun_path, sizeof address.sun_path, "%s%sCoreFxPipe_%s", tmp, tmp[strlen(tmp) - 1] == '/' ? "" : "/", pipeName) >= (int)sizeof address.sun_path)
        return 0;
    int fd = socket(AF_UNIX, SOCK_STREAM, 0);
    unlink(address.sun_path);
    if (fd < 0 || bind(fd, (struct sockaddr *)&address, sizeof address) != 0 || listen(fd, 16) != 0) {
        if (fd >= 0)
            close(fd);
        return 0;
    }
    Connection *server = malloc(sizeof *server);
    server->fd = fd;
    server->callback = callback;
    if (pthread_create(&thread, NULL, accept_loop, server) != 0) {
        close(fd);
        free(server);
        return 0;
    }
    pthread_detach(thread);
    return 1;
}
