/* files.h: the whole-file helpers of files.c, shared by the stand-ins in this folder. */
#ifndef FILES_H
#define FILES_H

char *read_file(const char *path, long *length);
int write_file(const char *path, const void *data, long length);

#endif
