/*
 * files.c: reading and writing whole files, for the stand-ins in this folder (FBIOS.c,
 * kernel32.c, ChangeLogo.c), which gcc builds each with this file. Hidden, so that neither
 * FBIOS.dll nor kernel32.dll exports them.
 */
#include <stdio.h>
#include <stdlib.h>

/* Reads the whole file into a buffer with a terminating zero after it; NULL when it can't be read. */
__attribute__((visibility("hidden"))) char *read_file(const char *path, long *length)
{
    FILE *file = fopen(path, "rb");
    char *data;

    if (file == NULL)
    {
        return NULL;
    }
    fseek(file, 0, SEEK_END);
    *length = ftell(file);
    fseek(file, 0, SEEK_SET);
    data = malloc(*length + 1);
    *length = (long)fread(data, 1, *length, file);
    data[*length] = '\0';
    fclose(file);
    return data;
}

/* Writes length bytes as the whole file; non-zero on success. */
__attribute__((visibility("hidden"))) int write_file(const char *path, const void *data, long length)
{
    FILE *file = fopen(path, "wb");
    int written;

    if (file == NULL)
    {
        return 0;
    }
    written = fwrite(data, 1, length, file) == (size_t)length;
    return fclose(file) == 0 && written;
}
