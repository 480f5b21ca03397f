/*
 * Stand-in for IPumngd.dll, the native client of an online IP-geolocation service, which cannot
 * be had here. It makes no network calls: it locates addresses in a small table of its own, whose
 * ranges lie in the documentation blocks and whose names are invented, and signs in any non-empty
 * user ID without checking it. It exports the 31 entry points declared in IPLOC.IPLocFuncs and
 * keeps its state for the whole process. Strings cross as BSTRs: UTF-16, NULL meaning empty.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef WCHAR *BSTR;

#define ALLOWANCE 1000
#define IP(a, b, c, d) ((uint32_t)(a) << 24 | (b) << 16 | (c) << 8 | (d))

typedef struct
{
    uint32_t start, end;
    const char *code, *country, *region, *city, *isp;
} Range;

static const Range table[] = {
    { IP(192, 0, 2, 0), IP(192, 0, 2, 127), "XA", "Arcadia", "Northmarch", "Port Elden", "Elden Telecom" },
    { IP(192, 0, 2, 128), IP(192, 0, 2, 255), "XA", "Arcadia", "Southmarch", "Brightwater", "Brightwater Cable" },
    { IP(198, 51, 100, 0), IP(198, 51, 100, 255), "XB", "Borealis", "Frostreach", "Kell", "Kell Fibre Networks" },
    { IP(203, 0, 113, 0), IP(203, 0, 113, 255), "XC", "Calderra", "Ember Coast", "Ashford", "Ashford Broadband" },
};

typedef struct
{
    WCHAR *ip;
    const Range *range;
} Result;

static WCHAR **queue;
static int queued;
static Result *results;
static int found;
static int loggedOn;
static long requests;
static WCHAR *accountCode, *message;
static int useProxy, useProxyAuthentication, proxyServerPort;
static WCHAR *proxyServerURL, *proxyType, *proxyUserName, *proxyPassword;

static size_t length(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

/* A copy that the caller owns; NULL copies as empty. */
static WCHAR *copy(const WCHAR *s)
{
    size_t n = length(s);
    WCHAR *c = malloc(2 * n + 2);
    memcpy(c, s ? s : c, 2 * n);
    c[n] = 0;
    return c;
}

static void keep(WCHAR **field, const WCHAR *value)
{
    free(*field);
    *field = copy(value);
}

/* One malloc block the marshaler frees: byte length in the 4 bytes before the characters. */
static BSTR allocate(size_t n)
{
    char *block = malloc(8 + 2 * n + 2);
    uint32_t bytes = (uint32_t)(2 * n);
    memcpy(block + 4, &bytes, 4);
    BSTR s = (BSTR)(block + 8);
    s[n] = 0;
    return s;
}

static void put(BSTR *out, const WCHAR *s)
{
    size_t n = length(s);
    *out = allocate(n);
    memcpy(*out, s ? s : *out, 2 * n);
}

static void putText(BSTR *out, const char *s)
{
    size_t n = strlen(s);
    *out = allocate(n);
    for (size_t i = 0; i < n; i++)
        (*out)[i] = (unsigned char)s[i];
}

static void putAddress(BSTR *out, uint32_t ip)
{
    char text[16];
    snprintf(text, sizeof text, "%u.%u.%u.%u", ip >> 24, ip >> 16 & 255, ip >> 8 & 255, ip & 255);
    putText(out, text);
}

static void putNumber(BSTR *out, long n)
{
    char text[24];
    snprintf(text, sizeof text, "%ld", n);
    putText(out, text);
}

/* LastMessage becomes before + name + after. */
static void say(const char *before, const WCHAR *name, const char *after)
{
    size_t a = strlen(before), n = length(name), b = strlen(after);
    free(message);
    message = malloc(2 * (a + n + b) + 2);
    for (size_t i = 0; i < a; i++)
        message[i] = (unsigned char)before[i];
    memcpy(message + a, name ? name : message, 2 * n);
    for (size_t i = 0; i < b; i++)
        message[a + n + i] = (unsigned char)after[i];
    message[a + n + b] = 0;
}

/* A dotted IPv4 address: four decimal parts of up to three digits, each at most 255. */
static int parseAddress(const WCHAR *s, uint32_t *ip)
{
    uint32_t value = 0;
    for (int part = 0; part < 4; part++)
    {
        unsigned n = 0;
        int digits = 0;
        while (digits < 3 && *s >= '0' && *s <= '9')
        {
            n = n * 10 + (*s++ - '0');
            digits++;
        }
        if (digits == 0 || n > 255 || *s != (part < 3 ? '.' : 0))
            return 0;
        if (part < 3)
            s++;
        value = value << 8 | n;
    }
    *ip = value;
    return 1;
}

static const Range *locate(const WCHAR *entry)
{
    uint32_t ip;
    if (!parseAddress(entry, &ip))
        return NULL;
    for (size_t i = 0; i < sizeof table / sizeof table[0]; i++)
        if (ip >= table[i].start && ip <= table[i].end)
            return &table[i];
    return NULL;
}

static void dropResults(void)
{
    for (int i = 0; i < found; i++)
        free(results[i].ip);
    found = 0;
}

void setEnterIP(const WCHAR *value)
{
    queue = realloc(queue, sizeof *queue * (queued + 1));
    queue[queued++] = copy(value);
}

void ClearEnteredIPs(void)
{
    for (int i = 0; i < queued; i++)
        free(queue[i]);
    queued = 0;
}

int Search(void)
{
    dropResults();
    if (!loggedOn)
    {
        say("No user is logged on.", NULL, "");
        return -1;
    }
    results = realloc(results, sizeof *results * (queued + 1));
    for (int i = 0; i < queued; i++)
    {
        const Range *range = locate(queue[i]);
        requests++;
        if (range)
            results[found++] = (Result){ copy(queue[i]), range };
    }
    char text[64];
    snprintf(text, sizeof text, "Located %d of %d addresses.", found, queued);
    say(text, NULL, "");
    return found;
}

void getLastMessage(BSTR *retval) { put(retval, message); }
void getAccumulatedRequests(BSTR *retval) { putNumber(retval, requests); }
void getRemainingRequests(BSTR *retval) { putNumber(retval, ALLOWANCE - requests); }

/* Each result getter leaves the string as it is for an index outside the last Search. */
#define RESULT_GETTER(name, store)                  \
    void name(int index, BSTR *retval)              \
    {                                               \
        if (index >= 0 && index < found)            \
        {                                           \
            const Result *r = &results[index];      \
            store;                                  \
        }                                           \
    }

RESULT_GETTER(getIP, put(retval, r->ip))
RESULT_GETTER(getStartIP, putAddress(retval, r->range->start))
RESULT_GETTER(getEndIP, putAddress(retval, r->range->end))
RESULT_GETTER(getCountryCode, putText(retval, r->range->code))
RESULT_GETTER(getCountryName, putText(retval, r->range->country))
RESULT_GETTER(getRegionName, putText(retval, r->range->region))
RESULT_GETTER(getCityName, putText(retval, r->range->city))
RESULT_GETTER(getISPName, putText(retval, r->range->isp))

void Logon(const WCHAR *UserID, const WCHAR *Password, const WCHAR *Domain)
{
    if (length(UserID) == 0)
    {
        say("A user ID is needed to log on.", NULL, "");
        return;
    }
    loggedOn = 1;
    say("Logged on as ", UserID, ".");
}

void Logoff(void) { loggedOn = 0; }
void setAccountCode(const WCHAR *value) { keep(&accountCode, value); }

int getUseProxy(void) { return useProxy; }
void setuseProxy(int value) { useProxy = value; }
int getUseProxyAuthentication(void) { return useProxyAuthentication; }
void setUseProxyAuthentication(int value) { useProxyAuthentication = value; }
int getProxyServerPort(void) { return proxyServerPort; }
void setProxyServerPort(int value) { proxyServerPort = value; }

void getProxyServerURL(BSTR *retval) { put(retval, proxyServerURL); }
void getProxyType(BSTR *retval) { put(retval, proxyType); }
void getProxyUserName(BSTR *retval) { put(retval, proxyUserName); }
void setProxyPassword(const WCHAR *value) { keep(&proxyPassword, value); }
void setProxyServerURL(const WCHAR *value) { keep(&proxyServerURL, value); }
void setProxyType(const WCHAR *value) { keep(&proxyType, value); }
void setProxyUserName(const WCHAR *value) { keep(&proxyUserName, value); }
