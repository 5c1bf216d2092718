/*
 * Stand-in for user32.dll and the listening host program, for running ADLDownload off Windows.
 * Mono loads it for "user32.dll" as libuser32.so beside ADLDownload.exe; it holds the three
 * functions that src/WindowsMessage.cs declares. A window titled T is a file named T in the
 * folder that ADL_WINDOWS names (the current directory when unset); a message sent to it is
 * its registered text, appended to that file as a line. Strings arrive as UTF-8.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_ENTRIES 256
#define FIRST_MESSAGE 0xC000

static char *windows[MAX_ENTRIES];
static int windowCount;
static char *messages[MAX_ENTRIES];
static int messageCount;

static int windowPath(const char *title, char *path, size_t size)
{
    const char *folder = getenv("ADL_WINDOWS");
    return snprintf(path, size, "%s/%s", folder ? folder : ".", title) < (int)size;
}

intptr_t FindWindow(const char *className, const char *title)
{
    char path[4096];
    (void)className;
    if (!title || !windowPath(title, path, sizeof path) || access(path, F_OK) != 0)
        return 0;
    for (int i = 0; i < windowCount; i++)
        if (strcmp(windows[i], title) == 0)
            return i + 1;
    if (windowCount == MAX_ENTRIES)
        return 0;
    windows[windowCount] = strdup(title);
    return ++windowCount;
}

unsigned int RegisterWindowMessage(const char *text)
{
    if (!text || !*text)
        return 0;
    for (int i = 0; i < messageCount; i++)
        if (strcmp(messages[i], text) == 0)
            return FIRST_MESSAGE + i;
    if (messageCount == MAX_ENTRIES)
        return 0;
    messages[messageCount] = strdup(text);
    return FIRST_MESSAGE + messageCount++;
}

intptr_t SendMessage(intptr_t window, unsigned int msg, uintptr_t wParam, intptr_t lParam)
{
    char path[4096];
    (void)wParam;
    (void)lParam;
    if (window < 1 || window > windowCount || msg < FIRST_MESSAGE || msg >= FIRST_MESSAGE + (unsigned int)messageCount)
        return 0;
    if (!windowPath(windows[window - 1], path, sizeof path))
        return 0;
    FILE *file = fopen(path, "a");
    if (!file)
        return 0;
    fprintf(file, "%s\n", messages[msg - FIRST_MESSAGE]);
    fclose(file);
    return 0;
}
