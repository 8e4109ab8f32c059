/*
 * NEImageLibrary: the pixel routines that PhotoEdit's AlgorithmImportWrapper imports.
 *
 * Every routine works in place on a buffer locked from a System.Drawing bitmap: rows top-down,
 * each row padded to a multiple of 4 bytes (the GDI+ stride), pixels stored B, G, R (and A for
 * 32 bits). The caller passes the buffer's size in bytes (height * stride), its width in pixels
 * and its bits per pixel (24 or 32); the height follows from these. A routine returns 0 (false)
 * when these do not describe a whole buffer or a parameter is out of its range, and leaves the
 * pixels as they were.
 */
#include <math.h>
#include <stddef.h>
#include <string.h>

#include "NEImageLibrary.h"

/* Byte offsets of the colour channels inside a pixel. */
#define NE_B 0
#define NE_G 1
#define NE_R 2
#define NE_A 3

/* ChannelType in PhotoEdit: all three, then red, green, blue. */
#define NE_CHANNEL_RGB 0
#define NE_CHANNEL_R 1
#define NE_CHANNEL_G 2
#define NE_CHANNEL_B 3

/* MirrorType in PhotoEdit. */
#define NE_MIRROR_NONE 0
#define NE_MIRROR_VERTICAL 1
#define NE_MIRROR_HORIZONTAL 2

#if defined(_MSC_VER)
#define NE_THREAD_LOCAL __declspec(thread)
#else
#define NE_THREAD_LOCAL __thread
#endif

/* One buffer as the caller describes it. */
typedef struct NEImage
{
    unsigned char *bits;
    int width;
    int height;
    int stride;
    int bytesPerPixel;
} NEImage;

/* Fills img from the caller's description; 0 when it does not fit a whole buffer. */
static int NE_Describe(NEImage *img, void *buf, int size, int widthPixels, int bitCount)
{
    long long stride;

    if (buf == NULL || size <= 0 || widthPixels <= 0 || (bitCount != 24 && bitCount != 32))
    {
        return 0;
    }
    stride = (((long long)widthPixels * bitCount + 31) / 32) * 4;
    if (stride > size || size % stride != 0)
    {
        return 0;
    }
    img->bits = (unsigned char *)buf;
    img->width = widthPixels;
    img->stride = (int)stride;
    img->height = (int)(size / stride);
    img->bytesPerPixel = bitCount / 8;
    return 1;
}

static unsigned char *NE_Pixel(const NEImage *img, int x, int y)
{
    return img->bits + (size_t)y * img->stride + (size_t)x * img->bytesPerPixel;
}

static unsigned char NE_Clamp(double value)
{
    if (value <= 0.0)
    {
        return 0;
    }
    if (value >= 255.0)
    {
        return 255;
    }
    return (unsigned char)(value + 0.5);
}

/*
 * Levels table: values up to blackThreshold become 0, from whiteThreshold on 255, and the range
 * between is stretched to 0..255 and raised to 1/gamma, so a gamma above 1 brightens the
 * midtones and one below 1 darkens them.
 */
static int NE_LevelsTable(unsigned char table[256], int blackThreshold, int whiteThreshold, double gamma)
{
    int i;

    if (blackThreshold < 0 || whiteThreshold > 255 || blackThreshold >= whiteThreshold || !(gamma > 0.0))
    {
        return 0;
    }
    for (i = 0; i < 256; i++)
    {
        if (i <= blackThreshold)
        {
            table[i] = 0;
        }
        else if (i >= whiteThreshold)
        {
            table[i] = 255;
        }
        else
        {
            double v = (double)(i - blackThreshold) / (double)(whiteThreshold - blackThreshold);
            table[i] = NE_Clamp(pow(v, 1.0 / gamma) * 255.0);
        }
    }
    return 1;
}

/* Maps the colour channels of every pixel through one table each; alpha is kept. */
static void NE_ApplyTables(const NEImage *img, const unsigned char *tableR, const unsigned char *tableG, const unsigned char *tableB)
{
    int x;
    int y;

    for (y = 0; y < img->height; y++)
    {
        for (x = 0; x < img->width; x++)
        {
            unsigned char *p = NE_Pixel(img, x, y);
            p[NE_R] = tableR[p[NE_R]];
            p[NE_G] = tableG[p[NE_G]];
            p[NE_B] = tableB[p[NE_B]];
        }
    }
}

NE_EXPORT int NE_API AdjustBrightnessUsingGamma(void *buf, int size, int widthPixels, int bitCount,
    int blackThreshold, int whiteThreshold, double gamma)
{
    NEImage img;
    unsigned char table[256];

    if (!NE_Describe(&img, buf, size, widthPixels, bitCount) || !NE_LevelsTable(table, blackThreshold, whiteThreshold, gamma))
    {
        return 0;
    }
    NE_ApplyTables(&img, table, table, table);
    return 1;
}

/*
 * Colour balance: cyan takes from red, magenta from green, yellow from blue (a negative amount
 * adds), in channel levels; results are held to 0..255.
 */
NE_EXPORT int NE_API AdjustColorUsingCMYK(void *buf, int size, int widthPixels, int bitCount,
    int cyan, int magenta, int yellow)
{
    NEImage img;
    unsigned char tableR[256];
    unsigned char tableG[256];
    unsigned char tableB[256];
    int i;

    if (!NE_Describe(&img, buf, size, widthPixels, bitCount))
    {
        return 0;
    }
    for (i = 0; i < 256; i++)
    {
        tableR[i] = NE_Clamp((double)i - cyan);
        tableG[i] = NE_Clamp((double)i - magenta);
        tableB[i] = NE_Clamp((double)i - yellow);
    }
    NE_ApplyTables(&img, tableR, tableG, tableB);
    return 1;
}

/*
 * Grey-world white balance: each colour channel is scaled so that its mean over the image
 * equals the mean of the three, which makes an evenly tinted grey neutral. A channel whose mean
 * is 0 is left as it is.
 */
NE_EXPORT int NE_API AutoWhiteBalance(void *buf, int size, int widthPixels, int bitCount)
{
    NEImage img;
    double sum[3] = { 0.0, 0.0, 0.0 };
    double grey;
    unsigned char table[3][256];
    int c;
    int i;
    int x;
    int y;

    if (!NE_Describe(&img, buf, size, widthPixels, bitCount))
    {
        return 0;
    }
    for (y = 0; y < img.height; y++)
    {
        for (x = 0; x < img.width; x++)
        {
            unsigned char *p = NE_Pixel(&img, x, y);
            sum[NE_B] += p[NE_B];
            sum[NE_G] += p[NE_G];
            sum[NE_R] += p[NE_R];
        }
    }
    grey = (sum[0] + sum[1] + sum[2]) / 3.0;
    for (c = 0; c < 3; c++)
    {
        double gain = sum[c] > 0.0 ? grey / sum[c] : 1.0;
        for (i = 0; i < 256; i++)
        {
            table[c][i] = NE_Clamp(i * gain);
        }
    }
    NE_ApplyTables(&img, table[NE_R], table[NE_G], table[NE_B]);
    return 1;
}

/* Levels and gamma as in AdjustBrightnessUsingGamma, on the channel cType names (0: all three). */
NE_EXPORT int NE_API AdjustColorUsingGamma(void *buf, int size, int widthPixels, int bitCount,
    int cType, int blackThreshold, int whiteThreshold, double gamma)
{
    NEImage img;
    unsigned char identity[256];
    unsigned char table[256];
    int i;

    if (cType < NE_CHANNEL_RGB || cType > NE_CHANNEL_B)
    {
        return 0;
    }
    if (!NE_Describe(&img, buf, size, widthPixels, bitCount) || !NE_LevelsTable(table, blackThreshold, whiteThreshold, gamma))
    {
        return 0;
    }
    for (i = 0; i < 256; i++)
    {
        identity[i] = (unsigned char)i;
    }
    NE_ApplyTables(&img,
        (cType == NE_CHANNEL_RGB || cType == NE_CHANNEL_R) ? table : identity,
        (cType == NE_CHANNEL_RGB || cType == NE_CHANNEL_G) ? table : identity,
        (cType == NE_CHANNEL_RGB || cType == NE_CHANNEL_B) ? table : identity);
    return 1;
}

/*
 * Histogram: 4 x 256 Int32 counts in ChannelType order: luminance (0.299 R + 0.587 G +
 * 0.114 B), then red, green, blue. The table belongs to the library and to the calling thread;
 * it holds until that thread's next call. NULL when the buffer is not valid.
 */
static NE_THREAD_LOCAL int s_Histogram[4][256];

NE_EXPORT int *NE_API GetImageHistogram(void *buf, int size, int widthPixels, int bitCount)
{
    NEImage img;
    int x;
    int y;

    if (!NE_Describe(&img, buf, size, widthPixels, bitCount))
    {
        return NULL;
    }
    memset(s_Histogram, 0, sizeof(s_Histogram));
    for (y = 0; y < img.height; y++)
    {
        for (x = 0; x < img.width; x++)
        {
            unsigned char *p = NE_Pixel(&img, x, y);
            int luminance = (299 * p[NE_R] + 587 * p[NE_G] + 114 * p[NE_B] + 500) / 1000;
            s_Histogram[NE_CHANNEL_RGB][luminance]++;
            s_Histogram[NE_CHANNEL_R][p[NE_R]]++;
            s_Histogram[NE_CHANNEL_G][p[NE_G]]++;
            s_Histogram[NE_CHANNEL_B][p[NE_B]]++;
        }
    }
    return &s_Histogram[0][0];
}

/*
 * Blends the source into the destination's rectangle (x, y, width, height), the source read
 * from its top-left: dst = dst + (src - dst) * a, where a is alpha (0..1) times the source
 * pixel's own alpha when it has one. The destination's alpha is composed the same way. The
 * rectangle is cut to the destination and to the source's size.
 */
NE_EXPORT int NE_API ImageBlend(void *dstBuf, int dstSize, int dstWidthPixels, int dstBitCount,
    void *srcBuf, int srcSize, int srcWidthPixels, int srcBitCount,
    int x, int y, int width, int height, double alpha)
{
    NEImage dst;
    NEImage src;
    int left;
    int top;
    int right;
    int bottom;
    int i;
    int j;

    if (!NE_Describe(&dst, dstBuf, dstSize, dstWidthPixels, dstBitCount) || !NE_Describe(&src, srcBuf, srcSize, srcWidthPixels, srcBitCount))
    {
        return 0;
    }
    if (width <= 0 || height <= 0 || !(alpha >= 0.0 && alpha <= 1.0))
    {
        return 0;
    }
    if (width > src.width)
    {
        width = src.width;
    }
    if (height > src.height)
    {
        height = src.height;
    }
    left = x < 0 ? 0 : x;
    top = y < 0 ? 0 : y;
    right = (long long)x + width > dst.width ? dst.width : x + width;
    bottom = (long long)y + height > dst.height ? dst.height : y + height;

    for (j = top; j < bottom; j++)
    {
        for (i = left; i < right; i++)
        {
            unsigned char *d = NE_Pixel(&dst, i, j);
            const unsigned char *s = NE_Pixel(&src, i - x, j - y);
            double a = alpha;
            if (src.bytesPerPixel == 4)
            {
                a = alpha * s[NE_A] / 255.0;
            }
            d[NE_B] = NE_Clamp(d[NE_B] + (s[NE_B] - d[NE_B]) * a);
            d[NE_G] = NE_Clamp(d[NE_G] + (s[NE_G] - d[NE_G]) * a);
            d[NE_R] = NE_Clamp(d[NE_R] + (s[NE_R] - d[NE_R]) * a);
            if (dst.bytesPerPixel == 4)
            {
                d[NE_A] = NE_Clamp(d[NE_A] + (255 - d[NE_A]) * a);
            }
        }
    }
    return 1;
}

/* Horizontal swaps left and right, Vertical top and bottom; NONE leaves the image. */
NE_EXPORT int NE_API Mirror(void *dstBuf, int dstSize, int dstWidthPixels, int dstBitCount, int mirrorType)
{
    NEImage img;
    unsigned char pixel[4];
    int x;
    int y;

    if (!NE_Describe(&img, dstBuf, dstSize, dstWidthPixels, dstBitCount))
    {
        return 0;
    }
    if (mirrorType == NE_MIRROR_HORIZONTAL)
    {
        for (y = 0; y < img.height; y++)
        {
            for (x = 0; x < img.width / 2; x++)
            {
                unsigned char *a = NE_Pixel(&img, x, y);
                unsigned char *b = NE_Pixel(&img, img.width - 1 - x, y);
                memcpy(pixel, a, img.bytesPerPixel);
                memcpy(a, b, img.bytesPerPixel);
                memcpy(b, pixel, img.bytesPerPixel);
            }
        }
    }
    else if (mirrorType == NE_MIRROR_VERTICAL)
    {
        for (y = 0; y < img.height / 2; y++)
        {
            unsigned char *a = NE_Pixel(&img, 0, y);
            unsigned char *b = NE_Pixel(&img, 0, img.height - 1 - y);
            for (x = 0; x < img.stride; x++)
            {
                unsigned char t = a[x];
                a[x] = b[x];
                b[x] = t;
            }
        }
    }
    else if (mirrorType != NE_MIRROR_NONE)
    {
        return 0;
    }
    return 1;
}

/*
 * Copies the destination's size out of the source, from (startX, startY); both buffers have
 * bitCount bits per pixel. 0 when that rectangle is not wholly inside the source.
 */
NE_EXPORT int NE_API Clip(void *srcBuf, int size, int widthPixels, int bitCount,
    void *detBuf, int detSize, int detWidthPixels, int startX, int startY)
{
    NEImage src;
    NEImage dst;
    int y;

    if (!NE_Describe(&src, srcBuf, size, widthPixels, bitCount) || !NE_Describe(&dst, detBuf, detSize, detWidthPixels, bitCount))
    {
        return 0;
    }
    if (startX < 0 || startY < 0 || (long long)startX + dst.width > src.width || (long long)startY + dst.height > src.height)
    {
        return 0;
    }
    for (y = 0; y < dst.height; y++)
    {
        memcpy(NE_Pixel(&dst, 0, y), NE_Pixel(&src, startX, startY + y), (size_t)dst.width * dst.bytesPerPixel);
    }
    return 1;
}
