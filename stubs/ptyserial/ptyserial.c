/*
 * Loaded with LD_PRELOAD beside Mono. Mono's System.IO.Ports.SerialPort.Open sets and reads the
 * modem lines (TIOCMBIS, TIOCMBIC, TIOCMGET, TIOCMSET), which a pseudo-terminal refuses with
 * "Inappropriate ioctl for device". On a pty these calls succeed here (TIOCMGET answers no
 * lines set), so a socat pty can stand for a serial device. Every other call goes on unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, argument);
    if (result < 0 && errno == ENOTTY && isatty(fd) &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET && argument)
            *(int *)argument = 0;
        return 0;
    }
    return result;
}
