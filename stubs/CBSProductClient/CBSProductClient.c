/*
 * Stand-in for the vendor's CBSProductClient library, the client of its licence, update and
 * usage-data service (Syromex.CBS.ProductClient). It is a licence server's client, so it always
 * refuses: the client initialises and starts, a local registration fails, the registration check
 * reports a refusal (RegCheckResult Error, with a message) through the callback, trial quotas
 * report nothing usable, no update package is offered, usage data is accepted and dropped, and
 * the product-suite pages are empty. No key, setting or date makes it accept.
 * Strings arrive as UTF-16, as the C# declarations marshal them.
 */
#include <stddef.h>
#include <stdint.h>

typedef int BOOL;
typedef uint16_t WCHAR;
typedef void (*RegCheckCallBack)(int result, const WCHAR *message);

enum { REG_CHECK_ERROR = 2 };

static RegCheckCallBack check_finished;
static BOOL enable_data_collect;
static BOOL enable_tips;

static const WCHAR refusal[] = { 'R','e','g','i','s','t','r','a','t','i','o','n',' ','r','e','f','u','s','e','d',':',' ',
    'n','o',' ','l','i','c','e','n','c','e',' ','s','e','r','v','e','r',' ','i','s',' ','h','e','r','e','.', 0 };

BOOL CBSHPInit(int productId, const WCHAR *version, const WCHAR *email) { (void)productId, (void)version, (void)email; return 1; }
BOOL CBSHPUnInit(void) { return 1; }
BOOL CBSHPStart(void) { return 1; }
BOOL CBSHPStop(void) { return 1; }

BOOL CBSHPLocalRegister(const WCHAR *email, const WCHAR *code) { (void)email, (void)code; return 0; }
void CBSHPAntiEmailRecordStopTime(void) {}

void CBSHPSetAntiEmailBreakerFinishCallBack(RegCheckCallBack callback) { check_finished = callback; }

/* The check is issued and its outcome, always a refusal, goes to the callback. */
BOOL CBSHPAntiEmailBreaker(const WCHAR *email, const WCHAR *language, int checkType)
{
    (void)email, (void)language, (void)checkType;
    if (check_finished)
        check_finished(REG_CHECK_ERROR, refusal);
    return 1;
}

int CBSGetUsableCount(int pid, const WCHAR *email) { (void)pid, (void)email; return 0; }
int64_t CBSSetUsedRecord(int pid, const WCHAR *email) { (void)pid, (void)email; return 0; }
int CBSSetPreUsedRecords(int pid, const WCHAR *email, int count, int *usable) { (void)pid, (void)email, (void)count; *usable = 0; return 0; }
int CBSGetSumCount(int pid, const WCHAR *email) { (void)pid, (void)email; return 0; }

/* No update package is offered: the buffers and the pack type stay as they are. */
BOOL CBSGetNewInstallPackage(int pid, WCHAR *path, WCHAR *version, WCHAR *whatsnew, WCHAR *email, WCHAR *key)
{
    (void)pid, (void)path, (void)version, (void)whatsnew, (void)email, (void)key;
    return 0;
}

BOOL CBSGetNewInstallPackageEx(int pid, WCHAR *path, WCHAR *version, WCHAR *whatsnew, WCHAR *email, WCHAR *key, int64_t *packType)
{
    (void)packType;
    return CBSGetNewInstallPackage(pid, path, version, whatsnew, email, key);
}

/* Usage data and crash reports are accepted and dropped. */
void CBSSetDataCollectPID(int pid) { (void)pid; }
void CBSChangPID(int pid) { (void)pid; }
void CBSCommIncreaseDataCollectEx(const WCHAR *target, const WCHAR *key) { (void)target, (void)key; }
void CBSAutoCreatedIncreaseDataCollectEx(const WCHAR *target, const WCHAR *key) { (void)target, (void)key; }
void CBSCustomStringDataCollectEx(const WCHAR *target, const WCHAR *value) { (void)target, (void)value; }
void CBSUploadCollectData(void) {}

BOOL CBSCaptureExceptionData(int pid, const WCHAR *version, const WCHAR *log, const WCHAR *crash, const WCHAR *feedback,
                             const WCHAR *resource, const WCHAR *type, int time)
{
    (void)pid, (void)version, (void)log, (void)crash, (void)feedback, (void)resource, (void)type, (void)time;
    return 1;
}

BOOL CBSGetEnableDataCollect(void) { return enable_data_collect; }
void CBSSetEnableDataCollect(BOOL enable) { enable_data_collect = enable; }
BOOL CBSGetEnableTips(void) { return enable_tips; }
void CBSSetEnableTips(BOOL enable) { enable_tips = enable; }

/*
 * The product-suite pages are empty: no size and no URL. The URLs come back as NULL pointers:
 * Mono frees whatever pointer a ref string holds after the call, and a string it passed in may
 * point into managed memory, so the one answer that is safe to free is NULL.
 */
BOOL CBSGetProductSuitEnable(void) { return 0; }

void CBSGetProductSuit(int64_t *regHeight, int64_t *regWidth, WCHAR **regUrl, int64_t *unregHeight, int64_t *unregWidth, WCHAR **unregUrl)
{
    *regHeight = *regWidth = *unregHeight = *unregWidth = 0;
    *regUrl = NULL;
    *unregUrl = NULL;
}
