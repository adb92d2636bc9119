/*
 * Stand-in for the sign-in SDK (HWACCOUNT.dll). The account service it talks to is the stand-in
 * configuration (standin.h): InitCtx fails while that file can't be read. A sign-in started by
 * LoginWithCallback waits on its own thread until the configuration names an account (the user
 * signing in), then calls back type 1; while it waits, a second LoginWithCallback answers 9
 * (busy), and once signed in 15. GetAccountInfo hands out that account. PullUpAccountCenter signs
 * the user out there and calls back type 0 with the description given to SetLogoutDescription.
 * Keys: account.token, account.userId, account.displayName (UTF-8), account.headPic.
 */
#include <pthread.h>
#include <unistd.h>
#include "standin.h"

#define OK 0
#define FAIL 1
#define BUSY 9
#define SIGNED_IN 15
#define SIGN_IN_TIMEOUT_MS 60000

/* type: 1 signed in, 2 closed without signing in, 0 signed out */
typedef int (*login_callback)(int type, const char *msg);

typedef struct {
    char token[256];
    char userId[21];
    unsigned char displayName[96];
    char headPic[256];
} UserAccount;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int initialized, signing_in, signed_in;
static login_callback callback;
static char logout_description[1024];

static void start(void *(*run)(void *))
{
    pthread_t thread;
    if (pthread_create(&thread, NULL, run, NULL) == 0)
        pthread_detach(thread);
}

static void *sign_in(void *arg)
{
    char user[32];
    int type = 2;
    (void)arg;
    for (int waited = 0; waited < SIGN_IN_TIMEOUT_MS && initialized; waited += 100) {
        if (standin_get("account.userId", user, sizeof user) && user[0]) {
            type = 1;
            break;
        }
        usleep(100 * 1000);
    }
    pthread_mutex_lock(&lock);
    login_callback cb = initialized ? callback : NULL;
    signing_in = 0;
    signed_in = type == 1 && cb;
    pthread_mutex_unlock(&lock);
    if (cb)
        cb(type, "");
    return NULL;
}

static void *sign_out(void *arg)
{
    char msg[sizeof logout_description];
    (void)arg;
    pthread_mutex_lock(&lock);
    login_callback cb = signed_in ? callback : NULL;
    signed_in = 0;
    strcpy(msg, logout_description);
    pthread_mutex_unlock(&lock);
    if (cb)
        cb(0, msg);
    return NULL;
}

int InitCtx(void)
{
    if (!standin_config_exists())
        return FAIL;
    pthread_mutex_lock(&lock);
    initialized = 1;
    pthread_mutex_unlock(&lock);
    return OK;
}

int UnintCtx(void)
{
    pthread_mutex_lock(&lock);
    initialized = 0;
    signed_in = 0;
    pthread_mutex_unlock(&lock);
    return OK;
}

int LoginWithCallback(login_callback cb)
{
    int result = OK;
    pthread_mutex_lock(&lock);
    if (!initialized)
        result = FAIL;
    else if (signing_in)
        result = BUSY;
    else if (signed_in)
        result = SIGNED_IN;
    else {
        callback = cb;
        signing_in = 1;
    }
    pthread_mutex_unlock(&lock);
    if (result == OK)
        start(sign_in);
    return result;
}

int GetAccountInfo(UserAccount *info)
{
    char name[sizeof info->displayName];
    if (!signed_in)
        return FAIL;
    memset(info, 0, sizeof *info);
    standin_get("account.token", info->token, sizeof info->token);
    standin_get("account.userId", info->userId, sizeof info->userId);
    standin_get("account.displayName", name, sizeof name);
    memcpy(info->displayName, name, strlen(name));
    standin_get("account.headPic", info->headPic, sizeof info->headPic);
    return OK;
}

int PullUpAccountCenter(void)
{
    if (!initialized)
        return FAIL;
    start(sign_out);
    return OK;
}

int SetLogoutDescription(const char *json)
{
    if (!json)
        return FAIL;
    pthread_mutex_lock(&lock);
    strncpy(logout_description, json, sizeof logout_description - 1);
    pthread_mutex_unlock(&lock);
    return OK;
}
