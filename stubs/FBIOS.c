/*
 * FBIOS.c: a plain stand-in for FBIOS.dll, the board's flash library, which talks to the BIOS
 * flash chip of the board it runs on. gcc builds it, with kernel32.c and files.c, into a shared library named
 * FBIOS.dll beside the assemblies; it exports the twelve entry points of
 * Interop.belrizo.NativeFlashBios.
 *
 * The board is the [FBIOS] section of fbios.ini in the current directory, read on every call, so
 * a caller sets a board up by writing that file:
 *   Model, PartNumber, VendorType   what Get_Bios_InfoEx reports
 *   FlashType                       the chip type Get_Flash_InfoEx reports
 *   Image                           a file that holds the chip's contents; its size is the chip's
 *   DualBios, UtilityActive         what IsDualBiosSupported and IsUtilityActiveInMB answer
 *   UpdateMethod, CurrentSeg        reported by GetOtherInfo
 * and the stand-in writes there what it is told: ClearDmi, LoadCmosDefault, Para (FlashBiosEx),
 * SpecialCase, SpecialVersion (CheckSpecialCase), ConditionFlag (SetConditionFlag), and
 * Exception, the code of the last failed call (0 after a success).
 */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#include "files.h"

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *result, int size, const char *path);
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path);

#define FBIOS_INI "fbios.ini"
#define FBIOS_SECTION "FBIOS"
#define FBIOS_MAX_PATH 4096
#define FBIOS_FLASH_STEPS 16

/* Codes of the calls that can fail. */
enum
{
    FB_OK = 0,
    FB_CHIP_UNREADABLE = 1,
    FB_FILE_UNREADABLE = 2,
    FB_FILE_UNWRITABLE = 3,
    FB_SIZE_MISMATCH = 4,
    FB_CHIP_UNWRITABLE = 5
};

/* FlashMgr.BIOS_OTHER_INFO as the marshaller lays it out: 40 bytes. */
typedef struct
{
    uint32_t dwBiosSize;
    uint8_t bBiosIntegrity;
    uint8_t bBiosVersion[4];
    uint8_t bUpdateMethod;
    uint32_t dwCurrentSeg;
    uint8_t bSpecialCase;
    uint8_t bPhysicalMemoryMethod;
    uint64_t ui64MailboxAddress;
    uint32_t dwPhysicalMemorySmiNum;
} bios_other_info;

/* Progress of the last FlashBiosEx, for Get_Progress_Status. */
static volatile int g_action, g_progress, g_done;

static void read_value(const char *key, char *value, int size)
{
    GetPrivateProfileString(FBIOS_SECTION, key, "", value, size, FBIOS_INI);
}

static long long read_number(const char *key)
{
    char value[32];
    read_value(key, value, sizeof value);
    return strtoll(value, NULL, 0);
}

static void write_value(const char *key, const char *value)
{
    WritePrivateProfileString(FBIOS_SECTION, key, value, FBIOS_INI);
}

static void write_number(const char *key, long long number)
{
    char value[32];
    snprintf(value, sizeof value, "%lld", number);
    write_value(key, value);
}

/* Records the call's code as the exception status and returns it. */
static unsigned char finish(unsigned char code)
{
    write_number("Exception", code);
    return code;
}

static void chip_path(char *path)
{
    read_value("Image", path, FBIOS_MAX_PATH);
}

/* The byte length of the file, 0 when it is missing. */
static uint32_t file_size(const char *path)
{
    struct stat file;
    return stat(path, &file) == 0 ? (uint32_t)file.st_size : 0;
}

/* The chip's size: the byte length of its image. */
static uint32_t chip_size(void)
{
    char path[FBIOS_MAX_PATH];
    chip_path(path);
    return file_size(path);
}

void Get_Bios_InfoEx(char *szBiosModalname, char *szBiosPartnumber, int32_t *lBiosVenderType)
{
    read_value("Model", szBiosModalname, 80);
    read_value("PartNumber", szBiosPartnumber, 9);
    *lBiosVenderType = (int32_t)read_number("VendorType");
}

void Get_Flash_InfoEx(char *szFlashType, uint32_t *FlashSize)
{
    read_value("FlashType", szFlashType, 80);
    *FlashSize = chip_size();
}

unsigned char SaveBiosEx(int mode, const char *FilePathName)
{
    char path[FBIOS_MAX_PATH];
    long length = 0;
    unsigned char *data;
    unsigned char code = FB_OK;

    (void)mode;
    chip_path(path);
    data = (unsigned char *)read_file(path, &length);
    if (data == NULL)
    {
        return finish(FB_CHIP_UNREADABLE);
    }
    if (!write_file(FilePathName, data, length))
    {
        code = FB_FILE_UNWRITABLE;
    }
    free(data);
    return finish(code);
}

unsigned char FlashBiosEx(int mode, const char *FilePathName, int ClearDMI, int LoadCOMSDefault, unsigned int para)
{
    char path[FBIOS_MAX_PATH];
    long length = 0;
    long step;
    unsigned char *data;
    FILE *chip;

    (void)mode;
    g_action = 1;
    g_progress = 0;
    g_done = 0;

    chip_path(path);
    data = (unsigned char *)read_file(FilePathName, &length);
    if (data == NULL)
    {
        return finish(FB_FILE_UNREADABLE);
    }
    if (length != (long)file_size(path))
    {
        free(data);
        return finish(FB_SIZE_MISMATCH);
    }

    write_number("ClearDmi", ClearDMI != 0);
    write_number("LoadCmosDefault", LoadCOMSDefault != 0);
    write_number("Para", para);

    chip = fopen(path, "r+b");
    if (chip == NULL)
    {
        free(data);
        return finish(FB_CHIP_UNWRITABLE);
    }
    for (step = 0; step < FBIOS_FLASH_STEPS; step++)
    {
        long start = length * step / FBIOS_FLASH_STEPS;
        long end = length * (step + 1) / FBIOS_FLASH_STEPS;

        fwrite(data + start, 1, end - start, chip);
        fflush(chip);
        g_progress = (int)((step + 1) * 100 / FBIOS_FLASH_STEPS);
    }
    fclose(chip);
    free(data);

    g_done = 1;
    return finish(FB_OK);
}

void Get_Progress_Status(int *iAction, int *iProgress, int *iFlag)
{
    *iAction = g_action;
    *iProgress = g_progress;
    *iFlag = g_done;
}

unsigned char GetBiosExceptionStatus(void)
{
    return (unsigned char)read_number("Exception");
}

/* Sets the file's last byte so that all its bytes add up to 0 modulo 256. */
unsigned char CalculateChecksumInFile(const char *pchFilename)
{
    long length = 0;
    long i;
    unsigned char sum = 0;
    unsigned char *data = (unsigned char *)read_file(pchFilename, &length);
    unsigned char code = FB_OK;

    if (data == NULL || length == 0)
    {
        free(data);
        return finish(FB_FILE_UNREADABLE);
    }
    for (i = 0; i < length - 1; i++)
    {
        sum += data[i];
    }
    data[length - 1] = (unsigned char)(0x100 - sum);
    if (!write_file(pchFilename, data, length))
    {
        code = FB_FILE_UNWRITABLE;
    }
    free(data);
    return finish(code);
}

void CheckSpecialCase(unsigned char bOption, const char *pchBiosVersion)
{
    write_number("SpecialCase", bOption);
    write_value("SpecialVersion", pchBiosVersion);
}

void SetConditionFlag(unsigned int dwFlag)
{
    write_number("ConditionFlag", dwFlag);
}

bool IsDualBiosSupported(void)
{
    return read_number("DualBios") != 0;
}

bool IsUtilityActiveInMB(void)
{
    return read_number("UtilityActive") != 0;
}

void GetOtherInfo(void *bpBuf, unsigned int dwSize)
{
    bios_other_info info;

    memset(&info, 0, sizeof info);
    info.dwBiosSize = chip_size();
    info.bUpdateMethod = (uint8_t)read_number("UpdateMethod");
    info.dwCurrentSeg = (uint32_t)read_number("CurrentSeg");
    info.bSpecialCase = (uint8_t)read_number("SpecialCase");
    memcpy(bpBuf, &info, dwSize < sizeof info ? dwSize : sizeof info);
}
