/*
 * Stand-in for the instrument status window of the companion program (see README).
 * Built as libuser32.so beside the program, it exports only the user32 functions that
 * WindowMessenger calls. The "window" exists while the environment variable
 * STATUS_WINDOW_LOG names a file; each WM_COPYDATA sent to it is appended to that file
 * as one line: kind=<k> length=<n> <hex bytes>.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

#define STATUS_WINDOW ((void *)1)
#define WM_COPYDATA 0x4A

/* The layout WindowMessenger.CopyDataPayload marshals: Kind, Length, Buffer. */
struct copy_data_payload
{
    uint32_t kind;
    int32_t length;
    const unsigned char *buffer;
};

static const char *log_path(void)
{
    const char *path = getenv("STATUS_WINDOW_LOG");
    return path != NULL && path[0] != '\0' ? path : NULL;
}

void *FindWindowA(const char *class_name, const char *window_name)
{
    (void)class_name;
    (void)window_name;
    return log_path() != NULL ? STATUS_WINDOW : NULL;
}

uint32_t GetWindowThreadProcessId(void *window, void *process_id)
{
    (void)process_id;
    return window == STATUS_WINDOW && log_path() != NULL ? (uint32_t)getpid() : 0;
}

int32_t SendMessage(void *window, uint32_t message, void *w_param, void *l_param)
{
    const char *path = log_path();
    const struct copy_data_payload *payload = l_param;
    FILE *log;
    int32_t i;

    (void)w_param;
    if (window != STATUS_WINDOW || path == NULL || message != WM_COPYDATA || payload == NULL)
        return 0;

    log = fopen(path, "a");
    if (log == NULL)
        return 0;
    fprintf(log, "kind=%u length=%d", payload->kind, payload->length);
    for (i = 0; i < payload->length; i++)
        fprintf(log, " %02x", payload->buffer[i]);
    fprintf(log, "\n");
    fclose(log);
    return 1;
}
