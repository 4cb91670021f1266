/* Stand-in for a real serial port's modem lines (DTR, RTS, CTS, DSR, CD, RI), preloaded with
 * LD_PRELOAD: a pseudo-terminal such as ./COM6 of stubs/device/start.sh has no modem lines, and
 * the kernel answers TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on it with ENOTTY, which makes Mono's
 * SerialPort.Open fail ("Inappropriate ioctl for device"). Here those four requests succeed when
 * the kernel refuses them (TIOCMGET reports no line set); every other request, and every device
 * that has real modem lines, goes to the real ioctl unchanged.
 * Build: gcc -shared -fPIC -o libmodemlines.so modemlines.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int saved = errno;
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return result;
}
