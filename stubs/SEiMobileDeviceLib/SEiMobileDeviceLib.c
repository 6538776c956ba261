/*
 * Stand-in for the vendor's SEiMobileDeviceLib, the native library behind ICopySqlitedb. It
 * creates and releases the handle; its database calls answer -3, "the software is not
 * registered", as the library does for a copy that is not registered: it never passes that check.
 */
#include <stdlib.h>

typedef unsigned short *BSTR;

enum { NOT_REGISTERED = -3 };

int CreateMobileDevMgr(const char *cid, void **object)
{
    (void)cid;
    *object = calloc(1, 16);
    return *object ? 0 : -1;
}

void ReleaseObj(const char *cid, void *handle)
{
    (void)cid;
    free(handle);
}

int ReleaseSqliteExe(void *handle, BSTR savePath) { (void)handle, (void)savePath; return NOT_REGISTERED; }
int DumpSqlitedb(void *handle, BSTR db, BSTR dump) { (void)handle, (void)db, (void)dump; return NOT_REGISTERED; }
int SchemaSqlitedb(void *handle, BSTR db, BSTR dump) { (void)handle, (void)db, (void)dump; return NOT_REGISTERED; }
int ImportSqlScript(void *handle, BSTR script, BSTR db) { (void)handle, (void)script, (void)db; return NOT_REGISTERED; }
