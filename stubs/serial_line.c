/*
 * Stand-in for a serial line's modem-control lines, so that a pseudo-terminal (one end of a
 * socat pty pair) can play the board's serial port on a machine without one.
 *
 * Preloaded with LD_PRELOAD into the Mono process. SerialPort.Open sets DTR and RTS through the
 * TIOCMGET and TIOCMSET ioctls, which fail on a pty with "Inappropriate ioctl for device". On a
 * pty this makes those two succeed, TIOCMGET reading no line set; every other call, and those two
 * on any other device, go to the C library's ioctl unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int is_pty(int fd)
{
    char name[64];

    return ttyname_r(fd, name, sizeof name) == 0 && strncmp(name, "/dev/pts/", 9) == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int ret;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (next_ioctl == NULL)
        next_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    ret = next_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET) && is_pty(fd)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}
