/*
 * Stand-in for the native Sestra solver engine (Sestra.dll), which is not rebuilt here.
 * It takes the SestraMain call that 128's launcher makes, reports the pre/post-processor path it
 * was handed, and returns a result code (0: the call was taken). It solves nothing.
 */
#include <stdio.h>

#if defined(_WIN32)
#define SESTRA_EXPORT __declspec(dllexport)
#else
#define SESTRA_EXPORT __attribute__((visibility("default")))
#endif

SESTRA_EXPORT int SestraMain(const char *prepostPath)
{
    printf("Sestra engine stand-in: prepost '%s'\n", prepostPath ? prepostPath : "");
    fflush(stdout);
    return 0;
}
