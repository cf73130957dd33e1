/*
 * Stand-in for the kernel side of a joystick, loaded in place of the plug-in's "libc.so.6" and
 * "libsteam_api". open, close, fcntl, read, write, ioctl and select go on to libumockdev-preload
 * (which fakes the device nodes and answers the recorded ioctls), or to libc without it. The
 * force-feedback calls umockdev does not answer are answered here: EVIOCSFF gives the effect an id
 * and prints its magnitudes, and EV_FF events written to the device are printed. It also stands in
 * for the Steam client: SteamAPI_IsSteamRunning.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define EV_FF 0x15
#define EVIOCSFF_NR 0x80
#define INPUT_EVENT_SIZE (2 * sizeof(void *) + 8)

static int next_effect_id;
static int last_effect_id = -1, last_strong = -1, last_weak = -1, last_played = -1;

static void *forward(const char *name)
{
    static void *preload;
    if (!preload)
        preload = dlopen("libumockdev-preload.so.0", RTLD_LAZY | RTLD_NOLOAD);
    void *fn = preload ? dlsym(preload, name) : NULL;
    return fn ? fn : dlsym(RTLD_NEXT, name);
}

int open(const char *path, int flags, int mode)
{
    return ((int (*)(const char *, int, ...))forward("open"))(path, flags, mode);
}

int close(int fd)
{
    return ((int (*)(int))forward("close"))(fd);
}

int fcntl(int fd, int command, long argument)
{
    return ((int (*)(int, int, ...))forward("fcntl"))(fd, command, argument);
}

long read(int fd, void *buffer, size_t count)
{
    return ((long (*)(int, void *, size_t))forward("read"))(fd, buffer, count);
}

long write(int fd, const void *buffer, size_t count)
{
    const unsigned char *event = buffer;
    uint16_t type, code;
    int32_t value;
    if (count >= INPUT_EVENT_SIZE) {
        memcpy(&type, event + 2 * sizeof(void *), 2);
        if (type == EV_FF) {
            memcpy(&code, event + 2 * sizeof(void *) + 2, 2);
            memcpy(&value, event + 2 * sizeof(void *) + 4, 4);
            last_played = value;
            dprintf(1, "[device fd %d] EV_FF effect %u value %d\n", fd, code, value);
            return (long)count;
        }
    }
    return ((long (*)(int, const void *, size_t))forward("write"))(fd, buffer, count);
}

int ioctl(int fd, unsigned long request, void *argument)
{
    if ((request & 0xffff) == ('E' << 8 | EVIOCSFF_NR)) {
        /* struct ff_effect: type at 0, id at 2, the rumble's strong and weak magnitudes at 16 and 18 */
        unsigned char *effect = argument;
        int16_t id;
        uint16_t strong, weak;
        memcpy(&id, effect + 2, 2);
        if (id < 0) {
            id = (int16_t)next_effect_id++;
            memcpy(effect + 2, &id, 2);
        }
        memcpy(&strong, effect + 16, 2);
        memcpy(&weak, effect + 18, 2);
        last_effect_id = id;
        last_strong = strong;
        last_weak = weak;
        dprintf(1, "[device fd %d] EVIOCSFF rumble effect %d strong %u weak %u\n", fd, id, strong, weak);
        return 0;
    }
    return ((int (*)(int, unsigned long, void *))forward("ioctl"))(fd, request, argument);
}

int select(int count, void *read_set, void *write_set, void *except_set, void *timeout)
{
    return ((int (*)(int, void *, void *, void *, void *))forward("select"))(count, read_set, write_set, except_set, timeout);
}

/* The last rumble effect uploaded and the last value played, -1 before any. */
void joystick_stand_in_last_rumble(int *effect_id, int *strong, int *weak, int *played)
{
    *effect_id = last_effect_id;
    *strong = last_strong;
    *weak = last_weak;
    *played = last_played;
}

/* Steam client stand-in: the client is running. */
int SteamAPI_IsSteamRunning(void)
{
    return 1;
}
