/*
 * Stand-in for Windows' kernel32 profile-string functions, GetPrivateProfileStringW and
 * WritePrivateProfileStringW, the two that src/Talsatec/IniFiles.cs calls, so that it runs off
 * Windows. The test project builds it into kernel32.dll.so; on Windows the real kernel32 is used.
 * Strings are UTF-16; files are 8-bit text whose lines may end in CR LF. Section and key names
 * match without regard to case, and spaces around names and values are trimmed.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <uchar.h>

/* Reads a file line by line; kind is 1 for a [section] line, 0 for a key=value line, -1 else. */
typedef struct
{
    const char *text;
    size_t length, next, start, end;
    const char *name, *value;
    size_t name_length, value_length;
    int kind;
} Reader;

static void trim(const char **s, size_t *n)
{
    while (*n && isspace((unsigned char)**s)) { (*s)++; (*n)--; }
    while (*n && isspace((unsigned char)(*s)[*n - 1])) (*n)--;
}

static int next_line(Reader *r)
{
    if (!r->text || r->next >= r->length) return 0;
    const char *newline = memchr(r->text + r->next, '\n', r->length - r->next);
    r->start = r->next;
    r->end = newline ? (size_t)(newline - r->text) : r->length;
    r->next = newline ? r->end + 1 : r->length;
    if (r->end > r->start && r->text[r->end - 1] == '\r') r->end--;

    const char *s = r->text + r->start;
    size_t n = r->end - r->start;
    trim(&s, &n);
    const char *equals = memchr(s, '=', n);
    r->kind = -1;
    if (n && *s == '[')
    {
        const char *close = memchr(s, ']', n);
        r->name = s + 1;
        r->name_length = (close ? close : s + n) - r->name;
        r->kind = 1;
    }
    else if (equals)
    {
        r->name = s;
        r->name_length = equals - s;
        r->value = equals + 1;
        r->value_length = s + n - r->value;
        trim(&r->value, &r->value_length);
        r->kind = 0;
    }
    if (r->kind != -1) trim(&r->name, &r->name_length);
    return 1;
}

static int same(const char *name, size_t length, const char *wanted)
{
    size_t wanted_length = strlen(wanted);
    trim(&wanted, &wanted_length);
    return length == wanted_length && strncasecmp(name, wanted, length) == 0;
}

static char *narrow(const char16_t *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n + 1);
    for (size_t i = 0; i < n; i++) out[i] = s[i] < 256 ? (char)s[i] : '?';
    out[n] = 0;
    return out;
}

static char *read_file(const char *path, size_t *length)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc(size > 0 ? size : 1);
    *length = fread(text, 1, size > 0 ? size : 0, f);
    fclose(f);
    return text;
}

/* Adds a name and its null to a list; returns 1 when it does not fit. */
static int add_name(char16_t *buffer, unsigned int size, unsigned int *n, const char *name, size_t length)
{
    for (size_t i = 0; i < length; i++)
    {
        if (*n + 2 >= size) return 1;
        buffer[(*n)++] = (unsigned char)name[i];
    }
    if (*n + 1 >= size) return 1;
    buffer[(*n)++] = 0;
    return 0;
}

unsigned int GetPrivateProfileStringW(const char16_t *section, const char16_t *key, const char16_t *defaultValue,
                                      char16_t *buffer, unsigned int size, const char16_t *path)
{
    char *file = narrow(path), *wanted_section = narrow(section), *wanted_key = narrow(key);
    size_t length = 0;
    char *text = read_file(file, &length);
    Reader r = { .text = text, .length = length };
    unsigned int n = 0;
    int in_section = 0, cut = 0;

    if (wanted_section && wanted_key)
    {
        int found = 0;
        while (!found && next_line(&r))
        {
            if (r.kind == 1) in_section = same(r.name, r.name_length, wanted_section);
            found = r.kind == 0 && in_section && same(r.name, r.name_length, wanted_key);
        }
        if (found)
        {
            for (size_t i = 0; i < r.value_length && n < size - 1; i++) buffer[n++] = (unsigned char)r.value[i];
        }
        else
        {
            for (; defaultValue && defaultValue[n] && n < size - 1; n++) buffer[n] = defaultValue[n];
        }
        buffer[n] = 0;
    }
    else
    {
        /* With a null section the list holds every section's name, else the names of its keys. */
        while (!cut && next_line(&r))
        {
            if (r.kind == 1) in_section = wanted_section && same(r.name, r.name_length, wanted_section);
            if (wanted_section ? r.kind == 0 && in_section : r.kind == 1)
                cut = add_name(buffer, size, &n, r.name, r.name_length);
        }
        if (cut)
        {
            n = size - 2;
            buffer[n + 1] = 0;
        }
        buffer[n] = 0;
    }
    free(file);
    free(wanted_section);
    free(wanted_key);
    free(text);
    return n;
}

int WritePrivateProfileStringW(const char16_t *section, const char16_t *key, const char16_t *value, const char16_t *path)
{
    char *file = narrow(path), *wanted_section = narrow(section), *wanted_key = narrow(key), *new_value = narrow(value);
    size_t length = 0;
    char *text = read_file(file, &length);
    Reader r = { .text = text, .length = length };
    /* The new line replaces the text between from and to: the key's line, else it goes after the
       section's last entry, else the section is added at the end of the file. */
    size_t from = length, to = length;
    int in_section = 0, has_section = 0, replace = 0;
    while (!replace && next_line(&r))
    {
        if (r.kind == 1) in_section = same(r.name, r.name_length, wanted_section);
        if (!in_section || r.kind == -1) continue;
        replace = r.kind == 0 && same(r.name, r.name_length, wanted_key);
        has_section = 1;
        from = replace ? r.start : r.next;
        to = replace ? r.end : r.next;
    }

    int written = 0;
    FILE *f = fopen(file, "wb");
    if (f)
    {
        fwrite(text ? text : "", 1, from, f);
        if (!replace && from > 0 && text[from - 1] != '\n') fputs("\r\n", f);
        if (!has_section) fprintf(f, "[%s]\r\n", wanted_section);
        fprintf(f, replace ? "%s=%s" : "%s=%s\r\n", wanted_key, new_value);
        fwrite(text ? text + to : "", 1, length - to, f);
        written = fclose(f) == 0;
    }
    free(file);
    free(wanted_section);
    free(wanted_key);
    free(new_value);
    free(text);
    return written;
}
