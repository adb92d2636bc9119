/*
 * Stand-in for the crypt32 DPAPI functions on Linux: a reversible transform bound to this machine
 * (its /etc/machine-id or host name) and to the optional entropy. Protected data starts with a
 * marker, so data protected elsewhere or altered is refused. Output buffers come from malloc, as
 * the caller frees them with Marshal.FreeHGlobal.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct {
    int cbData;
    unsigned char *pbData;
} DATA_BLOB;

static const unsigned char MARKER[4] = { 'D', 'P', 'S', '1' };

static uint64_t machine_seed(const DATA_BLOB *entropy)
{
    char id[256] = { 0 };
    FILE *f = fopen("/etc/machine-id", "r");
    if (!f || !fgets(id, sizeof id, f))
        gethostname(id, sizeof id - 1);
    if (f)
        fclose(f);
    uint64_t h = 1469598103934665603ULL;
    for (size_t i = 0; id[i]; i++)
        h = (h ^ (unsigned char)id[i]) * 1099511628211ULL;
    if (entropy && entropy->pbData)
        for (int i = 0; i < entropy->cbData; i++)
            h = (h ^ entropy->pbData[i]) * 1099511628211ULL;
    return h ? h : 1;
}

static void transform(unsigned char *data, int len, uint64_t state)
{
    for (int i = 0; i < len; i++) {
        state ^= state << 13;
        state ^= state >> 7;
        state ^= state << 17;
        data[i] ^= (unsigned char)(state >> 24);
    }
}

int CryptProtectData(DATA_BLOB *in, const char *description, DATA_BLOB *entropy, void *reserved, void *prompt, int flags, DATA_BLOB *out)
{
    (void)description; (void)reserved; (void)prompt; (void)flags;
    if (!in || !out || in->cbData < 0)
        return 0;
    out->cbData = in->cbData + (int)sizeof MARKER;
    out->pbData = malloc((size_t)out->cbData);
    if (!out->pbData)
        return 0;
    memcpy(out->pbData, MARKER, sizeof MARKER);
    memcpy(out->pbData + sizeof MARKER, in->pbData, (size_t)in->cbData);
    transform(out->pbData + sizeof MARKER, in->cbData, machine_seed(entropy));
    return 1;
}

int CryptUnprotectData(DATA_BLOB *in, char **description, DATA_BLOB *entropy, void *reserved, void *prompt, int flags, DATA_BLOB *out)
{
    (void)reserved; (void)prompt; (void)flags;
    if (description)
        *description = NULL;
    if (!in || !out || in->cbData < (int)sizeof MARKER || memcmp(in->pbData, MARKER, sizeof MARKER) != 0)
        return 0;
    out->cbData = in->cbData - (int)sizeof MARKER;
    out->pbData = malloc(out->cbData > 0 ? (size_t)out->cbData : 1);
    if (!out->pbData)
        return 0;
    memcpy(out->pbData, in->pbData + sizeof MARKER, (size_t)out->cbData);
    transform(out->pbData, out->cbData, machine_seed(entropy));
    return 1;
}
