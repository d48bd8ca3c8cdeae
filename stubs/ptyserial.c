/* Stand-in: lets Mono's SerialPort open a pseudo-terminal (the command station stand-in,
 * commander.py). A pty has no modem lines, so TIOCMGET/TIOCMSET answer ENOTTY and Mono gives
 * up; this LD_PRELOAD library lets those two calls succeed with no lines set.
 * Build: gcc -shared -fPIC -o stubs/ptyserial.so stubs/ptyserial.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*echtesIoctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int ergebnis;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!echtesIoctl)
        echtesIoctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    ergebnis = echtesIoctl(fd, request, arg);
    if (ergebnis < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ergebnis;
}
