/* Stands in for: the modem-control lines of a real serial port (RS-232 UART driver).
 *
 * LD_PRELOAD shim so that Mono's System.IO.Ports.SerialPort can open a pseudo-terminal.
 * Mono's native helper (libMonoPosixHelper) asks the port for its modem lines with
 * ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC; a pty answers ENOTTY and Open() throws
 * "Inappropriate ioctl for device". On a pty slave (char device, majors 136..143)
 * this shim keeps the lines in a per-fd word instead. A pty also forces CS8 and no
 * parity, and this glibc's tcsetattr reads the settings back and fails with EINVAL when
 * they differ, so Open/DataBits/Parity throw "Invalid argument" (the balance asks for
 * 7 data bits, odd parity); so on a pty the shim
 * hands the kernel CS8/no parity and reports back the size and parity that were asked
 * for. Every other call passes through.
 *
 * Build: gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl
 * Use:   LD_PRELOAD=$PWD/stubs/ptyshim.so mono Program.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

#define MAXFD 4096
/* Lines a board on the far end would show: DSR, CTS and carrier up; DTR/RTS as set. */
#define LINES_UP (TIOCM_DSR | TIOCM_CTS | TIOCM_CAR)

/* Character size and parity bits that a pty does not keep. */
#define KEEP (CSIZE | PARENB)

static int lines[MAXFD];
static tcflag_t asked[MAXFD];   /* KEEP bits last asked for on this fd */
static int asked_set[MAXFD];
static int (*real_ioctl)(int, unsigned long, void *);
static int (*real_tcsetattr)(int, int, const struct termios *);
static int (*real_tcgetattr)(int, struct termios *);

static int is_pty(int fd)
{
	struct stat st;
	if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
		return 0;
	return major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

static int is_our_pty(int fd)
{
	return fd >= 0 && fd < MAXFD && is_pty(fd);
}

int tcsetattr(int fd, int act, const struct termios *t)
{
	if (!real_tcsetattr)
		real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
	if (t && is_our_pty(fd)) {
		struct termios k = *t;
		asked[fd] = t->c_cflag & KEEP;
		asked_set[fd] = 1;
		k.c_cflag = (k.c_cflag & ~KEEP) | CS8;
		return real_tcsetattr(fd, act, &k);
	}
	return real_tcsetattr(fd, act, t);
}

int tcgetattr(int fd, struct termios *t)
{
	int r;
	if (!real_tcgetattr)
		real_tcgetattr = (int (*)(int, struct termios *))dlsym(RTLD_NEXT, "tcgetattr");
	r = real_tcgetattr(fd, t);
	if (r == 0 && t && is_our_pty(fd) && asked_set[fd])
		t->c_cflag = (t->c_cflag & ~KEEP) | asked[fd];
	return r;
}

int ioctl(int fd, unsigned long req, ...)
{
	va_list ap;
	void *arg;
	va_start(ap, req);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

	if ((req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)
	    && is_our_pty(fd)) {
		int *v = (int *)arg;
		if (!v) {
			errno = EFAULT;
			return -1;
		}
		switch (req) {
		case TIOCMGET: *v = lines[fd] | LINES_UP; break;
		case TIOCMSET: lines[fd] = *v; break;
		case TIOCMBIS: lines[fd] |= *v; break;
		case TIOCMBIC: lines[fd] &= ~*v; break;
		}
		return 0;
	}
	return real_ioctl(fd, req, arg);
}
