/*
 * serialshim.c - stands in for a serial line's modem-control lines (RTS, DTR, CTS, ...).
 *
 * Build: gcc -shared -fPIC -O2 -o libserialshim.so serialshim.c -ldl
 * Use:   LD_PRELOAD=/abs/path/libserialshim.so mono Program.exe
 *
 * The tests stand a pseudo-terminal pair made by socat in for a COM port:
 *   socat pty,raw,echo=0,link=COM7 pty,raw,echo=0,link=COM7peer
 * so Mono's new SerialPort("COM7") opens the symlink. A pty has no modem lines: the
 * TIOCMGET that SerialPort.Open issues fails, as do the TIOCMSET/TIOCMBIS/TIOCMBIC calls behind
 * RtsEnable/DtrEnable. This ioctl passes every call to the real one and, only when one of those
 * four fails on a terminal with ENOTTY or EINVAL, answers from a per-process modem-line value.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;   /* the "other end" looks ready */

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    int saved_errno = errno;
    int rc = real_ioctl(fd, request, arg);
    int modem_request = request == TIOCMGET || request == TIOCMSET ||
                        request == TIOCMBIS || request == TIOCMBIC;
    if (rc == 0 || !modem_request || (errno != ENOTTY && errno != EINVAL) || !isatty(fd) || !arg)
        return rc;

    int *bits = arg;
    switch (request) {
    case TIOCMGET: *bits = modem_lines; break;
    case TIOCMSET: modem_lines = *bits; break;
    case TIOCMBIS: modem_lines |= *bits; break;
    case TIOCMBIC: modem_lines &= ~*bits; break;
    }
    errno = saved_errno;
    return 0;
}
