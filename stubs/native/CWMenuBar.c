/* Stand-in for the native CWMenuBar plugin (the app's system menu bar), Linux build of the contract
   in CWMenuBarNativeMac.cs. No menu is drawn; the host reads the menu and clicks items with
   const char* CWMenuBar_GetMenuJson(void)        last JSON set, with each item's current label and
                                                  "checked" ("" if none; valid until the next change)
   int CWMenuBar_DeliverClick(const char* token)  calls the callback on the calling thread with the
                                                  token; 0 when not installed or the item is disabled
   int CWMenuBar_DeliverKey(const char* key, const char* modifiers)
                                                  a key press ("z", with "ctrl+shift" or ""): clicks the
                                                  enabled command whose key equivalent matches; the
                                                  menu's "cmd" is the Ctrl key here; 0 when none */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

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

/* Just past "token":"<token>" of the item in menuJson, or NULL. */
static char *findItem(const char *token)
{
    size_t n = strlen(token);
    for (char *p = menuJson; p && (p = strstr(p, "\"token\":\"")); )
        if (strncmp(p += 9, token, n) == 0 && p[n] == '"') return p + n + 1;
    return NULL;
}

/* Sets "name": of the item to value (JSON text), adding the field before the item's '}' if absent,
   so the JSON the host reads shows what a drawn menu would. */
static void setItemField(const char *token, const char *name, const char *value)
{
    char field[16]; snprintf(field, sizeof field, "\"%s\":", name);
    pthread_mutex_lock(&lock);
    char *item = token ? findItem(token) : NULL;
    if (item)
    {
        char *start = item, *end = strchr(item, '}'), *v, *e;
        while (strncmp(start, "{\"kind\":", 8) != 0) start--;
        if ((v = strstr(start, field)) && v < end)
        {
            e = v += strlen(field);
            if (*e == '"') { for (e++; *e != '"'; e++) if (*e == '\\') e++; e++; }
            else e += strcspn(e, ",}");
        }
        else v = e = end;
        size_t n = strlen(menuJson) + strlen(field) + strlen(value) + 2;
        char *copy = malloc(n);
        if (copy)
        {
            snprintf(copy, n, "%.*s%s%s%s%s", (int)(v - menuJson), menuJson, v == end ? "," : "", v == end ? field : "", value, e);
            free(menuJson); menuJson = copy;
        }
    }
    pthread_mutex_unlock(&lock);
}

void CWMenuBar_SetItemChecked(const char *token, int checkedState) { setItemField(token, "checked", checkedState ? "true" : "false"); }

void CWMenuBar_SetItemLabel(const char *token, const char *utf8Label)
{
    const char *s = utf8Label ? utf8Label : "";
    char *json = malloc(strlen(s) * 6 + 3), *o = json;
    if (!json) return;
    for (*o++ = '"'; *s; s++)
        if (*s == '"' || *s == '\\') { *o++ = '\\'; *o++ = *s; }
        else if ((unsigned char)*s < ' ') o += sprintf(o, "\\u%04x", *s);
        else *o++ = *s;
    strcpy(o, "\"");
    setItemField(token, "label", json);
    free(json);
}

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

/* The string value of "name": in the item at p ("" for null), at most size-1 bytes. */
static void itemValue(const char *p, const char *name, char *out, size_t size)
{
    char field[16]; snprintf(field, sizeof field, "\"%s\":\"", name);
    const char *v = strstr(p, field), *end = strchr(p, '}');
    size_t n = 0;
    if (v && v < end) for (v += strlen(field); *v != '"' && n + 1 < size; ) out[n++] = *v++;
    out[n] = 0;
}

/* '+'-joined modifier names as a set; "cmd" and "ctrl" are one key. */
static int modifierSet(const char *m)
{
    if (!m) return 0;
    return (strstr(m, "cmd") || strstr(m, "ctrl") ? 1 : 0) | (strstr(m, "shift") ? 2 : 0) | (strstr(m, "alt") ? 4 : 0);
}

int CWMenuBar_DeliverKey(const char *key, const char *modifiers)
{
    if (!key || !*key) return 0;
    char token[128] = "", k[8], m[32];
    pthread_mutex_lock(&lock);
    for (const char *p = installed ? menuJson : NULL; p && (p = strstr(p, "{\"kind\":\"command\"")); p++, token[0] = 0)
    {
        itemValue(p, "key", k, sizeof k); itemValue(p, "modifiers", m, sizeof m); itemValue(p, "token", token, sizeof token);
        if (strcasecmp(k, key) == 0 && modifierSet(m) == modifierSet(modifiers) && findDisabled(token) < 0) break;
    }
    pthread_mutex_unlock(&lock);
    return *token ? CWMenuBar_DeliverClick(token) : 0;
}
