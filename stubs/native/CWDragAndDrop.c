/* Stand-in for the native CWDragAndDrop plugin (files dropped on the app window), Linux build of
   the contract in RenderHeads.cs. There is no window hook here: the host delivers a drop with
   int CWDragAndDrop_DeliverDrop(const char* pathsUtf8)  ('\n'-separated UTF-8 paths), which calls
   the registered callback on the calling thread once installed; returns 1 when delivered. */
#include <pthread.h>
#include <stddef.h>

typedef void (*CWDragAndDropCallback)(const char *utf8Paths);
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static CWDragAndDropCallback callback;
static int installed;

void CWDragAndDrop_SetCallback(CWDragAndDropCallback cb) { pthread_mutex_lock(&lock); callback = cb; pthread_mutex_unlock(&lock); }
int CWDragAndDrop_Install(void) { pthread_mutex_lock(&lock); installed = 1; pthread_mutex_unlock(&lock); return 1; }
void CWDragAndDrop_Uninstall(void) { pthread_mutex_lock(&lock); installed = 0; pthread_mutex_unlock(&lock); }
const char *CWDragAndDrop_Version(void) { return "CWDragAndDrop Linux stand-in 1.0"; }

int CWDragAndDrop_DeliverDrop(const char *pathsUtf8)
{
    pthread_mutex_lock(&lock);
    CWDragAndDropCallback cb = installed ? callback : NULL;
    pthread_mutex_unlock(&lock);
    if (!cb || !pathsUtf8 || !*pathsUtf8) return 0;
    cb(pathsUtf8);
    return 1;
}
