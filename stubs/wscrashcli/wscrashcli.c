/*
 * Stand-in for the vendor's wscrashcli library (crash reporting, Syromex.CBS.ProductClient): it
 * accepts the calls, reports success (0) and drops the data.
 */
#include <stdint.h>

typedef uint16_t WCHAR;

int InitCrashModule(int pid, const WCHAR *version, const WCHAR *cmd, const WCHAR *para, const WCHAR *dir)
{
    (void)pid, (void)version, (void)cmd, (void)para, (void)dir;
    return 0;
}

int UnInitCrashModule(void) { return 0; }
