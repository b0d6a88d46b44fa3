/*
 * A stand-in for the few Windows LSA calls (advapi32) and LocalFree (kernel32) that
 * TorriRa's P2P/SecurityIdentifierHelper makes to read the machine's SID, for Mono on Linux.
 * Mono maps the DLL names onto this library through braneZa.Sdk.dll.config (a dllmap).
 *
 * The machine SID is S-1-5-21-a-b-c, with a, b and c taken from /etc/machine-id (the
 * machine's own identity on Linux), so it stays the same on one machine and differs between
 * machines; the account domain name is the host name.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define STATUS_SUCCESS 0
#define STATUS_INVALID_PARAMETER ((int32_t)0xC000000D)
#define STATUS_NO_MEMORY ((int32_t)0xC0000017)
#define STATUS_INVALID_INFO_CLASS ((int32_t)0xC0000003)
#define POLICY_ACCOUNT_DOMAIN_INFORMATION 5

typedef struct { uint16_t Length, MaximumLength; uint16_t *Buffer; } LSA_UNICODE_STRING;
typedef struct { LSA_UNICODE_STRING DomainName; void *DomainSid; } POLICY_ACCOUNT_DOMAIN_INFO;

/* A policy handle: nothing to hold but a marker that it was opened here. */
static const char policy_marker[] = "local-policy";

int32_t LsaOpenPolicy(void *system_name, void *object_attributes, uint32_t desired_access, void **policy_handle)
{
    (void)object_attributes; (void)desired_access;
    if (policy_handle == NULL) return STATUS_INVALID_PARAMETER;
    if (system_name != NULL) { *policy_handle = NULL; return STATUS_INVALID_PARAMETER; } /* only the local machine */
    *policy_handle = (void *)policy_marker;
    return STATUS_SUCCESS;
}

int32_t LsaClose(void *handle)
{
    return handle == policy_marker ? STATUS_SUCCESS : STATUS_INVALID_PARAMETER;
}

int32_t LsaFreeMemory(void *buffer)
{
    free(buffer);
    return STATUS_SUCCESS;
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}

/* The three 32-bit sub-authorities of the machine's domain SID. */
static void machine_subauthorities(uint32_t sub[3])
{
    unsigned char id[16] = {0};
    char line[128] = {0};
    FILE *f = fopen("/etc/machine-id", "r");
    if (f == NULL) f = fopen("/var/lib/dbus/machine-id", "r");
    if (f != NULL && fgets(line, sizeof line, f) != NULL) {
        for (int i = 0; i < 16 && isxdigit((unsigned char)line[2 * i]) && isxdigit((unsigned char)line[2 * i + 1]); i++) {
            unsigned int b;
            sscanf(line + 2 * i, "%2x", &b);
            id[i] = (unsigned char)b;
        }
    } else {
        /* no machine id: the host name, hashed (FNV-1a) */
        char host[256] = {0};
        gethostname(host, sizeof host - 1);
        uint32_t h = 2166136261u;
        for (int i = 0; i < 16; i++) {
            for (char *p = host; *p; p++) h = (h ^ (unsigned char)*p) * 16777619u;
            h = (h ^ (uint32_t)i) * 16777619u;
            id[i] = (unsigned char)(h >> 24);
        }
    }
    if (f != NULL) fclose(f);
    for (int i = 0; i < 3; i++)
        sub[i] = (uint32_t)id[4 * i] << 24 | (uint32_t)id[4 * i + 1] << 16 | (uint32_t)id[4 * i + 2] << 8 | id[4 * i + 3];
}

int32_t LsaQueryInformationPolicy(void *policy_handle, int32_t information_class, void **buffer)
{
    if (buffer == NULL || policy_handle != policy_marker) return STATUS_INVALID_PARAMETER;
    *buffer = NULL;
    if (information_class != POLICY_ACCOUNT_DOMAIN_INFORMATION) return STATUS_INVALID_INFO_CLASS;

    char host[256] = {0};
    gethostname(host, sizeof host - 1);
    char *dot = strchr(host, '.');
    if (dot) *dot = 0;
    size_t n = strlen(host);

    /* one block: the structure, the SID (revision 1, 4 sub-authorities, authority 5), the name */
    size_t sid_size = 8 + 4 * 4;
    POLICY_ACCOUNT_DOMAIN_INFO *info = calloc(1, sizeof *info + sid_size + 2 * (n + 1));
    if (info == NULL) return STATUS_NO_MEMORY;
    unsigned char *sid = (unsigned char *)(info + 1);
    uint16_t *name = (uint16_t *)(sid + sid_size);

    uint32_t sub[4] = {21, 0, 0, 0};
    machine_subauthorities(sub + 1);
    sid[0] = 1; sid[1] = 4; sid[7] = 5;
    for (int i = 0; i < 4; i++) memcpy(sid + 8 + 4 * i, &sub[i], 4); /* little-endian, as Windows stores them */

    for (size_t i = 0; i < n; i++) name[i] = (uint16_t)toupper((unsigned char)host[i]);
    info->DomainName.Length = (uint16_t)(2 * n);
    info->DomainName.MaximumLength = (uint16_t)(2 * (n + 1));
    info->DomainName.Buffer = name;
    info->DomainSid = sid;
    *buffer = info;
    return STATUS_SUCCESS;
}

/* Writes S-R-I-S1-S2-... into a new string the caller frees with LocalFree; nonzero on success. */
int32_t ConvertSidToStringSidA(const unsigned char *sid, char **string_sid)
{
    if (sid == NULL || string_sid == NULL || sid[0] != 1 || sid[1] > 15) return 0;
    uint64_t authority = 0;
    for (int i = 2; i < 8; i++) authority = authority << 8 | sid[i];
    char *s = malloc(32 + 11 * sid[1]);
    if (s == NULL) return 0;
    int len = sprintf(s, "S-%u-%llu", sid[0], (unsigned long long)authority);
    for (int i = 0; i < sid[1]; i++) {
        uint32_t v;
        memcpy(&v, sid + 8 + 4 * i, 4);
        len += sprintf(s + len, "-%u", v);
    }
    *string_sid = s;
    return 1;
}

int32_t ConvertSidToStringSid(const unsigned char *sid, char **string_sid)
{
    return ConvertSidToStringSidA(sid, string_sid);
}
