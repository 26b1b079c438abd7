/*
 * Stand-in for the Vocom locate and config DLLs and for the units behind them (libvocomsim.so).
 *
 * The units are read from the file that the environment variable VOCOM_STUB_UNITS names, read anew whenever
 * that name changes. The file holds blocks of Name=Value lines split by empty lines ('#' starts a comment):
 * a block starting with SerialNumber= is a unit, with the names of the Multicast2/DeviceStatus fields;
 * SectionID= starts a channel-mapping section (Mode, Object, Name); Module= a log module (Level).
 * Names with a dot are the stand-in's own and not listed: Config.X is the unit's configuration
 * (X also listed where the unit has it), Backup.X the configuration before the last change,
 * Sim.RebootTime the milliseconds a reboot keeps the unit off the list (1000), Sim.WiFi the networks
 * it sees, Sim.CountryCode and Sim.Certificate what was set.
 * A firmware package is a zip whose VERSION_INFO entry (stored or deflated) has the line APP=<version>:<file>.
 * A unit on WLAN paired to another tester (IsPaired=Other) refuses the config calls while the pairing check is on.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <zlib.h>

/* LocateApiResult */
#define LOCATE_SUCCESS 0
#define LOCATE_ERROR 1
#define LOCATE_MISSING 2

/* ConfigApiResult */
#define CONFIG_SUCCESS 0
#define CONFIG_UNKNOWN 1
#define CONFIG_NULL_POINTER 2
#define CONFIG_MISSING 3
#define CONFIG_MISSMATCH 4
#define CONFIG_NO_CERTIFICATE 5
#define CONFIG_NO_PACKAGES_INFORMATION 6
#define CONFIG_INVALID_CLIENT 7
#define CONFIG_COMPLETE_RECEIVED 12

#define MAX_BLOCKS 32
#define MAX_PAIRS 128

typedef struct { char name[48]; char value[208]; } pair_t;
typedef struct { int count; pair_t pairs[MAX_PAIRS]; long long away_until; } block_t;
typedef int (*progress_t)(const char *text);

static block_t blocks[MAX_BLOCKS];
static int block_count;
static char loaded_path[1024];
static int pairing_check_disabled;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

static const char *get(const block_t *b, const char *name)
{
    for (int i = 0; i < b->count; i++)
        if (strcmp(b->pairs[i].name, name) == 0)
            return b->pairs[i].value;
    return NULL;
}

static void set(block_t *b, const char *name, const char *value)
{
    pair_t *p = NULL;
    for (int i = 0; i < b->count && !p; i++)
        if (strcmp(b->pairs[i].name, name) == 0)
            p = &b->pairs[i];
    if (!p && b->count < MAX_PAIRS) {
        p = &b->pairs[b->count++];
        snprintf(p->name, sizeof p->name, "%s", name);
    }
    if (p)
        snprintf(p->value, sizeof p->value, "%s", value);
}

/* The block whose first line is kind=value. */
static block_t *find(const char *kind, const char *value)
{
    for (int i = 0; i < block_count; i++)
        if (blocks[i].count && strcmp(blocks[i].pairs[0].name, kind) == 0 && strcmp(blocks[i].pairs[0].value, value) == 0)
            return &blocks[i];
    return NULL;
}

static void append(char *buffer, int size, const char *name, const char *value)
{
    size_t used = strlen(buffer);
    if ((size_t)size > used)
        snprintf(buffer + used, size - used, "%s=%s\n", name, value);
}

/* Replaces the pairs named to.X with copies of from.X; with list, also copies to X where the block has X. */
static void copy_prefix(block_t *b, const char *from, const char *to, int list)
{
    char name[64];
    size_t n = strlen(from);
    int kept = 0;
    for (int i = 0; i < b->count; i++)
        if (strncmp(b->pairs[i].name, to, strlen(to)) != 0)
            b->pairs[kept++] = b->pairs[i];
    b->count = kept;
    for (int i = 0; i < b->count; i++) {
        if (strncmp(b->pairs[i].name, from, n) != 0)
            continue;
        const char *key = b->pairs[i].name + n;
        snprintf(name, sizeof name, "%s%s", to, key);
        set(b, name, b->pairs[i].value);
        if (list && get(b, key))
            set(b, key, b->pairs[i].value);
    }
}

/* Reads the units file when its name changed; 0 when units are there. Called with the lock held. */
static int load(void)
{
    const char *path = getenv("VOCOM_STUB_UNITS");
    char line[512];
    if (!path)
        return -1;
    if (strcmp(path, loaded_path) == 0)
        return 0;
    FILE *f = fopen(path, "r");
    if (!f)
        return -1;
    memset(blocks, 0, sizeof blocks);
    block_count = 0;
    block_t *b = NULL;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *eq = strchr(line, '=');
        if (line[0] == '#')
            continue;
        if (!eq) {
            b = NULL;
            continue;
        }
        if (!b) {
            if (block_count == MAX_BLOCKS)
                break;
            b = &blocks[block_count++];
        }
        *eq = 0;
        set(b, line, eq + 1);
    }
    fclose(f);
    for (int i = 0; i < block_count; i++)
        copy_prefix(&blocks[i], "Config.", "Default.", 0);
    snprintf(loaded_path, sizeof loaded_path, "%s", path);
    return 0;
}

static int enter_locate(void)
{
    pthread_mutex_lock(&lock);
    if (load() == 0)
        return LOCATE_SUCCESS;
    pthread_mutex_unlock(&lock);
    return LOCATE_ERROR;
}

static int leave(int result)
{
    pthread_mutex_unlock(&lock);
    return result;
}

/* Locks and finds the unit that is on the list; on an error the lock is released. */
static int enter_unit(const char *serial_number, block_t **unit)
{
    if (!serial_number || !*serial_number)
        return CONFIG_NULL_POINTER;
    if (enter_locate() != LOCATE_SUCCESS)
        return CONFIG_UNKNOWN;
    *unit = find("SerialNumber", serial_number);
    if (!*unit || (*unit)->away_until > now_ms())
        return leave(CONFIG_INVALID_CLIENT);
    const char *paired = get(*unit, "IsPaired"), *connection = get(*unit, "ConnectionType");
    if (!pairing_check_disabled && paired && strcmp(paired, "Other") == 0 && (!connection || strcmp(connection, "USB") != 0))
        return leave(CONFIG_INVALID_CLIENT);
    return CONFIG_SUCCESS;
}

/* Writes the listed pairs of a unit (no dot in the name), or those under a prefix without it. */
static void write_pairs(const block_t *b, const char *prefix, char *buffer, int size)
{
    size_t n = prefix ? strlen(prefix) : 0;
    for (int i = 0; i < b->count; i++) {
        const char *name = b->pairs[i].name;
        if (prefix ? strncmp(name, prefix, n) == 0 : strchr(name, '.') == NULL)
            append(buffer, size, name + n, b->pairs[i].value);
    }
}

static int is_one_of(const char *value, const char *const *values)
{
    for (; value && *values; values++)
        if (strcmp(value, *values) == 0)
            return 1;
    return 0;
}

/* ---- locate DLL ---- */

int LocateGetDeviceList(char *buffer, int size)
{
    if (enter_locate() != LOCATE_SUCCESS)
        return LOCATE_ERROR;
    buffer[0] = 0;
    long long now = now_ms();
    for (int i = 0; i < block_count; i++) {
        if (strcmp(blocks[i].pairs[0].name, "SerialNumber") != 0 || blocks[i].away_until > now)
            continue;
        write_pairs(&blocks[i], NULL, buffer, size);
        size_t used = strlen(buffer);
        if ((size_t)size > used + 1)
            strcpy(buffer + used, "\n");
    }
    return leave(LOCATE_SUCCESS);
}

int LocateGetDeviceNumbers(char *buffer, int size)
{
    if (enter_locate() != LOCATE_SUCCESS)
        return LOCATE_ERROR;
    buffer[0] = 0;
    for (int i = 0; i < block_count; i++) {
        size_t used = strlen(buffer);
        if (strcmp(blocks[i].pairs[0].name, "SectionID") == 0 && (size_t)size > used)
            snprintf(buffer + used, size - used, "%s%s", used ? "," : "", blocks[i].pairs[0].value);
    }
    return leave(LOCATE_SUCCESS);
}

int LocateGetDeviceInformation(unsigned section_id, char *buffer, int size)
{
    char id[16];
    if (enter_locate() != LOCATE_SUCCESS)
        return LOCATE_ERROR;
    snprintf(id, sizeof id, "%u", section_id);
    block_t *b = find("SectionID", id);
    if (!b)
        return leave(LOCATE_MISSING);
    buffer[0] = 0;
    write_pairs(b, NULL, buffer, size);
    return leave(LOCATE_SUCCESS);
}

int LocateSetDeviceInformation(unsigned section_id, const char *mode, const char *object, const char *name)
{
    static const char *const modes[] = { "USB", "WIRELESS", "AUTO", NULL };
    char id[16];
    if (!is_one_of(mode, modes) || !object || !name)
        return LOCATE_ERROR;
    if (enter_locate() != LOCATE_SUCCESS)
        return LOCATE_ERROR;
    snprintf(id, sizeof id, "%u", section_id);
    block_t *b = find("SectionID", id);
    if (!b) {
        if (block_count == MAX_BLOCKS)
            return leave(LOCATE_ERROR);
        b = &blocks[block_count++];
        set(b, "SectionID", id);
    }
    set(b, "Mode", mode);
    set(b, "Object", object);
    set(b, "Name", name);
    return leave(LOCATE_SUCCESS);
}

int LocateGetLogLevel(const char *module, char *buffer, int size)
{
    if (!module || enter_locate() != LOCATE_SUCCESS)
        return LOCATE_ERROR;
    block_t *b = find("Module", module);
    if (!b || !get(b, "Level"))
        return leave(LOCATE_MISSING);
    snprintf(buffer, size, "%s", get(b, "Level"));
    return leave(LOCATE_SUCCESS);
}

int LocateSetLogLevel(const char *module, const char *level)
{
    static const char *const levels[] = { "DEBUG", "INFO", "WARNING", "ERROR", "NONE", NULL };
    if (!module || !is_one_of(level, levels) || enter_locate() != LOCATE_SUCCESS)
        return LOCATE_ERROR;
    block_t *b = find("Module", module);
    if (!b)
        return leave(LOCATE_MISSING);
    set(b, "Level", level);
    return leave(LOCATE_SUCCESS);
}

/* ---- config DLL ---- */

static int get_prefixed(const char *serial_number, const char *prefix, char *buffer, int size)
{
    block_t *u;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    buffer[0] = 0;
    write_pairs(u, prefix, buffer, size);
    return leave(buffer[0] ? CONFIG_SUCCESS : CONFIG_MISSING);
}

static int get_value(const char *serial_number, const char *name, int absent, char *buffer, int size)
{
    block_t *u;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    const char *value = get(u, name);
    if (!value)
        return leave(absent);
    snprintf(buffer, size, "%s", value);
    return leave(CONFIG_SUCCESS);
}

static int set_value(const char *serial_number, const char *name, const char *value)
{
    block_t *u;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    set(u, name, value);
    return leave(CONFIG_SUCCESS);
}

int ConfigGetConfiguration(const char *serial_number, char *buffer, int size)
{
    return get_prefixed(serial_number, "Config.", buffer, size);
}

int ConfigGetBackupConfiguration(const char *serial_number, char *buffer, int size)
{
    return get_prefixed(serial_number, "Backup.", buffer, size);
}

int ConfigGetDeviceStatus(const char *serial_number, char *buffer, int size)
{
    return get_prefixed(serial_number, NULL, buffer, size);
}

int ConfigSetConfiguration(const char *serial_number, const char *config, char *error, int size)
{
    char name[64], text[8192];
    block_t *u;
    error[0] = 0;
    if (!config || !*config) {
        snprintf(error, size, "No configuration");
        return CONFIG_NULL_POINTER;
    }
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    copy_prefix(u, "Config.", "Backup.", 0);
    snprintf(text, sizeof text, "%s", config);
    for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
        char *eq = strchr(line, '=');
        if (!eq)
            continue;
        *eq = 0;
        snprintf(name, sizeof name, "Config.%s", line);
        set(u, name, eq + 1);
        if (get(u, line))
            set(u, line, eq + 1);
    }
    return leave(CONFIG_SUCCESS);
}

int ConfigSetFactoryDefaults(const char *serial_number)
{
    block_t *u;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    copy_prefix(u, "Config.", "Backup.", 0);
    copy_prefix(u, "Default.", "Config.", 1);
    return leave(CONFIG_SUCCESS);
}

int ConfigSetCertificate(const char *serial_number, const char *file, const char *password)
{
    char line[200] = "";
    if (!file || !*file || !password || !*password)
        return CONFIG_NULL_POINTER;
    FILE *f = fopen(file, "r");
    if (!f)
        return CONFIG_MISSING;
    if (!fgets(line, sizeof line, f))
        line[0] = 0;
    fclose(f);
    line[strcspn(line, "\r\n")] = 0;
    return set_value(serial_number, "Sim.Certificate", line);
}

int ConfigGetCertificateInformation(const char *serial_number, char *buffer, int size)
{
    return get_value(serial_number, "Sim.Certificate", CONFIG_NO_CERTIFICATE, buffer, size);
}

int ConfigPairDevice(const char *serial_number, const char *host_name)
{
    block_t *u;
    if (!host_name || !*host_name)
        return CONFIG_NULL_POINTER;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    set(u, "IsPaired", "Paired");
    set(u, "PairedTester", host_name);
    return leave(CONFIG_SUCCESS);
}

int ConfigUnpairDevice(const char *serial_number)
{
    block_t *u;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    set(u, "IsPaired", "NotPaired");
    set(u, "PairedTester", "");
    return leave(CONFIG_SUCCESS);
}

int ConfigSetPairingCheckDisable(int disabled, int *error_code)
{
    pthread_mutex_lock(&lock);
    pairing_check_disabled = disabled != 0;
    pthread_mutex_unlock(&lock);
    *error_code = 0;
    return 1;
}

int ConfigReboot(const char *serial_number)
{
    block_t *u;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    const char *time = get(u, "Sim.RebootTime");
    u->away_until = now_ms() + (time ? atoll(time) : 1000);
    return leave(CONFIG_SUCCESS);
}

int ConfigClearErrorMemory(const char *serial_number)
{
    return set_value(serial_number, "ErrorState", "0");
}

int ConfigSetCountryCode(const char *serial_number, const char *country_code)
{
    if (!country_code || strlen(country_code) != 2 || country_code[0] < 'A' || country_code[0] > 'Z' || country_code[1] < 'A' || country_code[1] > 'Z')
        return CONFIG_MISSMATCH;
    return set_value(serial_number, "Sim.CountryCode", country_code);
}

int ConfigGetCountryCode(const char *serial_number, char *buffer, int size)
{
    return get_value(serial_number, "Sim.CountryCode", CONFIG_MISSING, buffer, size);
}

int ConfigSetDeviceTime(const char *serial_number, long long seconds)
{
    char value[24];
    if (seconds < 0 || seconds > 0xFFFFFFFFLL)
        return CONFIG_MISSMATCH;
    snprintf(value, sizeof value, "%lld", seconds);
    return set_value(serial_number, "DateTime", value);
}

int ConfigGetAvailableWiFi(const char *serial_number, char *buffer, int size)
{
    return get_value(serial_number, "Sim.WiFi", CONFIG_MISSING, buffer, size);
}

static unsigned le(const unsigned char *p, int bytes)
{
    unsigned value = 0;
    while (bytes--)
        value = value << 8 | p[bytes];
    return value;
}

/* The VERSION_INFO entry of a zip (stored or deflated), as a string to free; NULL when there is none. */
static char *version_info(const unsigned char *zip, size_t length)
{
    if (length < 22)
        return NULL;
    size_t end = length - 22, cd;
    while (end > 0 && le(zip + end, 4) != 0x06054b50)
        end--;
    if (le(zip + end, 4) != 0x06054b50)
        return NULL;
    for (cd = le(zip + end + 16, 4); cd + 46 <= end && le(zip + cd, 4) == 0x02014b50;
         cd += 46 + le(zip + cd + 28, 2) + le(zip + cd + 30, 2) + le(zip + cd + 32, 2)) {
        unsigned method = le(zip + cd + 10, 2), packed = le(zip + cd + 20, 4), size = le(zip + cd + 24, 4);
        size_t local = le(zip + cd + 42, 4), data;
        if (le(zip + cd + 28, 2) != 12 || memcmp(zip + cd + 46, "VERSION_INFO", 12) != 0 || local + 30 > length)
            continue;
        data = local + 30 + le(zip + local + 26, 2) + le(zip + local + 28, 2);
        if (data + packed > length || (method != 0 && method != 8))
            return NULL;
        char *text = calloc(size + 1, 1);
        z_stream stream = { .next_in = (unsigned char *)zip + data, .avail_in = packed, .next_out = (unsigned char *)text, .avail_out = size };
        if (method == 0)
            memcpy(text, zip + data, packed < size ? packed : size);
        else if (inflateInit2(&stream, -MAX_WBITS) == Z_OK) {
            inflate(&stream, Z_FINISH);
            inflateEnd(&stream);
        }
        return text;
    }
    return NULL;
}

/* Reads the APP version of a package zip (its VERSION_INFO line APP=<version>:<file>); 0 when it has none. */
static int package_version(const char *package, char *version, size_t size)
{
    FILE *f = fopen(package, "rb");
    if (!f)
        return -1;
    fseek(f, 0, SEEK_END);
    long length = ftell(f);
    rewind(f);
    unsigned char *data = malloc(length + 1);
    size_t read = fread(data, 1, length, f);
    fclose(f);
    char *text = version_info(data, read);
    version[0] = 0;
    for (char *line = text ? strtok(text, "\r\n") : NULL; line && !version[0]; line = strtok(NULL, "\r\n"))
        if (strncmp(line, "APP=", 4) == 0)
            snprintf(version, size, "%.*s", (int)strcspn(line + 4, ":"), line + 4);
    free(text);
    free(data);
    return version[0] != 0;
}

static int run_update(const char *serial_number, const char *package, progress_t progress, int format2)
{
    static const char *const phases[] = { "UPLOAD", "UPDATE", "UPDATE2", "REBOOT" };
    char version[64], text[160];
    block_t *u;
    if (!package || !*package || !progress)
        return CONFIG_NULL_POINTER;
    int result = enter_unit(serial_number, &u);
    if (result != CONFIG_SUCCESS)
        return result;
    leave(0);
    int found = package_version(package, version, sizeof version);
    if (found <= 0)
        return found < 0 ? CONFIG_MISSING : CONFIG_NO_PACKAGES_INFORMATION;
    for (int phase = 0; phase < (format2 ? 4 : 2); phase++) {
        for (int percent = 0; percent <= 100; percent += 50) {
            if (format2)
                snprintf(text, sizeof text, "UpdateTask=1 UpdateState=%s UpdateStatus=0 UpdateProgress=%d%%", phases[phase], percent);
            else
                snprintf(text, sizeof text, "0 %s %d%%", phase ? "progress" : "upload", percent);
            if (!progress(text))
                return CONFIG_UNKNOWN;
        }
    }
    if ((result = enter_unit(serial_number, &u)) != CONFIG_SUCCESS)
        return result;
    set(u, "PackageVersion", version);
    set(u, "VersionAppImage", version);
    leave(0);
    if (format2)
        progress("UpdateTask=1 UpdateState=DONE UpdateStatus=0 UpdateProgress=100%");
    else {
        snprintf(text, sizeof text, "%d", CONFIG_COMPLETE_RECEIVED);
        progress(text);
    }
    return CONFIG_SUCCESS;
}

int ConfigRunUpdate(const char *serial_number, const char *package, progress_t progress)
{
    return run_update(serial_number, package, progress, 0);
}

int ConfigRunUpdate2(const char *serial_number, const char *package, progress_t progress)
{
    return run_update(serial_number, package, progress, 1);
}
