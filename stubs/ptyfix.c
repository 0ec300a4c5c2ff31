/* Lets Mono's SerialPort open a pseudo-terminal: loaded with LD_PRELOAD, it answers the modem-line
 * ioctls, which a pty refuses, as a UART with no modem lines would. Every other call passes on. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int saved;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    saved = errno;
    if (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) {
        if (real_ioctl(fd, request, arg) == 0)
            return 0;
        if (errno != ENOTTY && errno != EINVAL)
            return -1;
        errno = saved;
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return real_ioctl(fd, request, arg);
}
