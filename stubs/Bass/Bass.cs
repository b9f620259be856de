// Stand-in for the BASS audio library, which no package registry here serves. It holds only the
// members that BassSoundEngine calls. There is no sound device behind it, so nothing is heard,
// but every stream keeps time as a player would: it plays for the file's length, read with
// TagLibSharp, and then stops.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Un4seen.Bass
{
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    public enum BASSFlag
    {
        BASS_DEFAULT = 0
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED = 0,
        BASS_ACTIVE_PLAYING = 1,
        BASS_ACTIVE_PAUSED = 3
    }

    /// <summary>
    /// Streams are addressed by the nonzero handle that BASS_StreamCreateFile returns. Every call
    /// takes one lock, so the calls may come from several threads.
    /// </summary>
    public static class Bass
    {
        private class Stream
        {
            public TimeSpan Length;
            // The position when play last started or stopped.
            public TimeSpan Position;
            // Runs only while the stream plays.
            public readonly Stopwatch Playing = new Stopwatch();
            public bool Paused;

            public TimeSpan CurrentPosition
            {
                get
                {
                    TimeSpan position = Position + Playing.Elapsed;
                    return position < Length ? position : Length;
                }
            }
        }

        private static readonly object streamLock = new object();
        private static readonly Dictionary<int, Stream> streams = new Dictionary<int, Stream>();
        private static int lastHandle;

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win, object clsid)
        {
            return true;
        }

        /// <summary>
        /// Returns a new nonzero handle for a file that can be read as sound, and 0 for any other.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            TimeSpan duration;
            try
            {
                using (TagLib.File tagFile = TagLib.File.Create(file))
                {
                    if ((tagFile.Properties.MediaTypes & TagLib.MediaTypes.Audio) == 0)
                    {
                        return 0;
                    }
                    duration = tagFile.Properties.Duration;
                }
            }
            catch (Exception)
            {
                return 0;
            }

            lock (streamLock)
            {
                lastHandle++;
                streams.Add(lastHandle, new Stream { Length = duration });
                return lastHandle;
            }
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            lock (streamLock)
            {
                Stream stream;
                if (!streams.TryGetValue(handle, out stream))
                {
                    return BASSActive.BASS_ACTIVE_STOPPED;
                }
                if (stream.Playing.IsRunning)
                {
                    if (stream.CurrentPosition < stream.Length)
                    {
                        return BASSActive.BASS_ACTIVE_PLAYING;
                    }
                    Halt(stream);
                }
                return stream.Paused ? BASSActive.BASS_ACTIVE_PAUSED : BASSActive.BASS_ACTIVE_STOPPED;
            }
        }

        /// <summary>
        /// Plays from the current position, or from the start when restart is set or the stream
        /// has reached its end.
        /// </summary>
        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (streamLock)
            {
                Stream stream;
                if (!streams.TryGetValue(handle, out stream))
                {
                    return false;
                }
                Halt(stream);
                if (restart || stream.Position >= stream.Length)
                {
                    stream.Position = TimeSpan.Zero;
                }
                stream.Paused = false;
                stream.Playing.Start();
                return true;
            }
        }

        public static bool BASS_ChannelPause(int handle)
        {
            lock (streamLock)
            {
                Stream stream;
                if (!streams.TryGetValue(handle, out stream) || !stream.Playing.IsRunning)
                {
                    return false;
                }
                Halt(stream);
                stream.Paused = stream.Position < stream.Length;
                return true;
            }
        }

        /// <summary>
        /// Stops the stream and leaves its position where it was.
        /// </summary>
        public static bool BASS_ChannelStop(int handle)
        {
            lock (streamLock)
            {
                Stream stream;
                if (!streams.TryGetValue(handle, out stream))
                {
                    return false;
                }
                Halt(stream);
                stream.Paused = false;
                return true;
            }
        }

        /// <summary>
        /// Takes the position in bytes; this stand-in has no sample data, so only 0, the start,
        /// is honoured.
        /// </summary>
        public static bool BASS_ChannelSetPosition(int handle, long pos)
        {
            lock (streamLock)
            {
                Stream stream;
                if (!streams.TryGetValue(handle, out stream) || pos != 0)
                {
                    return false;
                }
                bool playing = stream.Playing.IsRunning;
                Halt(stream);
                stream.Position = TimeSpan.Zero;
                if (playing)
                {
                    stream.Playing.Start();
                }
                return true;
            }
        }

        /// <summary>
        /// Stops the clock and keeps the position that it reached.
        /// </summary>
        private static void Halt(Stream stream)
        {
            stream.Position = stream.CurrentPosition;
            stream.Playing.Reset();
        }
    }
}
