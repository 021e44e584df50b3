/*
 * Stand-in for a real serial port's modem lines. A pseudo-terminal (socat's pty, which carries
 * the serial link to the stand-in controller) has no DTR/RTS/CTS lines, and Mono's
 * SerialPort.Open sets them: the kernel answers those ioctls with ENOTTY. Loaded with
 * LD_PRELOAD, this library answers TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC with success where the
 * real call says ENOTTY; every other call goes to the real ioctl unchanged.
 *
 *   gcc -shared -fPIC -o liblinhasdemodem.so linhasdemodem.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*ioctl_real)(int, unsigned long, ...);
    va_list argumentos;
    void *argumento;
    int resultado;

    va_start(argumentos, request);
    argumento = va_arg(argumentos, void *);
    va_end(argumentos);

    if (!ioctl_real)
        ioctl_real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    resultado = ioctl_real(fd, request, argumento);
    if (resultado == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        /* A line that is always ready: DSR, CTS and carrier up. */
        if (request == TIOCMGET && argumento)
            *(int *)argumento = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;
        errno = 0;
        return 0;
    }
    return resultado;
}
