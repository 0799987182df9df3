/* Stand-in for the two Windows kernel32 profile (INI file) functions the program calls through
 * [DllImport("kernel32")]: GetPrivateProfileString and WritePrivateProfileString. Built as
 * libkernel32.so, which Mono finds beside the assembly. Strings arrive as UTF-8 char*.
 * Behaviour kept from Windows: section and key names match regardless of case, whitespace around
 * names and values is trimmed, one pair of surrounding double quotes is taken off a value read,
 * lines starting with ';' are comments, the default is copied when the file, section or key is
 * missing, results are cut to the buffer, writing creates the file/section/key or replaces the
 * key's value in place, and a NULL value deletes the key. CRLF files keep CRLF. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Whole file in a malloc'd NUL-terminated buffer, or NULL. */
static char *read_all(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *buf = malloc((size_t)(n < 0 ? 0 : n) + 1);
    size_t got = buf ? fread(buf, 1, (size_t)(n < 0 ? 0 : n), f) : 0;
    fclose(f);
    if (buf) buf[got] = 0;
    *len = got;
    return buf;
}

/* Trims [*s, *e) in place of the pointers. */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s)) (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* Line [s, e) (without its line end): 1 if it is "[section]" and *name is set, 0 otherwise. */
static int section_of(const char *s, const char *e, const char **ns, const char **ne)
{
    trim(&s, &e);
    if (s >= e || *s != '[') return 0;
    const char *close = memchr(s, ']', (size_t)(e - s));
    if (!close) return 0;
    *ns = s + 1; *ne = close;
    trim(ns, ne);
    return 1;
}

/* Line [s, e): 1 if it is "key=value" with the key named; the trimmed value goes to [vs, ve). */
static int key_of(const char *s, const char *e, const char *key, const char **vs, const char **ve)
{
    trim(&s, &e);
    if (s >= e || *s == ';') return 0;
    const char *eq = memchr(s, '=', (size_t)(e - s));
    if (!eq) return 0;
    const char *ks = s, *ke = eq;
    trim(&ks, &ke);
    if (!same(ks, ke, key)) return 0;
    *vs = eq + 1; *ve = e;
    trim(vs, ve);
    return 1;
}

/* Finds the line end of the line starting at p: *e is the content end, return is the next line. */
static const char *line_end(const char *p, const char **e)
{
    const char *nl = strchr(p, '\n');
    const char *end = nl ? nl : p + strlen(p);
    *e = (end > p && end[-1] == '\r') ? end - 1 : end;
    return nl ? nl + 1 : end;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    const char *vs = def ? def : "", *ve = vs + strlen(vs);
    size_t len = 0;
    char *buf = (section && key && path) ? read_all(path, &len) : NULL;
    if (buf) {
        int in_section = 0;
        const char *p = buf, *e, *ns, *ne, *s, *ke;
        while (*p) {
            const char *next = line_end(p, &e);
            if (section_of(p, e, &ns, &ne)) in_section = same(ns, ne, section);
            else if (in_section && key_of(p, e, key, &s, &ke)) {
                vs = s; ve = ke;
                if (ve - vs >= 2 && *vs == '"' && ve[-1] == '"') { vs++; ve--; }
                break;
            }
            p = next;
        }
    }
    int n = 0;
    if (ret && size > 0) {
        size_t cut = (size_t)(ve - vs);
        if (cut > (size_t)size - 1) {
            cut = (size_t)size - 1;
            while (cut > 0 && ((unsigned char)vs[cut] & 0xC0) == 0x80) cut--; /* whole UTF-8 chars */
        }
        memcpy(ret, vs, cut);
        ret[cut] = 0;
        for (size_t i = 0; i < cut; i++)
            if (((unsigned char)vs[i] & 0xC0) != 0x80) n++;
    }
    free(buf);
    return n;
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *val,
                                  const char *path)
{
    if (!section || !key || !path) return 0;
    size_t len = 0;
    char *buf = read_all(path, &len);
    const char *text = buf ? buf : "";
    const char *nl = strstr(text, "\r\n") ? "\r\n" : "\n";
    const char *p = text, *e, *ns, *ne, *vs, *ve;
    const char *sec_end = NULL;    /* where a new key goes: after the section's last non-blank line */
    const char *key_s = NULL, *key_next = NULL;
    int in_section = 0;
    while (*p) {
        const char *next = line_end(p, &e);
        if (section_of(p, e, &ns, &ne)) {
            if (in_section) break;
            in_section = same(ns, ne, section);
            if (in_section) sec_end = next;
        } else if (in_section) {
            if (key_of(p, e, key, &vs, &ve)) { key_s = p; key_next = next; break; }
            const char *ts = p, *te = e;
            trim(&ts, &te);
            if (ts < te) sec_end = next;
        }
        p = next;
    }
    FILE *f = fopen(path, "wb");
    if (!f) { free(buf); return 0; }
    if (key_s) {                         /* replace (or delete) the key's line, keeping its name */
        const char *ks = key_s, *ke = strchr(key_s, '=');
        trim(&ks, &ke);
        fwrite(text, 1, (size_t)(key_s - text), f);
        if (val) fprintf(f, "%.*s=%s%s", (int)(ke - ks), ks, val, nl);
        fputs(key_next, f);
    } else if (sec_end) {                          /* add the key at the section's end */
        fwrite(text, 1, (size_t)(sec_end - text), f);
        if (sec_end > text && sec_end[-1] != '\n') fputs(nl, f);
        if (val) fprintf(f, "%s=%s%s", key, val, nl);
        fputs(sec_end, f);
    } else {                                       /* add the section at the file's end */
        fputs(text, f);
        if (len > 0 && text[len - 1] != '\n') fputs(nl, f);
        if (val) fprintf(f, "[%s]%s%s=%s%s", section, nl, key, val, nl);
    }
    int ok = fclose(f) == 0;
    free(buf);
    return ok;
}
