/*
 * Stand-in for the plate cameras' SDK libraries, for a machine without cameras: NetSDK.dll (QY),
 * VzLPRSDK.dll (ZS) and ipcsdk.dll (HX). The build compiles this one source as libNetSDK.so,
 * libVzLPRSDK.so and libipcsdk.so, which Mono loads for those DllImports; it exports only the
 * functions that Cam.cs and BoardSDK.cs call.
 *
 * It keeps the cameras opened by a dotted IPv4 address and whether each is connected, and writes
 * every RS485 or serial send as one line, the camera type then the bytes in hex, to standard
 * output, or appends it to the file that the environment variable CAMERA_STUB_OUT names.
 */
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define MAX_CAMERAS 16
#define STD_ERR_SERIAL_OPEN_FAIL (-1013)
#define RS485_MAX_LEN 512

struct camera {
    int used;
    int connected;
    int serial;
};

/* Handle n stands for cameras[n - 1]. */
static struct camera cameras[MAX_CAMERAS];

static int camera_add(const char *ip)
{
    struct in_addr addr;
    int i;

    if (ip == NULL || inet_pton(AF_INET, ip, &addr) != 1)
        return 0;
    for (i = 0; i < MAX_CAMERAS; i++) {
        if (!cameras[i].used) {
            cameras[i].used = 1;
            cameras[i].connected = 0;
            cameras[i].serial = 0;
            return i + 1;
        }
    }
    return 0;
}

static struct camera *camera_get(intptr_t handle)
{
    if (handle < 1 || handle > MAX_CAMERAS || !cameras[handle - 1].used)
        return NULL;
    return &cameras[handle - 1];
}

static void camera_remove(intptr_t handle)
{
    struct camera *cam = camera_get(handle);

    if (cam != NULL)
        cam->used = 0;
}

static int camera_online(intptr_t handle)
{
    struct camera *cam = camera_get(handle);

    return cam != NULL && cam->connected;
}

static void rs485_write(const char *type, const unsigned char *data, unsigned int len)
{
    const char *path = getenv("CAMERA_STUB_OUT");
    FILE *out = path != NULL && path[0] != '\0' ? fopen(path, "a") : stdout;
    unsigned int i;

    if (out == NULL)
        return;
    fputs(type, out);
    for (i = 0; i < len; i++)
        fprintf(out, " %02X", data[i]);
    fputc('\n', out);
    if (out == stdout)
        fflush(out);
    else
        fclose(out);
}

/* QY cameras: NetSDK.dll */

typedef struct {
    unsigned char rs485Id;
    unsigned char ucReserved;
    unsigned short dataLen;
    unsigned char data[1024];
} T_RS485Data;

int Net_Init(void)
{
    return 0;
}

void Net_UNinit(void)
{
}

int Net_AddCamera(const char *ip)
{
    int handle = camera_add(ip);

    return handle == 0 ? -1 : handle;
}

int Net_ConnCamera(int id, int port, int timeout)
{
    struct camera *cam = camera_get(id);

    if (cam == NULL)
        return -1;
    cam->connected = 1;
    return 0;
}

/* 3 is offline. */
int Net_QueryConnState(int id)
{
    return camera_online(id) ? 0 : 3;
}

int Net_DisConnCamera(int id)
{
    struct camera *cam = camera_get(id);

    if (cam == NULL)
        return -1;
    cam->connected = 0;
    return 0;
}

int Net_DelCamera(int id)
{
    if (camera_get(id) == NULL)
        return -1;
    camera_remove(id);
    return 0;
}

int Net_SendRS485Data(int id, T_RS485Data *rs485)
{
    if (!camera_online(id) || rs485->dataLen > RS485_MAX_LEN)
        return -1;
    rs485_write("QY", rs485->data, rs485->dataLen);
    return 0;
}

/* ZS cameras: VzLPRSDK.dll. A camera's serial handle is its own handle. */

int VzLPRClient_Setup(void)
{
    return 0;
}

void VzLPRClient_Cleanup(void)
{
}

int VzLPRClient_Open(const char *ip, int port, const char *user, const char *password)
{
    int handle = camera_add(ip);

    if (handle != 0)
        cameras[handle - 1].connected = 1;
    return handle;
}

int VzLPRClient_Close(int handle)
{
    if (camera_get(handle) == NULL)
        return -1;
    camera_remove(handle);
    return 0;
}

int VzLPRClient_IsConnected(int handle, unsigned char *online)
{
    *online = camera_online(handle) ? 1 : 0;
    return 0;
}

int VzLPRClient_SerialStart(int handle, int serial_index, void *recv_callback, void *user_data)
{
    if (!camera_online(handle))
        return STD_ERR_SERIAL_OPEN_FAIL;
    cameras[handle - 1].serial = 1;
    return handle;
}

int VzLPRClient_SerialSend(int serial_handle, const unsigned char *data, int size)
{
    struct camera *cam = camera_get(serial_handle);

    if (cam == NULL || !cam->connected || !cam->serial || size < 0)
        return -1;
    rs485_write("ZS", data, (unsigned int)size);
    return 0;
}

int VzLPRClient_SerialStop(int serial_handle)
{
    struct camera *cam = camera_get(serial_handle);

    if (cam == NULL || !cam->serial)
        return -1;
    cam->serial = 0;
    return 0;
}

/* HX cameras: ipcsdk.dll. A handle is a small number passed as a pointer. */

void ICE_IPCSDK_Init(void)
{
}

void ICE_IPCSDK_Fini(void)
{
}

void *ICE_IPCSDK_OpenDevice(const char *ip)
{
    int handle = camera_add(ip);

    if (handle == 0)
        return NULL;
    cameras[handle - 1].connected = 1;
    return (void *)(intptr_t)handle;
}

void ICE_IPCSDK_Close(void *device)
{
    camera_remove((intptr_t)device);
}

/* 1 is online, 2 offline. */
unsigned int ICE_IPCSDK_GetStatus(void *device)
{
    return camera_online((intptr_t)device) ? 1 : 2;
}

unsigned int ICE_IPCSDK_TransSerialPort(void *device, const unsigned char *data, unsigned int len)
{
    if (!camera_online((intptr_t)device))
        return 0;
    rs485_write("HX", data, len);
    return 1;
}
