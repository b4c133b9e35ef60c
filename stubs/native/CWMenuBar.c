/* Stand-in for the native CWMenuBar plugin (the app's system menu bar), Linux build of the contract
   in CWMenuBarNativeMac.cs. No menu is drawn; the host reads the menu and clicks items with
   const char* CWMenuBar_GetMenuJson(void)        last JSON set ("" if none; valid until the next set)
   int CWMenuBar_DeliverClick(const char* token)  calls the callback on the calling thread with the
                                                  token; 0 when not installed or the item is disabled */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef void (*CWMenuBarCallback)(const char *utf8Token);
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static CWMenuBarCallback callback;
static int installed;
static char *menuJson;
static char *disabled[256]; static int disabledCount;

void CWMenuBar_SetCallback(CWMenuBarCallback cb) { pthread_mutex_lock(&lock); callback = cb; pthread_mutex_unlock(&lock); }
int CWMenuBar_Install(void) { pthread_mutex_lock(&lock); installed = 1; pthread_mutex_unlock(&lock); return 1; }
void CWMenuBar_Uninstall(void) { pthread_mutex_lock(&lock); installed = 0; pthread_mutex_unlock(&lock); }
const char *CWMenuBar_Version(void) { return "CWMenuBar Linux stand-in 1.0"; }

void CWMenuBar_SetMenuJson(const char *utf8Json)
{
    char *copy = strdup(utf8Json ? utf8Json : "");
    pthread_mutex_lock(&lock); free(menuJson); menuJson = copy; pthread_mutex_unlock(&lock);
}

const char *CWMenuBar_GetMenuJson(void) { return menuJson ? menuJson : ""; }

static int findDisabled(const char *token)
{
    for (int i = 0; i < disabledCount; i++) if (strcmp(disabled[i], token) == 0) return i;
    return -1;
}

void CWMenuBar_SetItemEnabled(const char *token, int enabled)
{
    pthread_mutex_lock(&lock);
    int i = findDisabled(token);
    if (enabled && i >= 0) { free(disabled[i]); disabled[i] = disabled[--disabledCount]; }
    else if (!enabled && i < 0 && disabledCount < 256) disabled[disabledCount++] = strdup(token);
    pthread_mutex_unlock(&lock);
}

/* Check marks and labels only show in a drawn menu. */
void CWMenuBar_SetItemChecked(const char *token, int checkedState) { (void)token; (void)checkedState; }
void CWMenuBar_SetItemLabel(const char *token, const char *utf8Label) { (void)token; (void)utf8Label; }

int CWMenuBar_DeliverClick(const char *token)
{
    if (!token || !*token) return 0;
    pthread_mutex_lock(&lock);
    CWMenuBarCallback cb = installed && findDisabled(token) < 0 ? callback : NULL;
    pthread_mutex_unlock(&lock);
    if (!cb) return 0;
    cb(token);
    return 1;
}
