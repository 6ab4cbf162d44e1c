/*
 * Stand-in for the native MELVENIX.Sesam.SifApi.IO.Native.FunctionInvoker.dll, through which
 * 073's SesamDataAdminInput/Output entry points call back the functions a native host hands them
 * (buffer allocation, error text, table of contents). Each InvokeFunction calls the given
 * function pointer with the given arguments and returns what it returns.
 */
#include <stdint.h>

#if defined(_WIN32)
#define INVOKER_EXPORT __declspec(dllexport)
#else
#define INVOKER_EXPORT __attribute__((visibility("default")))
#endif

typedef void *(*FunctionA)(int32_t);
typedef void *(*FunctionB)(int32_t, int32_t);
typedef void *(*FunctionC)(int64_t, int64_t, int64_t, int64_t);

INVOKER_EXPORT void *InvokeFunctionA(FunctionA func, int32_t param1)
{
    return func(param1);
}

INVOKER_EXPORT void *InvokeFunctionB(FunctionB func, int32_t param1, int32_t param2)
{
    return func(param1, param2);
}

INVOKER_EXPORT void *InvokeFunctionC(FunctionC func, int64_t param1, int64_t param2, int64_t param3, int64_t param4)
{
    return func(param1, param2, param3, param4);
}
