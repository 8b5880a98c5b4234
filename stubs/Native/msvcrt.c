/* Stand-in for memcmp of msvcrt.dll (the Windows C runtime), which 018's Helper.ByteArraysEqual
 * imports; built as msvcrt.dll.so so that .NET finds it on Linux. */
#include <stddef.h>

int memcmp(const void *b1, const void *b2, size_t count)
{
    const unsigned char *p = b1, *q = b2;
    for (size_t i = 0; i < count; i++)
    {
        if (p[i] != q[i])
        {
            return p[i] < q[i] ? -1 : 1;
        }
    }
    return 0;
}
