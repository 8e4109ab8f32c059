/* Export and calling convention of the native libraries: the Winapi convention that a plain
   DllImport expects, stdcall on Windows and the platform's C convention elsewhere. */
#ifndef NE_EXPORT_H
#define NE_EXPORT_H

#if defined(_WIN32)
#define NE_EXPORT __declspec(dllexport)
#define NE_API __stdcall
#else
#define NE_EXPORT __attribute__((visibility("default")))
#define NE_API
#endif

#endif
