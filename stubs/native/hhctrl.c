/* Stand-in for hhctrl.ocx (the HTML Help viewer): HtmlHelp. There is no help viewer here, so it
   is plain: it records the last request (caller, file, command, data), readable with
   stub_last_htmlhelp, and returns a handle for the help window, or NULL when the file is
   missing as the real viewer does (backslashes in the path are read as slashes). */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

static char last_file[4096];
static unsigned int last_command;
static intptr_t last_data;
static void *last_caller;
static int calls;

void *HtmlHelp(void *caller, const char *file, unsigned int command, intptr_t data)
{
    last_caller = caller;
    snprintf(last_file, sizeof last_file, "%s", file ? file : "");
    last_command = command;
    last_data = data;
    calls++;
    /* the file part ends at "::" when a page inside the file is named */
    char path[4096];
    snprintf(path, sizeof path, "%s", last_file);
    char *sep = strstr(path, "::");
    if (sep) *sep = 0;
    for (char *c = path; *c; c++)
        if (*c == '\\') *c = '/';
    return access(path, R_OK) == 0 ? (void *)(intptr_t)(0x48480000 + calls) : NULL;
}

/* Returns the number of calls so far and the last call's file, command and data. */
int stub_last_htmlhelp(const char **file, unsigned int *command, intptr_t *data)
{
    if (file) *file = last_file;
    if (command) *command = last_command;
    if (data) *data = last_data;
    return calls;
}
