/*
 * Stand-in for the Win32 functions that the program calls through DllImport (kernel32, user32,
 * gdi32, winmm), which do not exist under Mono. Built with gcc into libwin32stub.so and mapped
 * with <dllmap> in FacebookDiscovery.Forms.dll.config and FacebookDiscovery.exe.config.
 *
 * GetPrivateProfileString reads the .ini file for real. The window, region, flash and sound
 * calls do nothing on screen or speaker and report success.
 *
 * Strings arrive as UTF-8 (Mono marshals ANSI strings that way).
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Cuts the blanks at both ends of s in place and returns the new start. */
static char *trim(char *s)
{
    char *end;

    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        end--;
    *end = '\0';
    return s;
}

/*
 * Copies len bytes of src to buf as a terminated string, cut to size - 1 bytes without
 * splitting a UTF-8 character. Returns the number of bytes copied.
 */
static int copy_out(char *buf, int size, const char *src, size_t len)
{
    if (buf == NULL || size <= 0)
        return 0;
    if (len > (size_t)(size - 1)) {
        len = (size_t)(size - 1);
        while (len > 0 && ((unsigned char)src[len] & 0xC0) == 0x80)
            len--;
    }
    memcpy(buf, src, len);
    buf[len] = '\0';
    return (int)len;
}

/*
 * Looks up key in [section] of the .ini file at path (backslashes allowed) and copies its value,
 * without surrounding blanks or one pair of enclosing quotes, to buf. A missing file, section or
 * key copies def (without trailing blanks) instead. Section and key names match case-insensitively;
 * lines starting with ';' are comments. Returns the number of bytes copied.
 */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *path)
{
    char *unix_path, *p, *line = NULL;
    size_t cap = 0;
    ssize_t n;
    int in_section = 0, first = 1, result = -1;
    FILE *f = NULL;

    if (section != NULL && key != NULL && path != NULL) {
        unix_path = strdup(path);
        if (unix_path != NULL) {
            for (p = unix_path; *p; p++)
                if (*p == '\\')
                    *p = '/';
            f = fopen(unix_path, "r");
            free(unix_path);
        }
    }
    while (f != NULL && result < 0 && (n = getline(&line, &cap, f)) >= 0) {
        char *s = line, *eq, *name, *value;
        size_t len;

        if (first && n >= 3 && memcmp(s, "\xEF\xBB\xBF", 3) == 0)
            s += 3;
        first = 0;
        s = trim(s);
        if (*s == ';' || *s == '\0')
            continue;
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close != NULL)
                *close = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!in_section || (eq = strchr(s, '=')) == NULL)
            continue;
        *eq = '\0';
        name = trim(s);
        if (strcasecmp(name, key) != 0)
            continue;
        value = trim(eq + 1);
        len = strlen(value);
        if (len >= 2 && (value[0] == '"' || value[0] == '\'') && value[len - 1] == value[0]) {
            value++;
            len -= 2;
        }
        result = copy_out(buf, size, value, len);
    }
    free(line);
    if (f != NULL)
        fclose(f);
    if (result < 0) {
        size_t len;

        if (def == NULL)
            def = "";
        len = strlen(def);
        while (len > 0 && def[len - 1] == ' ')
            len--;
        result = copy_out(buf, size, def, len);
    }
    return result;
}

/* A region handle: the rectangle and corner ellipse it was made with. */
struct region {
    int left, top, right, bottom, ellipse_width, ellipse_height;
};

void *CreateRoundRectRgn(int left, int top, int right, int bottom, int ellipse_width, int ellipse_height)
{
    struct region *r = malloc(sizeof *r);

    if (r != NULL) {
        r->left = left;
        r->top = top;
        r->right = right;
        r->bottom = bottom;
        r->ellipse_width = ellipse_width;
        r->ellipse_height = ellipse_height;
    }
    return r;
}

/* Frees a region made by CreateRoundRectRgn; the only GDI objects handed out here. */
int DeleteObject(void *object)
{
    if (object == NULL)
        return 0;
    free(object);
    return 1;
}

int SetWindowRgn(void *window, void *region, int redraw)
{
    return 1;
}

int FlashWindow(void *window, int invert)
{
    return 1;
}

/* Both overloads: a file name or, with SND_MEMORY, the bytes of a .wav. */
int PlaySound(const void *sound, void *module, unsigned int flags)
{
    return 1;
}

int ShowWindow(void *window, int show)
{
    return 1;
}

int SetWindowPos(int32_t window, int32_t insert_after, int x, int y, int cx, int cy, unsigned int flags)
{
    return 1;
}
