/*
 * Stand-in for the Windows raw disk API (kernel32) and the SD card, for Linux/Mono.
 * Built as libkernel32.so and found by Mono for [DllImport("kernel32")].
 * Drive letter X is served from the image file X.img in the folder named by the
 * environment variable SDSCAN_CARD_DIR; a drive with no image does not exist.
 * Only the calls and IOCTLs that the helper's SystemAPI makes are served.
 */
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_FUNCTION 1
#define ERROR_INSUFFICIENT_BUFFER 122
#define IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS 0x00560000u
#define FSCTL_LOCK_VOLUME 0x00090018u
#define FSCTL_UNLOCK_VOLUME 0x0009001Cu
#define HANDLE_BASE 0x100

/* The drive letter each open handle belongs to, indexed by fd. */
static char handle_letter[1024];

/* Path of the image of a drive letter; 0 when the letter is not A-Z. */
static int image_path(char letter, char *path, size_t size)
{
    const char *dir = getenv("SDSCAN_CARD_DIR");
    letter = (char)toupper((unsigned char)letter);
    if (letter < 'A' || letter > 'Z')
        return 0;
    snprintf(path, size, "%s/%c.img", dir ? dir : ".", letter);
    return 1;
}

/* The drive letter a Windows path names: "E:\", "\\.\E:" or "\\.\PhysicalDriveN" (N = letter - 'A'). */
static char path_letter(const char *name)
{
    const char *colon = strchr(name, ':');
    const char *physical = strstr(name, "PhysicalDrive");
    if (physical)
        return (char)('A' + atoi(physical + strlen("PhysicalDrive")));
    return colon && colon > name ? colon[-1] : 0;
}

static int fd_of(intptr_t handle)
{
    int fd = (int)(handle - HANDLE_BASE);
    if (fd < 0 || fd >= (int)sizeof handle_letter || !handle_letter[fd]) {
        errno = ERROR_INVALID_HANDLE;
        return -1;
    }
    return fd;
}

int GetVolumeNameForVolumeMountPointA(const char *mountPoint, char *volumeName, uint32_t size)
{
    char path[4096];
    char letter = path_letter(mountPoint);
    if (!image_path(letter, path, sizeof path) || access(path, R_OK) != 0) {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    if (snprintf(volumeName, size, "\\\\?\\Volume{%c}\\", toupper((unsigned char)letter)) >= (int)size) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    return 1;
}

intptr_t CreateFileA(const char *name, uint32_t access_, uint32_t share, int security,
                     uint32_t creation, uint32_t flags, int templ)
{
    char path[4096];
    char letter = path_letter(name);
    int fd;
    (void)access_; (void)share; (void)security; (void)creation; (void)flags; (void)templ;
    if (!image_path(letter, path, sizeof path) || (fd = open(path, O_RDONLY)) < 0) {
        errno = ERROR_FILE_NOT_FOUND;
        return -1;
    }
    if (fd >= (int)sizeof handle_letter) {
        close(fd);
        errno = ERROR_FILE_NOT_FOUND;
        return -1;
    }
    handle_letter[fd] = (char)toupper((unsigned char)letter);
    return HANDLE_BASE + fd;
}

int DeviceIoControl(intptr_t handle, uint32_t code, void *in, uint32_t inSize,
                    void *out, uint32_t outSize, int32_t *returned, void *overlapped)
{
    int fd = fd_of(handle);
    (void)in; (void)inSize; (void)overlapped;
    if (fd < 0)
        return 0;
    *returned = 0;
    if (code == FSCTL_LOCK_VOLUME || code == FSCTL_UNLOCK_VOLUME)
        return 1;
    if (code == IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS) {
        /* VOLUME_DISK_EXTENTS: DWORD count, pad, { DWORD DiskNumber, pad, LONGLONG start, LONGLONG length } */
        unsigned char *p = out;
        uint32_t count = 1, disk = (uint32_t)(handle_letter[fd] - 'A');
        int64_t start = 0, length = lseek(fd, 0, SEEK_END);
        if (outSize < 32) {
            errno = ERROR_INSUFFICIENT_BUFFER;
            return 0;
        }
        memset(p, 0, 32);
        memcpy(p, &count, 4);
        memcpy(p + 8, &disk, 4);
        memcpy(p + 16, &start, 8);
        memcpy(p + 24, &length, 8);
        *returned = 32;
        return 1;
    }
    errno = ERROR_INVALID_FUNCTION;
    return 0;
}

int SetFilePointerEx(intptr_t handle, int64_t distance, int64_t *newPointer, uint32_t method)
{
    int fd = fd_of(handle);
    off_t pos;
    if (fd < 0)
        return 0;
    pos = lseek(fd, distance, method == 2 ? SEEK_END : method == 1 ? SEEK_CUR : SEEK_SET);
    if (pos < 0) {
        errno = ERROR_INVALID_FUNCTION;
        return 0;
    }
    if (newPointer)
        *newPointer = pos;
    return 1;
}

int ReadFile(intptr_t handle, void *buffer, int32_t size, uint32_t *read_, int overlapped)
{
    int fd = fd_of(handle);
    ssize_t n;
    (void)overlapped;
    *read_ = 0;
    if (fd < 0)
        return 0;
    n = read(fd, buffer, (size_t)size);
    if (n < 0) {
        errno = ERROR_INVALID_FUNCTION;
        return 0;
    }
    *read_ = (uint32_t)n;
    return 1;
}

int CloseHandle(intptr_t handle)
{
    int fd = fd_of(handle);
    if (fd < 0)
        return 0;
    handle_letter[fd] = 0;
    close(fd);
    return 1;
}
