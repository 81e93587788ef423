/* Stand-in for Windows' winmm.dll MIDI output devices, built into libwinmm.so for Mono. The
   devices are the names in the environment variable MIDI_OUT_DEVICES, separated by ';'. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MMSYSERR_BADDEVICEID 2

typedef struct {
    uint16_t wMid, wPid;
    uint32_t vDriverVersion;
    uint16_t szPname[32];
    uint16_t wTechnology, wVoices, wNotes, wChannelMask;
    uint32_t dwSupport;
} MIDIOUTCAPSW;

/* Counts the devices, copying the name of device id into caps on the way. */
static unsigned devices(uintptr_t id, MIDIOUTCAPSW *caps)
{
    const char *name = getenv("MIDI_OUT_DEVICES");
    unsigned count = 0;
    if (name == NULL || *name == '\0')
        return 0;
    for (;;) {
        size_t length = strcspn(name, ";");
        for (size_t i = 0; count == id && i < length && i < 31; i++)
            caps->szPname[i] = (unsigned char)name[i];
        count++;
        if (name[length] == '\0')
            return count;
        name += length + 1;
    }
}

unsigned midiOutGetNumDevs(void)
{
    return devices(UINTPTR_MAX, NULL);
}

unsigned midiOutGetDevCapsW(uintptr_t id, MIDIOUTCAPSW *caps, unsigned size)
{
    memset(caps, 0, sizeof *caps);
    return id < devices(id, caps) ? 0 : MMSYSERR_BADDEVICEID;
}
