/*
 * Stand-in for the kernel32 private-profile functions on Linux: reads and writes "key=value"
 * lines under "[section]" headers of a plain text INI file. Strings are UTF-8.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_LINE 8192

static void trim(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r' || s[n - 1] == ' ' || s[n - 1] == '\t'))
        s[--n] = '\0';
    size_t i = 0;
    while (s[i] == ' ' || s[i] == '\t')
        i++;
    if (i > 0)
        memmove(s, s + i, n - i + 1);
}

/* 1 when the line is "[section]" */
static int is_section(const char *line, const char *section)
{
    size_t n = strlen(section);
    return line[0] == '[' && strncmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

/* pointer to the value when the line is "key=value" */
static const char *key_value(const char *line, const char *key)
{
    size_t n = strlen(key);
    if (strncmp(line, key, n) != 0)
        return NULL;
    const char *p = line + n;
    while (*p == ' ' || *p == '\t')
        p++;
    return *p == '=' ? p + 1 : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *file)
{
    const char *found = def ? def : "";
    char line[MAX_LINE];
    char value[MAX_LINE];
    FILE *f = fopen(file, "r");
    if (f) {
        int in_section = 0;
        while (fgets(line, sizeof line, f)) {
            trim(line);
            if (line[0] == '[') {
                in_section = is_section(line, section);
            } else if (in_section) {
                const char *v = key_value(line, key);
                if (v) {
                    strncpy(value, v, sizeof value - 1);
                    value[sizeof value - 1] = '\0';
                    trim(value);
                    found = value;
                    break;
                }
            }
        }
        fclose(f);
    }
    if (size <= 0)
        return 0;
    strncpy(ret, found, (size_t)size - 1);
    ret[size - 1] = '\0';
    return (int)strlen(ret);
}

int WritePrivateProfileString(const char *section, const char *key, const char *val, const char *file)
{
    char *text = NULL;
    size_t len = 0;
    FILE *f = fopen(file, "r");
    if (f) {
        fseek(f, 0, SEEK_END);
        len = (size_t)ftell(f);
        fseek(f, 0, SEEK_SET);
        text = malloc(len + 1);
        len = fread(text, 1, len, f);
        text[len] = '\0';
        fclose(f);
    }
    FILE *out = fopen(file, "w");
    if (!out) {
        free(text);
        return 0;
    }
    int in_section = 0, written = 0;
    char *save = NULL;
    for (char *line = text ? strtok_r(text, "\n", &save) : NULL; line; line = strtok_r(NULL, "\n", &save)) {
        char copy[MAX_LINE];
        strncpy(copy, line, sizeof copy - 1);
        copy[sizeof copy - 1] = '\0';
        trim(copy);
        if (copy[0] == '[') {
            if (in_section && !written && val) {
                fprintf(out, "%s=%s\n", key, val);
                written = 1;
            }
            in_section = is_section(copy, section);
        } else if (in_section && key_value(copy, key)) {
            if (!written && val)
                fprintf(out, "%s=%s\n", key, val);
            written = 1;
            continue;
        }
        if (copy[0] != '\0')
            fprintf(out, "%s\n", copy);
    }
    if (!written && val) {
        if (!in_section)
            fprintf(out, "[%s]\n", section);
        fprintf(out, "%s=%s\n", key, val);
    }
    fclose(out);
    free(text);
    return 1;
}
