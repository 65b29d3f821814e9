/*
 * ChangeLogo.c: a stand-in for the firmware logo tool that fblib's logo handlers run,
 * ChangeLogo32.exe and ChangeLogo64.exe; gcc builds it, with files.c, into both, runnable, beside the assemblies.
 *
 *   replace: /i <input firmware> /o <output firmware> /r <logo file> [/f]
 *   extract: /i <firmware> /e <logo file> [/f]
 *
 * /f lets it overwrite an existing file. The logo in a firmware file is the first BMP in it:
 * 'BM' followed by its 32-bit little-endian size, lying within the file. Extracting writes those
 * bytes to the logo file; replacing writes the new logo over the old one's place and fills the
 * rest of that place with 0xFF.
 *
 * Exit codes: 0 done, 1 syntax, 2 the output can't be written, 4 logo not found, 5 firmware can't
 * be loaded, 6 replacement image type differs, 8 logo file missing, 10 file would be overwritten,
 * 11 logo doesn't fit.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#include "files.h"

enum
{
    CL_DONE = 0,
    CL_SYNTAX = 1,
    CL_UNWRITABLE = 2,
    CL_LOGO_NOT_FOUND = 4,
    CL_FIRMWARE_UNLOADABLE = 5,
    CL_TYPE_DIFFERS = 6,
    CL_LOGO_FILE_MISSING = 8,
    CL_WOULD_OVERWRITE = 10,
    CL_LOGO_TOO_LARGE = 11
};

static int save(const char *path, const unsigned char *data, long length, int overwrite)
{
    if (!overwrite && access(path, F_OK) == 0)
    {
        return CL_WOULD_OVERWRITE;
    }
    return write_file(path, data, length) ? CL_DONE : CL_UNWRITABLE;
}

/* The size a BMP header at data gives, 0 when data holds no 'BM' and size. */
static long bmp_size(const unsigned char *data, long length)
{
    if (length < 6 || data[0] != 'B' || data[1] != 'M')
    {
        return 0;
    }
    return (long)((unsigned long)data[2] | (unsigned long)data[3] << 8 | (unsigned long)data[4] << 16 | (unsigned long)data[5] << 24);
}

/* Finds the first BMP that lies within the firmware; returns its offset, or -1. */
static long find_logo(const unsigned char *firmware, long length, long *size)
{
    long offset;

    for (offset = 0; offset + 6 <= length; offset++)
    {
        *size = bmp_size(firmware + offset, length - offset);
        if (*size >= 6 && *size <= length - offset)
        {
            return offset;
        }
    }
    return -1;
}

int main(int argc, char **argv)
{
    const char *input = NULL, *output = NULL, *replacement = NULL, *extracted = NULL;
    unsigned char *firmware, *logo;
    long firmware_length = 0, logo_length = 0, place, place_size = 0;
    int overwrite = 0, i, code;

    for (i = 1; i < argc; i++)
    {
        const char **value = NULL;

        if (strcasecmp(argv[i], "/f") == 0)
        {
            overwrite = 1;
            continue;
        }
        if (strcasecmp(argv[i], "/i") == 0) value = &input;
        else if (strcasecmp(argv[i], "/o") == 0) value = &output;
        else if (strcasecmp(argv[i], "/r") == 0) value = &replacement;
        else if (strcasecmp(argv[i], "/e") == 0) value = &extracted;
        if (value == NULL || i + 1 >= argc)
        {
            return CL_SYNTAX;
        }
        *value = argv[++i];
    }
    if (input == NULL || (extracted == NULL) == (replacement == NULL) || (replacement != NULL) != (output != NULL))
    {
        return CL_SYNTAX;
    }

    firmware = (unsigned char *)read_file(input, &firmware_length);
    if (firmware == NULL)
    {
        return CL_FIRMWARE_UNLOADABLE;
    }
    place = find_logo(firmware, firmware_length, &place_size);
    if (extracted != NULL)
    {
        code = place < 0 ? CL_LOGO_NOT_FOUND : save(extracted, firmware + place, place_size, overwrite);
        free(firmware);
        return code;
    }

    logo = (unsigned char *)read_file(replacement, &logo_length);
    if (logo == NULL)
    {
        code = CL_LOGO_FILE_MISSING;
    }
    else if (place < 0)
    {
        code = CL_LOGO_NOT_FOUND;
    }
    else if (bmp_size(logo, logo_length) == 0)
    {
        code = CL_TYPE_DIFFERS;
    }
    else if (logo_length > place_size)
    {
        code = CL_LOGO_TOO_LARGE;
    }
    else
    {
        memcpy(firmware + place, logo, logo_length);
        memset(firmware + place + logo_length, 0xFF, place_size - logo_length);
        code = save(output, firmware, firmware_length, overwrite);
    }
    free(logo);
    free(firmware);
    return code;
}
