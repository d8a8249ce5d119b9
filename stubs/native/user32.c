/* Stand-in for user32.dll: the window calls the project makes (EnumWindows, GetWindowText,
   GetWindowTextLengthA, SetWindowLong, SetFocus). There are no native windows here, so it is
   plain: a small table of windows (handle, caption, window longs) that a host may fill with
   stub_set_window_text; EnumWindows walks that table, SetWindowLong stores and returns the
   previous value, SetFocus stores the focused handle and returns the previous one. */
#include <stdlib.h>
#include <string.h>

#define MAX_WINDOWS 256
#define MAX_LONGS 8

typedef struct {
    int hwnd;
    char *text;
    int index[MAX_LONGS];
    int value[MAX_LONGS];
    int nlongs;
} window_t;

static window_t windows[MAX_WINDOWS];
static int nwindows;
static int focus;

static window_t *find(int hwnd, int create)
{
    for (int i = 0; i < nwindows; i++)
        if (windows[i].hwnd == hwnd) return &windows[i];
    if (!create || nwindows == MAX_WINDOWS) return NULL;
    memset(&windows[nwindows], 0, sizeof(window_t));
    windows[nwindows].hwnd = hwnd;
    return &windows[nwindows++];
}

/* Sets (text != NULL) or removes (text == NULL) a top-level window's caption. */
void stub_set_window_text(int hwnd, const char *text)
{
    window_t *w = find(hwnd, text != NULL);
    if (!w) return;
    if (text) {
        free(w->text);
        w->text = strdup(text);
    } else {
        free(w->text);
        *w = windows[--nwindows];
    }
}

typedef int (*enum_windows_proc)(int hwnd, int lparam);

int EnumWindows(enum_windows_proc proc, int lparam)
{
    for (int i = 0; i < nwindows; i++)
        if (windows[i].text && !proc(windows[i].hwnd, lparam)) break;
    return 1;
}

int GetWindowTextLengthA(int hwnd)
{
    window_t *w = find(hwnd, 0);
    return w && w->text ? (int)strlen(w->text) : 0;
}

int GetWindowText(int hwnd, char *buffer, int size)
{
    window_t *w = find(hwnd, 0);
    if (size <= 0) return 0;
    buffer[0] = 0;
    if (!w || !w->text) return 0;
    strncpy(buffer, w->text, size - 1);
    buffer[size - 1] = 0;
    return (int)strlen(buffer);
}

int SetWindowLong(int hwnd, int index, int value)
{
    window_t *w = find(hwnd, 1);
    if (!w) return 0;
    for (int i = 0; i < w->nlongs; i++)
        if (w->index[i] == index) {
            int old = w->value[i];
            w->value[i] = value;
            return old;
        }
    if (w->nlongs < MAX_LONGS) {
        w->index[w->nlongs] = index;
        w->value[w->nlongs++] = value;
    }
    return 0;
}

int SetFocus(int hwnd)
{
    int old = focus;
    focus = hwnd;
    return old;
}
