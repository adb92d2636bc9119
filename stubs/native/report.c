/*
 * Stand-in for the report SDK (HiviewReport.dll). ReportInit takes the report configuration;
 * ReportOnEvent queues an event as a line "name<TAB>json" in the cache file at the configured
 * DBPath; ReportOnSubmit, which would send the queue to the report server, hands it over to the
 * configured log file (LogDir + LogFileName) and empties the cache. The functions answer non-zero
 * for success. AesGcm is AES-GCM through OpenSSL: the key's length (16, 24 or 32 characters)
 * picks AES-128/192/256, all of the iv's characters are the IV; task 1 encrypts input into output
 * and tag, task 0 decrypts input into output and answers -1 when the tag does not match.
 */
#include <openssl/evp.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>

typedef struct {
    char AppId[64];
    char AppVersion[64];
    char DeviceType[64];
    char Tag[64];
    char Domain[64];
    char LogDir[1024];
    char LogFileName[64];
    char DBPath[1024];
    char PubkeyPath[1024];
    char CACertPath[1024];
    int LogLevel;
    int LogMaxSize;
} ReportConfig;

typedef struct {
    char EventName[64];
    char JsonData[2048];
} ReportData;

typedef struct {
    char key[64];
    char iv[64];
    unsigned char input[1024];
    unsigned char output[1024];
    unsigned char tag[16];
    int dataLen;
    int outLen;
    int task;
} AesCipher;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static ReportConfig config;
static int inited;

/* Windows paths name the same files with '/' */
static void local_path(char *path)
{
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
}

int ReportInit(ReportConfig *in)
{
    if (!in || !in->DBPath[0] || !in->LogDir[0] || !in->LogFileName[0])
        return 0;
    pthread_mutex_lock(&lock);
    config = *in;
    local_path(config.DBPath);
    local_path(config.LogDir);
    inited = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

int ReportOnEvent(ReportData *data)
{
    int result = 0;
    pthread_mutex_lock(&lock);
    FILE *cache = inited && data && data->EventName[0] ? fopen(config.DBPath, "a") : NULL;
    if (cache) {
        result = fprintf(cache, "%s\t%s\n", data->EventName, data->JsonData) > 0;
        fclose(cache);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int ReportOnSubmit(void)
{
    char path[sizeof config.LogDir + sizeof config.LogFileName + 1], line[4096];
    int result = 0;
    pthread_mutex_lock(&lock);
    if (inited) {
        size_t dir = strlen(config.LogDir);
        snprintf(path, sizeof path, "%s%s%s", config.LogDir, dir && config.LogDir[dir - 1] == '/' ? "" : "/", config.LogFileName);
        FILE *cache = fopen(config.DBPath, "r");
        FILE *log = fopen(path, "a");
        while (cache && log && fgets(line, sizeof line, cache))
            fprintf(log, "submitted %s", line);
        result = log != NULL;
        if (log)
            fclose(log);
        if (cache)
            fclose(cache);
        if (result && cache)
            remove(config.DBPath);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int AesGcm(AesCipher *cipher)
{
    size_t keyLen = strnlen(cipher->key, sizeof cipher->key), ivLen = strnlen(cipher->iv, sizeof cipher->iv);
    const EVP_CIPHER *aes = keyLen == 16 ? EVP_aes_128_gcm() : keyLen == 24 ? EVP_aes_192_gcm() : keyLen == 32 ? EVP_aes_256_gcm() : NULL;
    int encrypt = cipher->task == 1, len = 0, ok;
    if (!aes || ivLen == 0 || cipher->dataLen < 0 || cipher->dataLen > (int)sizeof cipher->input)
        return -1;
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    ok = ctx && EVP_CipherInit_ex(ctx, aes, NULL, NULL, NULL, encrypt)
        && EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_SET_IVLEN, (int)ivLen, NULL)
        && EVP_CipherInit_ex(ctx, NULL, NULL, (const unsigned char *)cipher->key, (const unsigned char *)cipher->iv, encrypt)
        && EVP_CipherUpdate(ctx, cipher->output, &len, cipher->input, cipher->dataLen);
    cipher->outLen = len;
    if (ok && !encrypt)
        ok = EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_SET_TAG, sizeof cipher->tag, cipher->tag);
    ok = ok && EVP_CipherFinal_ex(ctx, cipher->output + len, &len);
    if (ok && encrypt)
        ok = EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_GET_TAG, sizeof cipher->tag, cipher->tag);
    EVP_CIPHER_CTX_free(ctx);
    return ok ? 0 : -1;
}
