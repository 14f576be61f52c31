/*
 * Stand-in for the Windows calls (user32, kernel32) that PCSAuto's Container makes, for Mono on
 * Linux. It plays the desktop and the point-of-sale host's parent window, plainly:
 * RegisterWindowMessage gives each name one id; PostMessage records each message posted to the
 * parent as one line (window, message id, task message, length, then the ANSI JSON when the
 * length is above 0, else the handle) on standard output, or appended to the file named by
 * PCSHOST_MESSAGES; GetWindowRect answers a fixed desktop rectangle; EnumChildWindows finds no
 * native child window; VirtualFreeEx frees the block that the host allocated.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define FIRST_MESSAGE 0xC000
#define MAX_NAMES 64

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t message; int32_t length; } TaskMessage;

static char *names[MAX_NAMES];
static int name_count;

int RegisterWindowMessage(const char *name)
{
    int i;
    for (i = 0; i < name_count; i++)
        if (strcmp(names[i], name) == 0)
            return FIRST_MESSAGE + i;
    if (name_count == MAX_NAMES)
        return 0;
    names[name_count] = strdup(name);
    return FIRST_MESSAGE + name_count++;
}

int PostMessage(void *window, int message, void *wparam, void *lparam)
{
    const char *path = getenv("PCSHOST_MESSAGES");
    FILE *out = path ? fopen(path, "a") : stdout;
    const TaskMessage *task = (const TaskMessage *)wparam;
    if (!out)
        return 0;
    if (message >= FIRST_MESSAGE && task) {
        fprintf(out, "%p %d %d %d ", window, message, task->message, task->length);
        if (task->length > 0 && lparam)
            fprintf(out, "%s\n", (const char *)lparam);
        else
            fprintf(out, "%p\n", lparam);
    } else {
        fprintf(out, "%p %d %p %p\n", window, message, wparam, lparam);
    }
    if (path)
        fclose(out);
    else
        fflush(out);
    return 1;
}

int GetWindowRect(void *window, RECT *rect)
{
    rect->left = 0;
    rect->top = 0;
    rect->right = 1024;
    rect->bottom = 768;
    return 1;
}

int GetClassName(void *window, char *name, int size)
{
    if (size > 0)
        name[0] = '\0';
    return 0;
}

void *SetParent(void *child, void *parent)
{
    return NULL;
}

int EnumChildWindows(void *window, void *callback, void *param)
{
    return 1;
}

int MoveWindow(void *window, int x, int y, int width, int height, int repaint)
{
    return 1;
}

int VirtualFreeEx(void *process, void *address, int size, int type)
{
    free(address);
    return 1;
}
