/*
 * Stand-in for the DP chip vendor's gain library excel_dll.dll, whose IGAIN_REG_CALCULATION the
 * extend pages of the DP chips (004 DP3364SA and 006 DP6369S as "DP6369S", 005 DP3365SCBB as
 * "DP3365S") call for the current-gain registers 0x08 and 0x0F. The vendor's library and tables
 * are not available; this one computes the registers from its inputs with a linear current DAC:
 *  - ISET is the output current (mA) asked of the chip; the chip's full-scale current (the
 *    figures below are this stand-in's own) splits into 64 steps, and the step of ISET, less
 *    one, goes into bits 5..0 of REG08;
 *  - CORNER is the knee (inflection-point) grade of the constant-current output, into bits 1..0
 *    of REG0F.
 * REG08 and REG0F come in with the registers' values and keep their other bits. Returns 0; -1
 * (registers untouched) for a chip it does not know, a current of 0 or less or above full scale,
 * or a grade above 3.
 * Built by stubs/Native/Native.csproj into excel_dll.dll.so beside the assemblies.
 */
#include <math.h>
#include <stddef.h>
#include <string.h>

typedef struct { const char *name; double fullScaleMa; } DpChip;

static const DpChip Chips[] = {
    { "DP3365S", 20.0 },
    { "DP6369S", 16.0 },
};

int IGAIN_REG_CALCULATION(int *REG08, int *REG0F, const char *CHIP_NAME, double ISET, int CORNER)
{
    if (REG08 == NULL || REG0F == NULL || CHIP_NAME == NULL || CORNER < 0 || CORNER > 3)
    {
        return -1;
    }
    for (size_t i = 0; i < sizeof(Chips) / sizeof(Chips[0]); i++)
    {
        if (strcmp(Chips[i].name, CHIP_NAME) != 0)
        {
            continue;
        }
        if (ISET <= 0 || ISET > Chips[i].fullScaleMa)
        {
            return -1;
        }
        int step = (int)lround(ISET / Chips[i].fullScaleMa * 64);
        int code = step < 1 ? 0 : step - 1;
        *REG08 = (*REG08 & ~0x3F) | code;
        *REG0F = (*REG0F & ~0x03) | CORNER;
        return 0;
    }
    return -1;
}
