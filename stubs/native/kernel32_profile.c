/* Stand-in for the two Windows kernel32 profile-string calls that
 * SensorModel/src/Utilities/IniFile.cs imports (GetPrivateProfileString,
 * WritePrivateProfileString; ANSI strings, UTF-8 under Mono): a plain INI file reader and writer
 * with the Win32 rules the program relies on.  Section and key names match case-insensitively; a
 * missing file, section or key gives the default; at most size-1 characters are copied and the
 * count copied is returned; writing creates the file, adds or replaces the key, a NULL value
 * deletes the key and a NULL key deletes the section (listing names, for a NULL section or key
 * on reading, is left out: nothing asks for it); '\\' in the path is a separator, as on
 * Windows.  Built as libkernel32.so, the name Mono probes for DllImport("kernel32"). */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Whole file as lines (each without its end of line); NULL lines are dropped on write. */
typedef struct { char **line; size_t n; } Lines;

static FILE *openPath(const char *path, const char *mode)
{
    char p[4096];
    snprintf(p, sizeof p, "%s", path);
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    return fopen(p, mode);
}

static Lines readLines(const char *path)
{
    Lines l = { NULL, 0 };
    FILE *f = openPath(path, "r");
    char buf[8192];
    while (f && fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        l.line = realloc(l.line, (l.n + 1) * sizeof *l.line);
        l.line[l.n++] = strdup(buf);
    }
    if (f) fclose(f);
    return l;
}
static void freeLines(Lines *l) { for (size_t i = 0; i < l->n; i++) free(l->line[i]); free(l->line); }

static const char *skip(const char *p) { while (*p && isspace((unsigned char)*p)) p++; return p; }
static size_t trimmedLen(const char *p, size_t n) { while (n && isspace((unsigned char)p[n - 1])) n--; return n; }

/* Section header "[name]" equal to `section`? */
static int isSection(const char *line, const char *section)
{
    const char *p = skip(line), *end;
    if (*p != '[' || !(end = strchr(p, ']'))) return 0;
    p = skip(p + 1);
    size_t n = trimmedLen(p, (size_t)(end - p));
    return section ? strlen(section) == n && strncasecmp(p, section, n) == 0 : 1;
}
/* "key = value" line for `key`?  Returns the value start, or NULL. */
static const char *isKey(const char *line, const char *key)
{
    const char *p = skip(line), *eq = strchr(p, '=');
    if (!eq || *p == ';' || *p == '[') return NULL;
    size_t n = trimmedLen(p, (size_t)(eq - p));
    return strlen(key) == n && strncasecmp(p, key, n) == 0 ? skip(eq + 1) : NULL;
}

static uint32_t copyOut(char *dst, uint32_t size, const char *src, size_t n)
{
    if (!dst || size == 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(dst, src, n);
    dst[n] = 0;
    return (uint32_t)n;
}

uint32_t GetPrivateProfileString(const char *section, const char *key, const char *dflt,
                                 char *ret, uint32_t size, const char *path)
{
    if (!dflt) dflt = "";
    Lines l = readLines(path);
    const char *value = NULL;
    int in = 0;
    for (size_t i = 0; section && key && !value && i < l.n; i++) {
        if (isSection(l.line[i], NULL)) in = isSection(l.line[i], section);
        else if (in) value = isKey(l.line[i], key);
    }
    size_t n = value ? trimmedLen(value, strlen(value)) : trimmedLen(dflt, strlen(dflt));
    const char *src = value ? value : dflt;
    if (value && n >= 2 && (src[0] == '"' || src[0] == '\'') && src[n - 1] == src[0]) { src++; n -= 2; }
    uint32_t copied = copyOut(ret, size, src, n);
    freeLines(&l);
    return copied;
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    if (!section || !path) return 0;
    Lines l = readLines(path);
    size_t sec = l.n, end = l.n, found = l.n;
    for (size_t i = 0; i < l.n; i++) {
        if (isSection(l.line[i], NULL)) {
            if (sec < l.n && end == l.n) end = i;             /* end of the wanted section */
            if (sec == l.n && isSection(l.line[i], section)) sec = i;
        } else if (sec < l.n && end == l.n && key && found == l.n && isKey(l.line[i], key)) found = i;
    }
    char *entry = NULL;
    if (key && value) {
        entry = malloc(strlen(key) + strlen(value) + 2);
        sprintf(entry, "%s=%s", key, value);
    }
    FILE *f = openPath(path, "w");
    if (!f) { free(entry); freeLines(&l); return 0; }
    for (size_t i = 0; i < l.n; i++) {
        if (!key && sec < l.n && i >= sec && i < end) continue;   /* delete the section */
        if (i == found) { if (entry) fprintf(f, "%s\n", entry); continue; }
        if (i == end && entry && found == l.n) fprintf(f, "%s\n", entry);   /* add at section end */
        fprintf(f, "%s\n", l.line[i]);
    }
    if (entry && found == l.n && end == l.n) {
        if (sec == l.n) fprintf(f, "[%s]\n", section);          /* new section */
        fprintf(f, "%s\n", entry);
    }
    fclose(f);
    free(entry);
    freeLines(&l);
    return 1;
}
