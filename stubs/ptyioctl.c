/*
 * Stand-in for the serial cable's modem lines. Loaded with LD_PRELOAD, it lets the modem-line
 * ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) that Mono's SerialPort.Open makes succeed on a
 * pseudo-terminal, where they fail with ENOTTY, by keeping the lines' state here. Every other
 * call, and these on a real serial port, go to the C library unchanged.
 * Build: gcc -shared -fPIC -o ptyioctl.so ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET: *(int *)arg = lines; return 0;
        case TIOCMSET: lines = *(int *)arg; return 0;
        case TIOCMBIS: lines |= *(int *)arg; return 0;
        case TIOCMBIC: lines &= ~*(int *)arg; return 0;
        }
    }
    return result;
}
