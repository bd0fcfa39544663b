/*
 * Plays a sound on a separate thread so the caller never waits: Play4Sound stores the name in a
 * shared field, aborts any earlier playback thread, then starts one that calls the Windows
 * PlaySound function.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace com.ZensaRo.MailCheckIt
{

    class SoundPlayer
    {
        [DllImport("winmm.dll", EntryPoint="PlaySound")]
        private static extern bool PlaySound(String lpszName, IntPtr hModule, int dwFlags);

        private String soundFile;
        private Thread soundThread = null;

        internal SoundPlayer() { }

        private void Play4SoundThread() {
            // Flags of 0 make PlaySound block until the sound ends, so this thread lasts as long
            // as the sound.
            PlaySound(soundFile, IntPtr.Zero, 0);
            soundThread.Abort();
            soundThread = null;
        }

        internal void Play4Sound(String soundFile) {
            this.soundFile = soundFile;
            if (soundThread != null) {
                soundThread.Abort();
            }
            soundThread = new Thread(new ThreadStart(Play4SoundThread));
            soundThread.Start();
        }
    }
}
