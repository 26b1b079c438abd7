/*
 * Stand-in for the Iphlpapi calls that Mono on Linux lacks (libIphlpapi.so): ConvertInterfaceIndexToLuid and
 * ConvertInterfaceLuidToGuid, for the network interfaces of this machine. The LUID holds the interface index
 * (bits 24 to 47) and the type 6 (Ethernet, bits 48 to 63); the GUID holds the index and the interface name.
 */
#include <net/if.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87

int ConvertInterfaceIndexToLuid(unsigned int interface_index, unsigned long long *luid)
{
    char name[IF_NAMESIZE];
    if (!luid)
        return ERROR_INVALID_PARAMETER;
    if (!if_indextoname(interface_index, name))
        return ERROR_FILE_NOT_FOUND;
    *luid = (6ULL << 48) | ((unsigned long long)interface_index << 24);
    return ERROR_SUCCESS;
}

int ConvertInterfaceLuidToGuid(const unsigned long long *luid, unsigned char *guid)
{
    char name[IF_NAMESIZE] = "";
    if (!luid || !guid)
        return ERROR_INVALID_PARAMETER;
    unsigned int interface_index = (unsigned int)((*luid >> 24) & 0xFFFFFF);
    if (!if_indextoname(interface_index, name))
        return ERROR_FILE_NOT_FOUND;
    memset(guid, 0, 16);
    memcpy(guid, &interface_index, 4);
    memcpy(guid + 4, name, strnlen(name, 12));
    return ERROR_SUCCESS;
}
