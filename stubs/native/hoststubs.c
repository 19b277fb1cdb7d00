/*
 * Stand-in for the native libraries that the module imports (the host's string and string array
 * accessors and the C runtime's wcscpy_s and _cexit), built by stubs/HostStubs.csproj with gcc.
 * GlueModule.dll.config maps each import that runs here to a function here, or to libc.
 * Strings are 2-byte characters, null-terminated, as on the host's platform.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* A host string: its null-terminated characters and their count. */
typedef struct {
    const uint16_t *chars;
    uint32_t length;
} AcString;

/* A native string array; the module allocates 40 bytes for it. */
typedef struct {
    uint16_t **data;
    int64_t size;
    int64_t capacity;
    unsigned char unused[16];
} StringArray;

static int cexit_calls;

const uint16_t *GetAcStringChars(const AcString *s) { return s->chars; }

uint32_t GetAcStringLength(const AcString *s) { return s->length; }

static size_t length16(const uint16_t *s)
{
    size_t n = 0;
    while (s[n] != 0)
        n++;
    return n;
}

static uint16_t *copy16(const uint16_t *s)
{
    size_t bytes = (length16(s) + 1) * sizeof(uint16_t);
    uint16_t *copy = malloc(bytes);
    if (copy != NULL)
        memcpy(copy, s, bytes);
    return copy;
}

StringArray *InitStringArray(StringArray *a)
{
    memset(a, 0, sizeof(*a));
    return a;
}

/* Sets element index to a copy of chars; the array grows to hold it, new slots getting "". */
void SetArrayElement(StringArray *a, int64_t index, const uint16_t *chars)
{
    static const uint16_t empty[1] = {0};
    if (index >= a->capacity) {
        int64_t capacity = a->capacity ? a->capacity : 4;
        while (capacity <= index)
            capacity *= 2;
        uint16_t **data = realloc(a->data, (size_t)capacity * sizeof(uint16_t *));
        if (data == NULL)
            return;
        a->data = data;
        a->capacity = capacity;
    }
    while (a->size <= index)
        a->data[a->size++] = copy16(empty);
    free(a->data[index]);
    a->data[index] = copy16(chars);
}

/* Copies src into dest of size characters; on failure dest becomes "" when it can. */
int wcscpy_s(uint16_t *dest, size_t size, const uint16_t *src)
{
    if (dest == NULL || size == 0)
        return EINVAL;
    if (src == NULL) {
        dest[0] = 0;
        return EINVAL;
    }
    size_t n = length16(src);
    if (n >= size) {
        dest[0] = 0;
        return ERANGE;
    }
    memcpy(dest, src, (n + 1) * sizeof(uint16_t));
    return 0;
}

/* The C runtime's cleanup without leaving the process: flushes the streams. */
void _cexit(void)
{
    fflush(NULL);
    cexit_calls++;
}

/* How often _cexit ran, for the host's side to read. */
int CexitCount(void) { return cexit_calls; }
