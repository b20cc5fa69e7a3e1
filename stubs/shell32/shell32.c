/* Stand-in for the Windows shell (shell32.dll): SHChangeNotify, the only export the registry tools
 * call. There is no Explorer to refresh here, so the notification is written to standard error. */
#include <stdio.h>

void SHChangeNotify(unsigned int wEventId, unsigned int uFlags, void *dwItem1, void *dwItem2)
{
    fprintf(stderr, "SHChangeNotify: event 0x%08x, flags 0x%x, items %p %p\n", wEventId, uFlags, dwItem1, dwItem2);
}
