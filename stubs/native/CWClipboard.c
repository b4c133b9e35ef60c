/* Stand-in for the native CWClipboard plugin (system clipboard image and file list), Linux build of
   the contract in RenderHeads.cs: a clipboard kept inside the process. Setting an image replaces a
   file list, like a new clipboard content does, and the host copies files (as a file manager would) with
   int CWClipboard_SetFilePathsUtf8(const char* paths)  paths joined by '\n'; replaces an image */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint8_t *image; static int imageW, imageH;
static char *files;

static void clear(void) { free(image); image = NULL; imageW = imageH = 0; free(files); files = NULL; }

int CWClipboard_HasImage(void)
{
    pthread_mutex_lock(&lock); int r = image != NULL; pthread_mutex_unlock(&lock);
    return r;
}

int CWClipboard_GetImageBGRA(uint8_t **data, int *width, int *height)
{
    *data = NULL; *width = *height = 0;
    pthread_mutex_lock(&lock);
    size_t n = (size_t)imageW * imageH * 4;
    if (image && (*data = malloc(n))) { memcpy(*data, image, n); *width = imageW; *height = imageH; }
    pthread_mutex_unlock(&lock);
    return *data != NULL;
}

void CWClipboard_FreeImage(void *data) { free(data); }

int CWClipboard_SetImageBGRA(const uint8_t *data, int width, int height)
{
    if (!data || width <= 0 || height <= 0) return 0;
    size_t n = (size_t)width * height * 4;
    uint8_t *copy = malloc(n);
    if (!copy) return 0;
    memcpy(copy, data, n);
    pthread_mutex_lock(&lock);
    clear(); image = copy; imageW = width; imageH = height;
    pthread_mutex_unlock(&lock);
    return 1;
}

int CWClipboard_SetFilePathsUtf8(const char *paths)
{
    char *copy = paths && *paths ? strdup(paths) : NULL;
    if (!copy) return 0;
    pthread_mutex_lock(&lock);
    clear(); files = copy;
    pthread_mutex_unlock(&lock);
    return 1;
}

const char *CWClipboard_Version(void) { return "CWClipboard Linux stand-in 1.0 (in-process)"; }

int CWClipboard_HasFiles(void)
{
    pthread_mutex_lock(&lock); int r = files != NULL; pthread_mutex_unlock(&lock);
    return r;
}

int CWClipboard_GetFilePathsUtf8(char **text)
{
    pthread_mutex_lock(&lock);
    *text = files ? strdup(files) : NULL;
    pthread_mutex_unlock(&lock);
    return *text != NULL;
}

void CWClipboard_FreeText(char *text) { free(text); }
