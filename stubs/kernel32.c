/*
 * Stand-in for the kernel32 calls that Mono on Linux lacks (libkernel32.so): LoadLibrary, GetProcAddress and
 * FreeLibrary, through dlopen, dlsym and dlclose.
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *file_name)
{
    return file_name ? dlopen(file_name, RTLD_NOW) : NULL;
}

void *GetProcAddress(void *module, const char *proc_name)
{
    return module && proc_name ? dlsym(module, proc_name) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
