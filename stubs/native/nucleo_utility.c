/* Stand-in for NucleoUtility.dll, the kit's BOARD UTILITY that reads the Nucleo board's ST-Link
 * details (SensorModel/src/Comms/NucleoUtility.cs).  It talks to no board: connecting
 * remembers the device id it was given, and the board info reports that id with an ST-Link
 * firmware V2J37 (passes SerialConnector's V2J26 minimum).  cdecl; NucleoBoardInfo as marshalled
 * (CharSet.Unicode: the strings are inline UTF-16). */
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint16_t DevPath[260]; uint16_t EnumUniqueId[32]; uint32_t DeviceId;
    uint8_t Major_Ver, Jtag_Ver, Swim_Ver; uint16_t VID, PID; } NucleoBoardInfo;
_Static_assert(sizeof(NucleoBoardInfo) == 596 && offsetof(NucleoBoardInfo, VID) == 592, "layout");

typedef struct { int connected; char pnp[260]; } Nucleo;

static void widen(uint16_t *dst, size_t cap, const char *src)
{
    size_t i = 0;
    for (; src && src[i] && i + 1 < cap; i++) dst[i] = (uint8_t)src[i];
    dst[i] = 0;
}

void *createNucleoUtil(void) { return calloc(1, sizeof(Nucleo)); }
void disposeNucleoUtil(void *obj) { free(obj); }
int connectNucleo(void *obj, const char *pnpDevID)
{
    Nucleo *n = obj;
    if (!n || !pnpDevID) return -1;
    strncpy(n->pnp, pnpDevID, sizeof n->pnp - 1);
    n->connected = 1;
    return 0;
}
int disconnectNucleo(void *obj) { Nucleo *n = obj; if (!n || !n->connected) return -1; n->connected = 0; return 0; }
int getNucleoBoardInfo(void *obj, NucleoBoardInfo *info, const char *pnpDevID)
{
    Nucleo *n = obj;
    if (!n || !n->connected || !pnpDevID || strcmp(pnpDevID, n->pnp) != 0) return -1;
    memset(info, 0, sizeof *info);
    widen(info->DevPath, 260, n->pnp);
    widen(info->EnumUniqueId, 32, n->pnp);
    info->DeviceId = 0x0433;
    info->Major_Ver = 2; info->Jtag_Ver = 37; info->Swim_Ver = 26;
    info->VID = 0x0483; info->PID = 0x374B;
    return 0;
}
