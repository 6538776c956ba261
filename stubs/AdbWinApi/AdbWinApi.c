/*
 * Stand-in for AdbWinApi.dll, the interface library of Android's USB driver
 * (ZALRELIN.Device.Android.Common.AdbWinAPI). No device is here: it answers as if one ADB
 * interface were attached, so each call returns what the code reads (enumeration, serial number,
 * interface name, USB descriptors, create and close by name).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef uint16_t WCHAR;

typedef struct {
    uint32_t data1;
    uint16_t data2, data3;
    uint8_t data4[8];
} GUID;

/* F72FE0D4-CBCB-407D-8814-9ED673D0DD6B, the ADB device interface class. */
static const GUID adb_class = { 0xF72FE0D4, 0xCBCB, 0x407D, { 0x88, 0x14, 0x9E, 0xD6, 0x73, 0xD0, 0xDD, 0x6B } };

#define VENDOR_ID 0x18D1
#define PRODUCT_ID 0x4EE7
#define INTERFACE_ID 1
static const char serial[] = "STANDIN0001";
static const char name[] = "\\\\?\\usb#vid_18d1&pid_4ee7#standin0001#{f72fe0d4-cbcb-407d-8814-9ed673d0dd6b}";

typedef struct {
    GUID class_id;
    int flags;
    WCHAR device_name[1014];
} AdbInterfaceInfo;

typedef struct {
    int is_enum;
    int next;
} Handle;

static void *new_handle(int is_enum)
{
    Handle *h = calloc(1, sizeof *h);
    if (h)
        h->is_enum = is_enum;
    return h;
}

void *AdbEnumInterfaces(GUID class_id, BOOL exclude_not_present, BOOL exclude_removed, BOOL active_only)
{
    (void)exclude_not_present, (void)exclude_removed, (void)active_only;
    Handle *h = new_handle(1);
    if (h && memcmp(&class_id, &adb_class, sizeof class_id) != 0)
        h->next = 1; /* no interface of another class */
    return h;
}

BOOL AdbNextInterface(void *handle, AdbInterfaceInfo *info, int *size)
{
    Handle *h = handle;
    if (!h || !h->is_enum || h->next > 0)
        return 0;
    if (*size < (int)sizeof *info) {
        *size = sizeof *info;
        return 0;
    }
    memset(info, 0, sizeof *info);
    info->class_id = adb_class;
    for (size_t i = 0; i < sizeof name; i++)
        info->device_name[i] = (WCHAR)name[i];
    *size = sizeof *info;
    h->next++;
    return 1;
}

BOOL AdbResetInterfaceEnum(void *handle)
{
    Handle *h = handle;
    if (!h || !h->is_enum)
        return 0;
    h->next = 0;
    return 1;
}

/* Writes text as UTF-16 or as single bytes; a buffer too small gets the size it needs. */
static BOOL copy_text(const char *text, void *buffer, int *chars, BOOL ansi)
{
    int needed = (int)strlen(text) + 1;
    if (!buffer || *chars < needed) {
        *chars = needed;
        return 0;
    }
    for (int i = 0; i < needed; i++) {
        if (ansi)
            ((char *)buffer)[i] = text[i];
        else
            ((WCHAR *)buffer)[i] = (WCHAR)text[i];
    }
    *chars = needed;
    return 1;
}

BOOL AdbGetSerialNumber(void *handle, void *buffer, int *chars, BOOL ansi)
{
    Handle *h = handle;
    return h && !h->is_enum && copy_text(serial, buffer, chars, ansi);
}

BOOL AdbGetInterfaceName(void *handle, void *buffer, int *chars, BOOL ansi)
{
    Handle *h = handle;
    return h && !h->is_enum && copy_text(name, buffer, chars, ansi);
}

typedef struct {
    uint8_t bLength, bDescriptorType;
    uint16_t bcdUSB;
    uint8_t bDeviceClass, bDeviceSubClass, bDeviceProtocol, bMaxPacketSize0;
    uint16_t idVendor, idProduct, bcdDevice;
    uint8_t iManufacturer, iProduct, iSerialNumber, bNumConfigurations;
} USB_DEVICE_DESCRIPTOR;

typedef struct {
    uint8_t bLength, bDescriptorType, bInterfaceNumber, bAlternateSetting, bNumEndpoints;
    uint8_t bInterfaceClass, bInterfaceSubClass, bInterfaceProtocol, iInterface;
} USB_INTERFACE_DESCRIPTOR;

typedef struct {
    uint8_t bLength, bDescriptorType;
    uint16_t wTotalLength;
    uint8_t bNumInterfaces, bConfigurationValue, iConfiguration, bmAttributes, MaxPower;
} USB_CONFIGURATION_DESCRIPTOR;

BOOL AdbGetUsbDeviceDescriptor(void *handle, USB_DEVICE_DESCRIPTOR *desc)
{
    Handle *h = handle;
    if (!h || h->is_enum)
        return 0;
    USB_DEVICE_DESCRIPTOR d = { 18, 1, 0x0200, 0, 0, 0, 64, VENDOR_ID, PRODUCT_ID, 0x0100, 1, 2, 3, 1 };
    *desc = d;
    return 1;
}

BOOL AdbGetUsbInterfaceDescriptor(void *handle, USB_INTERFACE_DESCRIPTOR *desc)
{
    Handle *h = handle;
    if (!h || h->is_enum)
        return 0;
    /* Vendor class 0xFF, subclass 0x42, protocol 1: the ADB interface. */
    USB_INTERFACE_DESCRIPTOR d = { 9, 4, INTERFACE_ID, 0, 2, 0xFF, 0x42, 0x01, 0 };
    *desc = d;
    return 1;
}

BOOL AdbGetUsbConfigurationDescriptor(void *handle, USB_CONFIGURATION_DESCRIPTOR *desc)
{
    Handle *h = handle;
    if (!h || h->is_enum)
        return 0;
    USB_CONFIGURATION_DESCRIPTOR d = { 9, 2, 55, 2, 1, 0, 0x80, 250 };
    *desc = d;
    return 1;
}

void *AdbCreateInterfaceByName(const WCHAR *interface_name)
{
    for (size_t i = 0; i < sizeof name; i++)
        if (interface_name[i] != (WCHAR)name[i])
            return NULL;
    return new_handle(0);
}

void *AdbCreateInterface(GUID class_id, uint16_t vendor_id, uint16_t product_id, uint8_t interface_id)
{
    if (memcmp(&class_id, &adb_class, sizeof class_id) != 0 || vendor_id != VENDOR_ID ||
        product_id != PRODUCT_ID || interface_id != INTERFACE_ID)
        return NULL;
    return new_handle(0);
}

BOOL AdbCloseHandle(void *handle)
{
    if (!handle)
        return 0;
    free(handle);
    return 1;
}
