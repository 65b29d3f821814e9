/*
 * kernel32.c: a small working replacement, for Linux, of the two Windows profile-string calls
 * that fblib's ServerInfo makes through Interop.belrizo.NativeKernel32Api:
 * GetPrivateProfileString and WritePrivateProfileString, and no others. gcc builds it into a
 * shared library named kernel32.dll beside the assemblies. The FBIOS.dll stand-in is linked with
 * it too and keeps its state in fbios.ini through the same two calls.
 *
 * Section and key names match without regard to case, values are trimmed of surrounding blanks,
 * and lines without '=' inside a section are skipped.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#include "files.h"

/* Where a key stands in the file's text: offsets into it, -1 for what is absent. */
typedef struct
{
    long key_start;       /* the key's line */
    long key_end;         /* just past the key's line and its newline */
    long section_end;     /* just past the section's last non-blank line */
    const char *value;    /* the key's value, trimmed */
    long value_length;
} ini_place;

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
    {
        (*start)++;
    }
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
    {
        (*end)--;
    }
}

static int same_name(const char *start, const char *end, const char *name)
{
    size_t length = strlen(name);
    return (size_t)(end - start) == length && strncasecmp(start, name, length) == 0;
}

/* Finds the section and, within it, the key. */
static void find_key(const char *text, long length, const char *section, const char *key, ini_place *place)
{
    long pos = 0;
    int in_section = 0;

    place->key_start = place->key_end = place->section_end = -1;
    place->value = NULL;
    place->value_length = 0;

    while (pos < length)
    {
        const char *start = text + pos;
        const char *end = memchr(start, '\n', length - pos);
        long next = (end == NULL) ? length : (end - text) + 1;

        end = (end == NULL) ? text + length : end;
        trim(&start, &end);

        if (start < end && *start == '[' && end[-1] == ']')
        {
            const char *name = start + 1;
            const char *name_end = end - 1;

            if (in_section)
            {
                return;
            }
            trim(&name, &name_end);
            in_section = same_name(name, name_end, section);
            if (in_section)
            {
                place->section_end = next;
            }
        }
        else if (in_section && start < end)
        {
            const char *equals = memchr(start, '=', end - start);

            place->section_end = next;
            if (equals != NULL)
            {
                const char *key_end = equals;
                const char *value = equals + 1;

                trim(&start, &key_end);
                if (same_name(start, key_end, key))
                {
                    trim(&value, &end);
                    place->key_start = pos;
                    place->key_end = next;
                    place->value = value;
                    place->value_length = end - value;
                    return;
                }
            }
        }

        pos = next;
    }
}

/*
 * Copies the key's value, or the default when the file, section or key is missing, into result,
 * cut to size - 1 characters plus the terminator, and returns the number of characters copied.
 */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *result, int size, const char *path)
{
    long length = 0;
    char *text = read_file(path, &length);
    const char *value = (def == NULL) ? "" : def;
    long value_length = (long)strlen(value);
    ini_place place;

    if (size <= 0)
    {
        free(text);
        return 0;
    }

    if (text != NULL)
    {
        find_key(text, length, section, key, &place);
        if (place.value != NULL)
        {
            value = place.value;
            value_length = place.value_length;
        }
    }

    if (value_length > size - 1)
    {
        value_length = size - 1;
    }
    memcpy(result, value, value_length);
    result[value_length] = '\0';
    free(text);
    return (int)value_length;
}

/*
 * Sets key=value: in place when the key is there, else at the end of its section, else in a new
 * section at the end of the file, which is created when missing. Returns non-zero on success.
 */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    long length = 0;
    char *text = read_file(path, &length);
    long before, after;
    FILE *file;
    ini_place place;

    if (text == NULL)
    {
        text = calloc(1, 1);
        length = 0;
    }

    find_key(text, length, section, key, &place);
    if (place.key_start >= 0)
    {
        before = place.key_start;
        after = place.key_end;
    }
    else
    {
        before = after = (place.section_end >= 0) ? place.section_end : length;
    }

    file = fopen(path, "wb");
    if (file == NULL)
    {
        free(text);
        return 0;
    }

    fwrite(text, 1, before, file);
    if (before > 0 && text[before - 1] != '\n')
    {
        fputc('\n', file);
    }
    if (place.section_end < 0)
    {
        fprintf(file, "[%s]\n", section);
    }
    fprintf(file, "%s=%s\n", key, value);
    fwrite(text + after, 1, length - after, file);
    fclose(file);
    free(text);
    return 1;
}
