/* Stand-in for Windows' kernel32.dll under Mono: the INI calls that Init
   makes, GetPrivateProfileString and WritePrivateProfileString, with ANSI
   strings. Built as stubs/bin/libkernel32.so, found through LD_LIBRARY_PATH. */
#define _GNU_SOURCE
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <stdlib.h>

enum { OTHER, HEADER, KEY };

static char *trim(char *s)
{
    char *end;

    while (*s == ' ' || *s == '\t')
    {
        s++;
    }
    end = s + strlen(s);
    while (end > s && strchr(" \t\r\n", end[-1]))
    {
        *--end = '\0';
    }
    return s;
}

/* names match trimmed and without regard to case */
static int same(const char *a, const char *b)
{
    char x[1024], y[1024];

    snprintf(x, sizeof x, "%s", a);
    snprintf(y, sizeof y, "%s", b);
    return strcasecmp(trim(x), trim(y)) == 0;
}

/* a Windows path takes backslashes as separators */
static FILE *open_ini(const char *path, const char *mode)
{
    char unix_path[4096], *p;

    snprintf(unix_path, sizeof unix_path, "%s", path);
    for (p = unix_path; *p; p++)
    {
        if (*p == '\\')
        {
            *p = '/';
        }
    }
    return fopen(unix_path, mode);
}

/* a header sets *in_section to whether it is the wanted section; a line
   "key = value" of the wanted key there gives its value trimmed */
static int classify(const char *line, const char *section, const char *key, int *in_section, char **value, char *scratch)
{
    char *s, *end;

    snprintf(scratch, 1024, "%s", line);
    s = trim(scratch);
    if (*s == '[' && (end = strchr(s, ']')) != NULL)
    {
        *end = '\0';
        *in_section = same(s + 1, section);
        return HEADER;
    }
    if (*in_section && (end = strchr(s, '=')) != NULL)
    {
        *end = '\0';
        if (same(s, key))
        {
            *value = trim(end + 1);
            return KEY;
        }
    }
    return OTHER;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char line[1024], scratch[1024], *value;
    const char *found = def;
    int in_section = 0;
    FILE *f = open_ini(path, "r");

    while (f != NULL && fgets(line, sizeof line, f) != NULL)
    {
        if (classify(line, section, key, &in_section, &value, scratch) == KEY)
        {
            found = value;
            break;
        }
    }
    snprintf(ret, size, "%s", found);
    if (f != NULL)
    {
        fclose(f);
    }
    return (int)strlen(ret);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char line[1024], scratch[1024], *value, *text = NULL;
    size_t length = 0;
    int in_section = 0, was_in, seen = 0, done = 0, kind;
    FILE *f = open_ini(path, "r");
    FILE *out = open_memstream(&text, &length);

    while (f != NULL && fgets(line, sizeof line, f) != NULL)
    {
        was_in = in_section;
        kind = classify(line, section, key, &in_section, &value, scratch);
        seen |= in_section;
        if ((kind == KEY || (kind == HEADER && was_in)) && !done)
        {
            fprintf(out, "%s=%s\n", key, val);
            done = 1;
        }
        if (kind != KEY)
        {
            fputs(line, out);
        }
    }
    if (f != NULL)
    {
        fclose(f);
    }
    fflush(out);
    if (!done)
    {
        if (length > 0 && text[length - 1] != '\n')
        {
            fputc('\n', out);
        }
        if (!seen)
        {
            fprintf(out, "[%s]\n", section);
        }
        fprintf(out, "%s=%s\n", key, val);
    }
    fclose(out);

    f = open_ini(path, "w");
    done = f != NULL && fwrite(text, 1, length, f) == length;
    if (f != NULL && fclose(f) != 0)
    {
        done = 0;
    }
    free(text);
    return done;
}
