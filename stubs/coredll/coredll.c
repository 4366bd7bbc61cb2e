/*
 * Stand-in for Windows CE's coredll.dll: only the functions the project's DllImports call.
 * A serial port "COMn:" is the device path held in the environment variable COMn (for example
 * COM3=/tmp/printer, a socat pty); an unset variable, or any other name, fails with error 2.
 * The display orientation starts from the variable DISPLAY_ORIENTATION (0 landscape, 1 portrait
 * at 90 degrees) and lives as long as the process. GetKeyState reads the keyboard of the X display
 * the program runs on (DISPLAY), through libX11 loaded at run time.
 */
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define MAXDWORD 0xFFFFFFFFu
#define MAX_HANDLES 1024

typedef struct {
    uint32_t ReadIntervalTimeout;
    uint32_t ReadTotalTimeoutMultiplier;
    uint32_t ReadTotalTimeoutConstant;
    uint32_t WriteTotalTimeoutMultiplier;
    uint32_t WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

/* CEAPI.DCB: the flags word is a BitVector32, with these bits among others. */
#define DCB_OUTX_CTS_FLOW (1u << 2)
#define DCB_OUTX (1u << 8)
#define DCB_INX (1u << 9)
typedef struct {
    uint32_t DCBlength;
    uint32_t BaudRate;
    uint32_t Flags;
    uint16_t wReserved;
    uint16_t XonLim;
    uint16_t XoffLim;
    uint8_t ByteSize;
    uint8_t Parity;
    uint8_t StopBits;
    int8_t XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

/* CEAPI.DEVMODE, its strings marshalled as 32 ANSI characters. */
typedef struct {
    char dmDeviceName[32];
    int16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int32_t dmFields;
    int16_t dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies,
        dmDefaultSource, dmPrintQuality, dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    int16_t dmLogPixels;
    int32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency,
        dmDisplayOrientation;
} DEVMODE;

#define CDS_TEST 0x00000002
#define DISP_CHANGE_BADPARAM -5
#define DM_DISPLAYORIENTATION 0x00800000
#define DM_DISPLAYQUERYORIENTATION 0x01000000
#define DMDO_90 1
#define DMDO_180 2
#define DMDO_270 4

static __thread int last_error;
static COMMTIMEOUTS timeouts[MAX_HANDLES];
static int orientation = -1;

int GetLastError(void) { return last_error; }

static int fail(int error)
{
    last_error = error;
    return 0;
}

static int valid(int h) { return h >= 0 && h < MAX_HANDLES; }

int CreateFile(const char *name, uint32_t access, uint32_t share, int security,
               int disposition, int flags, int template_file)
{
    char variable[16];
    size_t length = name ? strlen(name) : 0;
    const char *path;
    int fd;

    if (length < 5 || length > sizeof(variable) || strncmp(name, "COM", 3) != 0 ||
        name[length - 1] != ':') {
        last_error = ERROR_FILE_NOT_FOUND;
        return -1;
    }
    memcpy(variable, name, length - 1);
    variable[length - 1] = '\0';
    path = getenv(variable);
    if (path == NULL || (fd = open(path, O_RDWR | O_NOCTTY)) < 0) {
        last_error = ERROR_FILE_NOT_FOUND;
        return -1;
    }
    if (!valid(fd)) {
        close(fd);
        last_error = ERROR_FILE_NOT_FOUND;
        return -1;
    }
    if (isatty(fd)) {
        struct termios t;
        tcgetattr(fd, &t);
        cfmakeraw(&t);
        tcsetattr(fd, TCSANOW, &t);
    }
    memset(&timeouts[fd], 0, sizeof(COMMTIMEOUTS));
    return fd;
}

int CloseHandle(int h)
{
    return close(h) == 0 ? 1 : fail(errno);
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

/*
 * Reads up to count bytes, waiting as COMMTIMEOUTS says: the total limit is
 * multiplier * count + constant (none when both are 0); once a byte has come, a gap longer
 * than the interval ends the read; an interval of MAXDWORD with no totals returns at once.
 * A peer that has gone away (EOF, EIO on a pty) reads as silence.
 */
int ReadFile(int h, uint8_t *buffer, int count, int *read_count, int overlapped)
{
    COMMTIMEOUTS *t;
    long long deadline = -1;
    int got = 0;

    *read_count = 0;
    if (!valid(h))
        return fail(6);
    t = &timeouts[h];
    if (t->ReadTotalTimeoutMultiplier || t->ReadTotalTimeoutConstant)
        deadline = now_ms() + (long long)t->ReadTotalTimeoutMultiplier * count +
                   t->ReadTotalTimeoutConstant;
    int immediate = t->ReadIntervalTimeout == MAXDWORD && deadline < 0;

    while (got < count) {
        int wait = -1;
        struct pollfd p = { h, POLLIN, 0 };
        ssize_t r;

        if (immediate)
            wait = 0;
        if (deadline >= 0) {
            long long left = deadline - now_ms();
            wait = left > 0 ? (int)left : 0;
        }
        if (got > 0 && t->ReadIntervalTimeout && t->ReadIntervalTimeout != MAXDWORD &&
            (wait < 0 || wait > (int)t->ReadIntervalTimeout))
            wait = (int)t->ReadIntervalTimeout;
        int ready = poll(&p, 1, wait);
        if (ready < 0 && errno == EINTR)
            continue;
        if (ready <= 0)
            break;
        r = read(h, buffer + got, count - got);
        if (r > 0) {
            got += r;
            continue;
        }
        if (r < 0 && errno != EIO && errno != EAGAIN && errno != EINTR)
            return fail(errno);
        /* Nothing to read although poll said so: wait out the rest as silence. */
        if (wait != 0)
            usleep((wait < 0 ? 100 : (wait < 100 ? wait : 100)) * 1000);
        if (immediate || (deadline >= 0 && now_ms() >= deadline))
            break;
    }
    *read_count = got;
    return 1;
}

int WriteFile(int h, const uint8_t *buffer, int count, int *written, int overlapped)
{
    int done = 0;
    while (done < count) {
        ssize_t r = write(h, buffer + done, count - done);
        if (r < 0) {
            if (errno == EINTR)
                continue;
            *written = done;
            return fail(errno);
        }
        done += r;
    }
    *written = done;
    return 1;
}

int PurgeComm(int h, uint32_t flags)
{
    if (isatty(h)) {
        if (flags & 0x0008)
            tcflush(h, TCIFLUSH);
        if (flags & 0x0004)
            tcflush(h, TCOFLUSH);
    }
    return 1;
}

int SetupComm(int h, int in_size, int out_size) { return valid(h) ? 1 : fail(6); }

int GetCommTimeouts(int h, COMMTIMEOUTS *value)
{
    if (!valid(h))
        return fail(6);
    *value = timeouts[h];
    return 1;
}

int SetCommTimeouts(int h, const COMMTIMEOUTS *value)
{
    if (!valid(h))
        return fail(6);
    timeouts[h] = *value;
    return 1;
}

static const struct { uint32_t rate; speed_t speed; } speeds[] = {
    { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 }, { 9600, B9600 },
    { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 },
    { 230400, B230400 },
};

int GetCommState(int h, DCB *dcb)
{
    struct termios t;
    size_t i;

    if (!valid(h))
        return fail(6);
    dcb->DCBlength = sizeof(DCB);
    if (!isatty(h) || tcgetattr(h, &t) != 0)
        return 1;
    for (i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (cfgetospeed(&t) == speeds[i].speed)
            dcb->BaudRate = speeds[i].rate;
    switch (t.c_cflag & CSIZE) {
    case CS5: dcb->ByteSize = 5; break;
    case CS6: dcb->ByteSize = 6; break;
    case CS7: dcb->ByteSize = 7; break;
    default: dcb->ByteSize = 8; break;
    }
    dcb->Parity = !(t.c_cflag & PARENB) ? 0 : (t.c_cflag & CMSPAR) ? ((t.c_cflag & PARODD) ? 3 : 4)
                                                                     : ((t.c_cflag & PARODD) ? 1 : 2);
    dcb->StopBits = (t.c_cflag & CSTOPB) ? 2 : 0;
    return 1;
}

/* Baud rate, byte size, parity, stop bits and flow control (RTS/CTS, XON/XOFF) go to the
 * device's termios. */
int SetCommState(int h, const DCB *dcb)
{
    struct termios t;
    size_t i;

    if (!valid(h))
        return fail(6);
    if (!isatty(h) || tcgetattr(h, &t) != 0)
        return 1;
    for (i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (dcb->BaudRate == speeds[i].rate) {
            cfsetispeed(&t, speeds[i].speed);
            cfsetospeed(&t, speeds[i].speed);
        }
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB);
    t.c_cflag |= dcb->ByteSize == 5 ? CS5 : dcb->ByteSize == 6 ? CS6 : dcb->ByteSize == 7 ? CS7 : CS8;
    if (dcb->Parity)
        t.c_cflag |= PARENB;
    if (dcb->Parity == 1 || dcb->Parity == 3)
        t.c_cflag |= PARODD;
    if (dcb->Parity >= 3)
        t.c_cflag |= CMSPAR;
    if (dcb->StopBits)
        t.c_cflag |= CSTOPB;
    t.c_cflag &= ~CRTSCTS;
    t.c_iflag &= ~(IXON | IXOFF);
    if (dcb->Flags & DCB_OUTX_CTS_FLOW)
        t.c_cflag |= CRTSCTS;
    if (dcb->Flags & DCB_OUTX)
        t.c_iflag |= IXON;
    if (dcb->Flags & DCB_INX)
        t.c_iflag |= IXOFF;
    return tcsetattr(h, TCSANOW, &t) == 0 ? 1 : fail(errno);
}

/*
 * The query, which needs CDS_TEST, lists the rotations 90, 180 and 270 as a mask; with CDS_TEST
 * the current orientation is read, without it set.
 */
int ChangeDisplaySettingsEx(const char *device, DEVMODE *mode, void *hwnd, int flags, void *param)
{
    if (orientation < 0) {
        const char *start = getenv("DISPLAY_ORIENTATION");
        orientation = (start && atoi(start) == 1) ? DMDO_90 : 0;
    }
    if (mode->dmFields & DM_DISPLAYQUERYORIENTATION) {
        if (!(flags & CDS_TEST))
            return DISP_CHANGE_BADPARAM;
        mode->dmDisplayOrientation = DMDO_90 | DMDO_180 | DMDO_270;
        return 0;
    }
    if (mode->dmFields & DM_DISPLAYORIENTATION) {
        if (flags & CDS_TEST)
            mode->dmDisplayOrientation = orientation;
        else
            orientation = mode->dmDisplayOrientation;
        return 0;
    }
    return -1;
}

#define VK_CONTROL 0x11

/* The high bit is set while the key is held. Only VK_CONTROL is known; any other key, or no X
 * display, answers 0. */
short GetKeyState(int key)
{
    static const unsigned long control_keysyms[] = { 0xffe3, 0xffe4 }; /* Control_L, Control_R */
    static void *x11, *display;
    static int (*query_keymap)(void *, char *);
    static unsigned char (*keysym_to_keycode)(void *, unsigned long);
    char keys[32];
    int i;

    if (key != VK_CONTROL)
        return 0;
    if (!display) {
        void *(*open_display)(const char *);
        if (!x11 && !(x11 = dlopen("libX11.so.6", RTLD_LAZY)))
            return 0;
        open_display = dlsym(x11, "XOpenDisplay");
        query_keymap = dlsym(x11, "XQueryKeymap");
        keysym_to_keycode = dlsym(x11, "XKeysymToKeycode");
        if (!(display = open_display(NULL)))
            return 0;
    }
    query_keymap(display, keys);
    for (i = 0; i < 2; i++) {
        unsigned char code = keysym_to_keycode(display, control_keysyms[i]);
        if (code && (keys[code / 8] & (1 << (code % 8))))
            return (short)0x8000;
    }
    return 0;
}
