/*
 * Stand-in support for the SM902 cabinets (a serial device, not rebuilt): tries and tests put a
 * socat pseudo-terminal where the cabinet's serial port would be. Mono 6.8's SerialPort.Open fails
 * on a pseudo-terminal because its modem-line ioctls (TIOCMGET/TIOCMSET) get ENOTTY there (fixed
 * in Mono 6.12). Preloaded into mono (LD_PRELOAD, see run.sh and .ci/run), this lets those two
 * requests pass on such a device; every other ioctl is the C library's own.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <asm/ioctls.h>

int ioctl(int fd, unsigned long req, ...)
{
    va_list ap;
    va_start(ap, req);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    int r = ((int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl"))(fd, req, arg);
    return r == -1 && errno == ENOTTY && (req == TIOCMGET || req == TIOCMSET) ? 0 : r;
}
