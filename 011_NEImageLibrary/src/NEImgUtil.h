/* NEImgUtil: the RAW preview extraction imported by PhoebeGlobal's PhoebeGlobalImage. */
#ifndef NE_IMG_UTIL_H
#define NE_IMG_UTIL_H

#include <stdint.h>

#include "NEExport.h"

NE_EXPORT int NE_API ExtrctRawImageFile(const uint16_t *srcFile, const uint16_t *dstFile);

#endif
