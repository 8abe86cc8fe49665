/*
 * Stand-in for the eGalax touch controller's vendor HID API (the device and its native library).
 * The controller is the Win32_PnPEntity row with VID_0EEF in the device file named by WMI_DEVICE_FILE
 * (see stubs/System.Management), present while the row is there and not disabled
 * (ConfigManagerErrorCode 22). Its model and version are the row's Model and Version. The controller's
 * modes (report id, glove mode) are kept in memory and go back to their power-on values when the row has
 * gone and come back, as a replugged controller does.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define POWER_ON_REPORT_ID 6 /* multi-touch */
#define POWER_ON_GLOVE_MODE 0

typedef struct {
    char strDeviceName[512];
    unsigned int m_ulInLength;
    unsigned int m_ulOutLength;
    unsigned short m_VID;
    unsigned short m_PID;
} HIDDeviceInfo;

typedef int (*ENUM_HID_PROC)(void *context, const char *symbolicName, const char *product,
                             unsigned int inLength, unsigned int outLength);

typedef struct {
    char deviceId[512];
    char model[128];
    char version[128];
} Touch;

static unsigned char report_id = POWER_ON_REPORT_ID;
static unsigned char glove_mode = POWER_ON_GLOVE_MODE;
static int was_gone;
static int handle_token;

/* Copies the value of "|name=" in row into out (up to the next '|' or line end). */
static void property(const char *row, const char *name, char *out, size_t size)
{
    char key[64];
    const char *start;
    size_t length;

    out[0] = '\0';
    snprintf(key, sizeof key, "|%s=", name);
    start = strstr(row, key);
    if (!start)
        return;
    start += strlen(key);
    length = strcspn(start, "|\r\n");
    if (length >= size)
        length = size - 1;
    memcpy(out, start, length);
    out[length] = '\0';
}

/* Looks the controller up in the device file and notes a replug. Returns 1 when it is present. */
static int find_touch(Touch *touch)
{
    const char *path = getenv("WMI_DEVICE_FILE");
    char row[2048], state[16];
    int found = 0;
    FILE *file = path ? fopen(path, "r") : NULL;

    while (file && !found && fgets(row, sizeof row, file)) {
        if (strncmp(row, "Win32_PnPEntity|", 16) != 0)
            continue;
        property(row, "DeviceID", touch->deviceId, sizeof touch->deviceId);
        property(row, "ConfigManagerErrorCode", state, sizeof state);
        if (strstr(touch->deviceId, "VID_0EEF") && strcmp(state, "22") != 0) {
            property(row, "Model", touch->model, sizeof touch->model);
            property(row, "Version", touch->version, sizeof touch->version);
            found = 1;
        }
    }
    if (file)
        fclose(file);

    if (!found) {
        was_gone = 1;
    } else if (was_gone) {
        was_gone = 0;
        report_id = POWER_ON_REPORT_ID;
        glove_mode = POWER_ON_GLOVE_MODE;
    }
    return found;
}

static int is_open(void *handle)
{
    Touch touch;
    return handle == &handle_token && find_touch(&touch);
}

int EnumerateHidDevices(void *context, ENUM_HID_PROC callback)
{
    Touch touch;
    if (!find_touch(&touch))
        return 0;
    callback(context, touch.deviceId, touch.model, 64, 64);
    return 1;
}

void *OpenHIDDevice(HIDDeviceInfo info)
{
    Touch touch;
    if (!find_touch(&touch) || strcmp(info.strDeviceName, touch.deviceId) != 0)
        return NULL;
    return &handle_token;
}

void CloseHIDDevice(void *handle)
{
    (void)handle;
}

int GetDevModelName(void *handle, char *buffer)
{
    Touch touch;
    if (handle != &handle_token || !find_touch(&touch))
        return 0;
    strcpy(buffer, touch.model);
    return 1;
}

int GetDevVersionName(void *handle, char *buffer)
{
    Touch touch;
    if (handle != &handle_token || !find_touch(&touch))
        return 0;
    strcpy(buffer, touch.version);
    return 1;
}

int GetReportID(void *handle, unsigned char *id)
{
    if (!is_open(handle))
        return 0;
    *id = report_id;
    return 1;
}

int SetReportID(void *handle, unsigned char id)
{
    if (!is_open(handle))
        return 0;
    report_id = id;
    return 1;
}

/* set 0 reads the glove mode into *mode, set 1 writes *mode. */
int FingerGloveMode(void *handle, int set, unsigned char *mode)
{
    if (!is_open(handle))
        return 0;
    if (set)
        glove_mode = *mode;
    else
        *mode = glove_mode;
    return 1;
}
