/*
 * NEImgUtil: writes the preview JPEG that a camera RAW file carries (NEF, CR2, ARW, DNG, ...)
 * to a file of its own, for the thumbnail cache of PhoebeGlobal.
 *
 * RAW files keep one or more JPEG previews beside the sensor data; the largest picture JPEG in
 * the file is taken. Only DCT JPEGs (baseline, extended, progressive) count: the lossless JPEG
 * streams some makers use for the sensor data itself are skipped.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "NEImgUtil.h"

#if defined(_WIN32)
#include <wchar.h>
#endif

/*
 * Length of the JPEG at data (FF D8) up to and including its EOI, or 0 when it is not a whole
 * DCT JPEG with a frame and a scan.
 */
static size_t NE_JpegLength(const unsigned char *data, size_t length)
{
    size_t pos = 2;
    int hasFrame = 0;
    int hasScan = 0;

    if (length < 4 || data[0] != 0xFF || data[1] != 0xD8)
    {
        return 0;
    }
    for (;;)
    {
        unsigned char marker;
        size_t segment;

        if (pos + 2 > length || data[pos] != 0xFF)
        {
            return 0;
        }
        /* Fill bytes before a marker. */
        while (pos + 2 < length && data[pos + 1] == 0xFF)
        {
            pos++;
        }
        marker = data[pos + 1];
        pos += 2;
        if (marker == 0xD9)
        {
            return (hasFrame && hasScan) ? pos : 0;
        }
        if (marker == 0x00 || marker == 0xD8)
        {
            return 0;
        }
        if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
        {
            continue;
        }
        if (pos + 2 > length)
        {
            return 0;
        }
        segment = ((size_t)data[pos] << 8) | data[pos + 1];
        if (segment < 2 || pos + segment > length)
        {
            return 0;
        }
        /* Start of frame (C4, C8 and CC are tables, not frames). */
        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
        {
            if (marker > 0xC2)
            {
                return 0;
            }
            hasFrame = 1;
        }
        pos += segment;
        if (marker == 0xDA)
        {
            if (!hasFrame)
            {
                return 0;
            }
            hasScan = 1;
            /* Entropy-coded data runs to the next marker other than stuffing (FF 00) or a restart. */
            while (pos + 1 < length &&
                !(data[pos] == 0xFF && data[pos + 1] != 0x00 && !(data[pos + 1] >= 0xD0 && data[pos + 1] <= 0xD7)))
            {
                pos++;
            }
        }
    }
}

#if defined(_WIN32)
static FILE *NE_Open(const uint16_t *path, const wchar_t *mode)
{
    return _wfopen((const wchar_t *)path, mode);
}

static int NE_Remove(const uint16_t *path)
{
    return _wremove((const wchar_t *)path);
}
#else
/* The UTF-16 path as UTF-8, with the program's backslashes as slashes; NULL when it is not valid. */
static char *NE_Utf8Path(const uint16_t *path)
{
    size_t count = 0;
    size_t i;
    size_t o = 0;
    char *result;

    while (path[count] != 0)
    {
        count++;
    }
    result = (char *)malloc(count * 3 + 1);
    if (result == NULL)
    {
        return NULL;
    }
    for (i = 0; i < count; i++)
    {
        unsigned long c = path[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < count && path[i + 1] >= 0xDC00 && path[i + 1] <= 0xDFFF)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (path[i + 1] - 0xDC00);
            i++;
        }
        else if (c >= 0xD800 && c <= 0xDFFF)
        {
            free(result);
            return NULL;
        }
        if (c == '\\')
        {
            c = '/';
        }
        if (c < 0x80)
        {
            result[o++] = (char)c;
        }
        else if (c < 0x800)
        {
            result[o++] = (char)(0xC0 | (c >> 6));
            result[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            result[o++] = (char)(0xE0 | (c >> 12));
            result[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            result[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            result[o++] = (char)(0xF0 | (c >> 18));
            result[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            result[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            result[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    result[o] = 0;
    return result;
}

static FILE *NE_Open(const uint16_t *path, const char *mode)
{
    FILE *file;
    char *utf8 = NE_Utf8Path(path);

    if (utf8 == NULL)
    {
        return NULL;
    }
    file = fopen(utf8, mode);
    free(utf8);
    return file;
}

static int NE_Remove(const uint16_t *path)
{
    int result;
    char *utf8 = NE_Utf8Path(path);

    if (utf8 == NULL)
    {
        return -1;
    }
    result = remove(utf8);
    free(utf8);
    return result;
}
#endif

#if defined(_WIN32)
#define NE_MODE_READ L"rb"
#define NE_MODE_WRITE L"wb"
#else
#define NE_MODE_READ "rb"
#define NE_MODE_WRITE "wb"
#endif

/* Reads the whole file; NULL when it cannot be read or is empty. */
static unsigned char *NE_ReadFile(const uint16_t *path, size_t *length)
{
    FILE *file = NE_Open(path, NE_MODE_READ);
    unsigned char *data = NULL;
    long size;

    if (file == NULL)
    {
        return NULL;
    }
    if (fseek(file, 0, SEEK_END) == 0 && (size = ftell(file)) > 0 && fseek(file, 0, SEEK_SET) == 0)
    {
        data = (unsigned char *)malloc((size_t)size);
        if (data != NULL && fread(data, 1, (size_t)size, file) != (size_t)size)
        {
            free(data);
            data = NULL;
        }
        *length = (size_t)size;
    }
    fclose(file);
    return data;
}

/*
 * Writes the largest preview JPEG of srcFile to dstFile. Returns 1 when it is written; 0 when
 * the file cannot be read, holds no such JPEG or the destination cannot be written, in which
 * case no destination file is left.
 */
NE_EXPORT int NE_API ExtrctRawImageFile(const uint16_t *srcFile, const uint16_t *dstFile)
{
    unsigned char *data;
    size_t length = 0;
    size_t pos;
    size_t bestStart = 0;
    size_t bestLength = 0;
    FILE *out;
    int written;

    if (srcFile == NULL || dstFile == NULL)
    {
        return 0;
    }
    data = NE_ReadFile(srcFile, &length);
    if (data == NULL)
    {
        return 0;
    }
    for (pos = 0; pos + 3 < length; pos++)
    {
        if (data[pos] == 0xFF && data[pos + 1] == 0xD8 && data[pos + 2] == 0xFF)
        {
            size_t jpegLength = NE_JpegLength(data + pos, length - pos);
            if (jpegLength > 0)
            {
                if (jpegLength > bestLength)
                {
                    bestStart = pos;
                    bestLength = jpegLength;
                }
                /* A smaller JPEG inside this one (an EXIF thumbnail) is not wanted. */
                pos += jpegLength - 1;
            }
        }
    }
    if (bestLength == 0)
    {
        free(data);
        return 0;
    }

    out = NE_Open(dstFile, NE_MODE_WRITE);
    if (out == NULL)
    {
        free(data);
        return 0;
    }
    written = fwrite(data + bestStart, 1, bestLength, out) == bestLength;
    if (fclose(out) != 0)
    {
        written = 0;
    }
    free(data);
    if (!written)
    {
        NE_Remove(dstFile);
        return 0;
    }
    return 1;
}
