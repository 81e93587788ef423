using System;
using System.Runtime.InteropServices;

namespace SCILauncher
{
    static class MidiStuff
    {
        /// <summary>
        /// Unicode charset makes szPname a 32-wchar inline buffer; the field order and widths must
        /// match the native layout, since its size is passed to the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MIDIOUTCAPS
        {
            public UInt16 wMid;
            public UInt16 wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public MidiDeviceType wTechnology;
            public UInt16 wVoices;
            public UInt16 wNotes;
            public UInt16 wChannelMask;
            public MidiExtraFeatures dwSupport;
        }
        private enum MidiDeviceType : ushort
        {
            MOD_MIDIPORT = 1, /* output port */
            MOD_SYNTH, /* generic internal synth */
            MOD_SQSYNTH,   /* square wave internal synth */
            MOD_FMSYNTH,   /* FM internal synth */
            MOD_MAPPER,    /* MIDI mapper */
            MOD_WAVETABLE, /* hardware wavetable synth */
            MOD_SWSYNTH    /* software synth */
        }
        public enum MidiExtraFeatures : uint
        {
            MIDICAPS_VOLUME = 0x0001,   /* supports volume control */
            MIDICAPS_LRVOLUME = 0x0002, /* separate left-right volume control */
            MIDICAPS_CACHE = 0x0004,
            MIDICAPS_STREAM = 0x0008   /* driver supports midiStreamOut directly */
        }

        [DllImport("winmm.dll", SetLastError = true)]
        private static extern uint midiOutGetNumDevs();

        [DllImport("winmm.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern uint midiOutGetDevCaps(UIntPtr uDeviceID, out MIDIOUTCAPS caps, uint cbMidiOutCaps);

        /// <summary>
        /// Converts the index to the pointer-sized ID and supplies the struct size the native call
        /// requires.
        /// </summary>
        private static uint midiOutGetDevCaps(Int32 uDeviceID, out MIDIOUTCAPS caps)
        {
            return midiOutGetDevCaps((UIntPtr)uDeviceID, out caps, (uint)Marshal.SizeOf(typeof(MIDIOUTCAPS)));
        }

        public static int FindMT32()
        {
            var result = -1;
            // The device count is queried again on every loop pass.
            for (int i = 0; i < midiOutGetNumDevs(); ++i)
            {
                var caps = new MIDIOUTCAPS();
                // A failed query leaves caps unfilled, so only a successful one reaches the name
                // check below.
                // When several names contain "MT-32", the highest index wins; -1 means no match.
                if (midiOutGetDevCaps(i, out caps) == 0 && caps.szPname.Contains("MT-32"))
                    result = i;
                // Lists every device on the console whatever its name, to help with diagnosis.
                Console.WriteLine("{0}. {1}", i, caps.szPname);
            }
            return result;
        }
    }
}
