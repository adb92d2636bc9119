/*
 * Configuration of the native stand-ins: "key=value" lines in the file named by the
 * MEMOSPACE_STANDINS environment variable (the test account, the account's devices, the address
 * the link service hands out, where the update service is). Read afresh on each call, so a change
 * to the file takes effect at once.
 */
#ifndef STANDIN_H
#define STANDIN_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STANDIN_LINE 16384

static inline FILE *standin_open(void)
{
    const char *path = getenv("MEMOSPACE_STANDINS");
    return path && path[0] ? fopen(path, "r") : NULL;
}

/* 1 when the configuration file can be read */
static inline int standin_config_exists(void)
{
    FILE *f = standin_open();
    if (!f)
        return 0;
    fclose(f);
    return 1;
}

/* copies the value of key into value ("" when missing); 1 when the key is there */
static inline int standin_get(const char *key, char *value, size_t size)
{
    char line[STANDIN_LINE];
    size_t n = strlen(key);
    int found = 0;
    FILE *f = standin_open();
    value[0] = '\0';
    if (!f)
        return 0;
    while (!found && fgets(line, sizeof line, f)) {
        if (strncmp(line, key, n) != 0 || line[n] != '=')
            continue;
        const char *v = line + n + 1;
        size_t len = strcspn(v, "\r\n");
        if (len >= size)
            len = size - 1;
        memcpy(value, v, len);
        value[len] = '\0';
        found = 1;
    }
    fclose(f);
    return found;
}

/* writes text as lowercase hex into hex (room for 2 * strlen(text) + 1), as the SDKs hand JSON
 * to their callbacks */
static inline void standin_hex(const char *text, char *hex)
{
    size_t i;
    for (i = 0; text[i]; i++)
        sprintf(hex + i * 2, "%02x", (unsigned char)text[i]);
    hex[i * 2] = '\0';
}

#endif
