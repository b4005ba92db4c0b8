/* Stand-in for Windows' user32.dll under Mono, on Xlib: FindWindow, ShowWindow
   and SetForegroundWindow, as Program calls them on a later launch. Built as
   stubs/bin/libuser32.so and libUSER32.DLL.so, found through LD_LIBRARY_PATH. */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>

static Display *display;
static int failed;

static int note_error(Display *d, XErrorEvent *e)
{
    failed = 1;
    return 0;
}

/* UTF-16, as CharSet.Unicode passes it, to UTF-8 */
static void to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    uint32_t c;

    for (; *s && n + 5 < size; s++)
    {
        c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        }
        if (c < 0x80)
        {
            out[n++] = c;
            continue;
        }
        if (c < 0x800)
        {
            out[n++] = 0xC0 | c >> 6;
        }
        else if (c < 0x10000)
        {
            out[n++] = 0xE0 | c >> 12;
            out[n++] = 0x80 | (c >> 6 & 0x3F);
        }
        else
        {
            out[n++] = 0xF0 | c >> 18;
            out[n++] = 0x80 | (c >> 12 & 0x3F);
            out[n++] = 0x80 | (c >> 6 & 0x3F);
        }
        out[n++] = 0x80 | (c & 0x3F);
    }
    out[n] = '\0';
}

static Window search(Window w, const char *title)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int n = 0, i;
    char *name = NULL;

    if (XFetchName(display, w, &name) && name != NULL)
    {
        found = strcmp(name, title) == 0 ? w : 0;
        XFree(name);
    }
    if (!found && XQueryTree(display, w, &root, &parent, &children, &n))
    {
        for (i = 0; i < n && !found; i++)
        {
            found = search(children[i], title);
        }
        if (children != NULL)
        {
            XFree(children);
        }
    }
    return found;
}

/* calls between begin and end note X errors instead of ending the process */
static XErrorHandler old_handler;

static int begin(void)
{
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
    {
        return 0;
    }
    failed = 0;
    old_handler = XSetErrorHandler(note_error);
    return 1;
}

static int end(void)
{
    XSync(display, False);
    XSetErrorHandler(old_handler);
    return !failed;
}

/* the window is an X window's id */
intptr_t FindWindow(const uint16_t *class_name, const uint16_t *title)
{
    char name[1024];
    Window w;

    if (!begin())
    {
        return 0;
    }
    to_utf8(title, name, sizeof name);
    w = search(DefaultRootWindow(display), name);
    end();
    return w;
}

int ShowWindow(intptr_t hwnd, int cmd)
{
    if (hwnd == 0 || !begin())
    {
        return 0;
    }
    XMapRaised(display, hwnd);
    return end();
}

int SetForegroundWindow(intptr_t hwnd)
{
    if (hwnd == 0 || !begin())
    {
        return 0;
    }
    XRaiseWindow(display, hwnd);
    XSetInputFocus(display, hwnd, RevertToParent, CurrentTime);
    return end();
}
