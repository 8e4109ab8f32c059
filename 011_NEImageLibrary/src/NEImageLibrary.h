/* NEImageLibrary: pixel routines imported by PhotoEdit's AlgorithmImportWrapper.
   Booleans are returned as int (Win32 BOOL), as DllImport marshals bool. */
#ifndef NE_IMAGE_LIBRARY_H
#define NE_IMAGE_LIBRARY_H

#include "NEExport.h"

NE_EXPORT int NE_API AdjustBrightnessUsingGamma(void *buf, int size, int widthPixels, int bitCount,
    int blackThreshold, int whiteThreshold, double gamma);
NE_EXPORT int NE_API AdjustColorUsingCMYK(void *buf, int size, int widthPixels, int bitCount,
    int cyan, int magenta, int yellow);
NE_EXPORT int NE_API AutoWhiteBalance(void *buf, int size, int widthPixels, int bitCount);
NE_EXPORT int NE_API AdjustColorUsingGamma(void *buf, int size, int widthPixels, int bitCount,
    int cType, int blackThreshold, int whiteThreshold, double gamma);
NE_EXPORT int *NE_API GetImageHistogram(void *buf, int size, int widthPixels, int bitCount);
NE_EXPORT int NE_API ImageBlend(void *dstBuf, int dstSize, int dstWidthPixels, int dstBitCount,
    void *srcBuf, int srcSize, int srcWidthPixels, int srcBitCount,
    int x, int y, int width, int height, double alpha);
NE_EXPORT int NE_API Mirror(void *dstBuf, int dstSize, int dstWidthPixels, int dstBitCount, int mirrorType);
NE_EXPORT int NE_API Clip(void *srcBuf, int size, int widthPixels, int bitCount,
    void *detBuf, int detSize, int detWidthPixels, int startX, int startY);

#endif
