/*
 * Stand-in for the vendor's usExp library (usage-experience data, Syromex.CBS.ProductClient):
 * it accepts the calls and drops the data.
 */
#include <stdint.h>

typedef uint16_t WCHAR;

int CollectExpData(const WCHAR *name, const WCHAR *message, int64_t unixTime) { (void)name, (void)message, (void)unixTime; return 1; }
int StartExpDataCollect(const WCHAR *configPath, const WCHAR *brand) { (void)configPath, (void)brand; return 1; }
int StopExpDataCollect(void) { return 1; }
