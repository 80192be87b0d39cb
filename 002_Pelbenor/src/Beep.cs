using System;
using System.IO;
using System.Media;
using System.Runtime.InteropServices;

namespace Pelbenor
{
    /// <summary>
    /// Buzzer and signal sound class
    /// </summary>
    public class Beep
    {
        /// <summary>
        /// Flags for played sound
        /// </summary>
        [Flags]
        enum PlaySoundFlags : uint
        {
            /// <summary>
            /// play synchronously (default)
            /// </summary>
            Sync = 0x00000000,

            /// <summary>
            /// play asynchronously
            /// </summary>
            Async = 0x00000001,

            /// <summary>
            /// silence not default, if sound not found
            /// </summary>
            NoDefault = 0x00000002,

            /// <summary>
            /// pszSound points to a memory file
            /// </summary>
            Memory = 0x00000004,

            /// <summary>
            /// loop the sound until next sndPlaySound
            /// </summary>
            Loop = 0x00000008,

            /// <summary>
            /// don't stop any currently playing sound
            /// </summary>
            NoStop = 0x00000010,

            /// <summary>
            /// don't wait if the driver is busy
            /// </summary>
            NoWait = 0x00002000,

            /// <summary>
            /// name is a WIN32 system event name
            /// </summary>
            Alias = 0x00010000,

            /// <summary>
            /// name is a WIN32 system event id name
            /// </summary>
            AliasId = 0x00110000,

            /// <summary>
            /// name is a file name
            /// </summary>
            FileName = 0x00020000,

            /// <summary>
            /// name is a resource name or atom
            /// </summary>
            Resource = 0x00040004,

            /// <summary>
            /// purge non-static events for task
            /// </summary>
            Purge = 0x00000040,

            /// <summary>
            /// look for application specific association
            /// </summary>
            Application = 0x00000080
        }

        /// <summary>
        /// Play an default or custom sound
        /// </summary>
        /// <param name="low">True if 600hz otherwise 1200hz</param>
        /// <param name="wave">Play WAV file instead of speaker beep</param>
        public static void Play(bool low, bool wave)
        {
             // WAV files come from App.PathSounds. Async with NoWait returns at once and skips the
             // sound if the driver is busy.
             if (wave)
             {
                 if (low)
                     PlaySound(Path.Combine(App.PathSounds, FileLow), 0, PlaySoundFlags.NoWait | PlaySoundFlags.Async | PlaySoundFlags.FileName);
                 else
                     PlaySound(Path.Combine(App.PathSounds, FileHigh), 0, PlaySoundFlags.NoWait | PlaySoundFlags.Async | PlaySoundFlags.FileName);
             }
             else
             {
                 // The speaker beep blocks the calling thread: 250 ms at 600 Hz, or 500 ms at 1200
                 // Hz.
                 if (low)
                     DoBeep(600, 250);
                 else
                     DoBeep(1200, 500);
             }
        }

        //error sound
        public static void Error()
        {
            // This follows the Windows sound scheme, not the files in App.PathSounds.
            SystemSound(System.Media.SystemSounds.Beep);
        }
        //warning sound
        public static void Warning()
        {
            SystemSound(System.Media.SystemSounds.Exclamation);
        }

        /// <summary>
        /// Play alarm WAV sound file
        /// </summary>
        public static void Alarm()
        {
            // Without Async, the call blocks until the alarm file finishes playing.
            PlaySound(Path.Combine(App.PathSounds, FileAlarm), 0, PlaySoundFlags.FileName);
        }

        /// <summary>
        /// Win32 Beep takes the frequency in hertz and the duration in milliseconds.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "Beep")]
        private static extern int DoBeepNative(int nFreq, int nDuration);

        // Mono has neither the speaker beep nor winmm, and its system sounds play through a
        // SoundPlayer whose thread spins for ever where no sound device answers: the console beep
        // stands in for all three. The calls still take as long as on Windows: the beep its
        // duration, a file played without Async its length.
        private static void SystemSound(System.Media.SystemSound sound)
        {
            if (Type.GetType("Mono.Runtime") != null) Console.Beep();
            else sound.Play();
        }

        private static void DoBeep(int nFreq, int nDuration)
        {
            try { DoBeepNative(nFreq, nDuration); }
            catch (TypeLoadException) { Console.Beep(); System.Threading.Thread.Sleep(nDuration); }
        }

        private static void PlaySound(string file, int mod, PlaySoundFlags flags)
        {
            try { PlaySoundNative(file, mod, flags); }
            catch (TypeLoadException)
            {
                Console.Beep();
                // The data after the 44-byte header over the byte rate at offset 28.
                if ((flags & PlaySoundFlags.Async) == 0 && File.Exists(file))
                    using (BinaryReader wav = new BinaryReader(File.OpenRead(file)))
                    {
                        wav.BaseStream.Position = 28;
                        System.Threading.Thread.Sleep((int)((wav.BaseStream.Length - 44) * 1000 / Math.Max(1, wav.ReadInt32())));
                    }
            }
        }
        
        /// <summary>
        /// The second argument is a module handle, needed only for resource sounds, so it is 0
        /// here. The flag values follow the winmm SND_ constants.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "PlaySound")]
        private static extern int PlaySoundNative(string file, int mod, PlaySoundFlags flags);

        #region Resource names

        /// <summary>
        /// These names are resolved under App.PathSounds.
        /// </summary>
        const string FileAlarm = "alarm.wav";
        const string FileHigh = "high.wav";
        const string FileLow = "low.wav";

        #endregion
    }
}
