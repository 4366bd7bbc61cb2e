/*
 * Stand-in for Windows CE's iphlpapi.dll: GetAdaptersInfo only, filled from getifaddrs() with
 * each adapter's name (also its description), MAC address, index, type, IPv4 address and mask,
 * in the IP_ADAPTER_INFO layout that CEAPI declares. No gateway, DHCP or WINS server is reported.
 */
#include <ifaddrs.h>
#include <arpa/inet.h>
#include <net/if.h>
#include <netinet/in.h>
#include <netpacket/packet.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define ERROR_BUFFER_OVERFLOW 111
#define ERROR_NO_DATA 232
#define MIB_IF_TYPE_ETHERNET 6
#define MIB_IF_TYPE_LOOPBACK 24

typedef struct { char String[16]; } IP_ADDRESS_STRING;

typedef struct _IP_ADDR_STRING {
    struct _IP_ADDR_STRING *Next;
    IP_ADDRESS_STRING IpAddress;
    IP_ADDRESS_STRING IpMask;
    int32_t Context;
} IP_ADDR_STRING;

typedef struct _IP_ADAPTER_INFO {
    struct _IP_ADAPTER_INFO *Next;
    int32_t ComboIndex;
    char AdapterName[256 + 4];
    char AdapterDescription[128 + 4];
    uint32_t AddressLength;
    uint8_t Address[8];
    int32_t Index;
    uint32_t Type;
    uint32_t DhcpEnabled;
    void *CurrentIpAddress;
    IP_ADDR_STRING IpAddressList;
    IP_ADDR_STRING GatewayList;
    IP_ADDR_STRING DhcpServer;
    int32_t HaveWins;
    IP_ADDR_STRING PrimaryWinsServer;
    IP_ADDR_STRING SecondaryWinsServer;
    int32_t LeaseObtained;
    int32_t LeaseExpires;
} IP_ADAPTER_INFO;

/* One entry for each interface with an IPv4 address. */
int GetAdaptersInfo(IP_ADAPTER_INFO *info, int64_t *size)
{
    struct ifaddrs *all, *a, *b;
    int64_t needed = 0;
    IP_ADAPTER_INFO *previous = NULL;

    if (getifaddrs(&all) != 0)
        return ERROR_NO_DATA;
    for (a = all; a; a = a->ifa_next)
        if (a->ifa_addr && a->ifa_addr->sa_family == AF_INET)
            needed += sizeof(IP_ADAPTER_INFO);
    if (needed == 0) {
        freeifaddrs(all);
        return ERROR_NO_DATA;
    }
    if (info == NULL || *size < needed) {
        *size = needed;
        freeifaddrs(all);
        return ERROR_BUFFER_OVERFLOW;
    }
    memset(info, 0, needed);
    for (a = all; a; a = a->ifa_next) {
        if (!a->ifa_addr || a->ifa_addr->sa_family != AF_INET)
            continue;
        if (previous)
            previous->Next = info;
        snprintf(info->AdapterName, sizeof(info->AdapterName), "%s", a->ifa_name);
        snprintf(info->AdapterDescription, sizeof(info->AdapterDescription), "%s", a->ifa_name);
        info->Index = info->ComboIndex = (int32_t)if_nametoindex(a->ifa_name);
        info->Type = (a->ifa_flags & IFF_LOOPBACK) ? MIB_IF_TYPE_LOOPBACK : MIB_IF_TYPE_ETHERNET;
        inet_ntop(AF_INET, &((struct sockaddr_in *)a->ifa_addr)->sin_addr,
                  info->IpAddressList.IpAddress.String, 16);
        if (a->ifa_netmask)
            inet_ntop(AF_INET, &((struct sockaddr_in *)a->ifa_netmask)->sin_addr,
                      info->IpAddressList.IpMask.String, 16);
        for (b = all; b; b = b->ifa_next) {
            if (b->ifa_addr && b->ifa_addr->sa_family == AF_PACKET &&
                strcmp(b->ifa_name, a->ifa_name) == 0) {
                struct sockaddr_ll *link = (struct sockaddr_ll *)b->ifa_addr;
                info->AddressLength = link->sll_halen <= 8 ? link->sll_halen : 8;
                memcpy(info->Address, link->sll_addr, info->AddressLength);
            }
        }
        previous = info++;
    }
    freeifaddrs(all);
    return 0;
}
