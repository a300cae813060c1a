// Stand-in for the PlayStation Mobile SDK: no sound is heard; starting a player prints its name.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Sce.PlayStation.Core.Audio
{
    public enum SoundStatus { Playing, Stopped }

    public class Sound
    {
        public Sound(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Sound not found: " + filename, filename);
            }
            Name = Path.GetFileNameWithoutExtension(filename);
            // Reads the file only to time Status below; no audio is loaded for playback, unlike
            // the SDK.
            Duration = readDuration(File.ReadAllBytes(filename));
        }

        internal string Name { get; }
        internal double Duration { get; }

        public SoundPlayer CreatePlayer()
        {
            return new SoundPlayer(this);
        }

        // Seconds of a RIFF WAVE file: data chunk size / byte rate; 0 when the header is not understood.
        private static double readDuration(byte[] wav)
        {
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
            {
                return 0;
            }
            long byteRate = 0;
            long dataSize = -1;
            int at = 12;
            while (at + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, at, 4);
                long size = BinaryPrimitives.ReadUInt32LittleEndian(wav.AsSpan(at + 4));
                if (id == "fmt " && at + 20 <= wav.Length)
                {
                    byteRate = BinaryPrimitives.ReadUInt32LittleEndian(wav.AsSpan(at + 16));
                }
                else if (id == "data")
                {
                    dataSize = size;
                }
                long next = at + 8 + size + (size & 1);
                if (next > wav.Length)
                {
                    break;
                }
                at = (int)next;
            }
            return byteRate > 0 && dataSize >= 0 ? (double)dataSize / byteRate : 0;
        }
    }

    public class SoundPlayer
    {
        private readonly Sound m_sound;
        private readonly Stopwatch m_clock = new Stopwatch();
        private bool m_playing;

        internal SoundPlayer(Sound sound)
        {
            m_sound = sound;
            Volume = 1;
            PlaybackRate = 1;
        }

        public float Volume { get; set; }
        public bool Loop { get; set; }
        public float PlaybackRate { get; set; }

        public SoundStatus Status
        {
            get
            {
                // Stops once wall-clock time since Play reaches that length, ignoring
                // PlaybackRate; the SDK reports the sound actually playing.
                if (m_playing && !Loop && m_clock.Elapsed.TotalSeconds >= m_sound.Duration)
                {
                    m_playing = false;
                }
                return m_playing ? SoundStatus.Playing : SoundStatus.Stopped;
            }
        }

        public void Play()
        {
            Console.Out.WriteLine("sound: " + m_sound.Name);
            m_clock.Restart();
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Dispose()
        {
            m_playing = false;
        }
    }

    public class Bgm
    {
        public Bgm(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Music not found: " + filename, filename);
            }
            Name = Path.GetFileNameWithoutExtension(filename);
        }

        internal string Name { get; }

        public BgmPlayer CreatePlayer()
        {
            return new BgmPlayer(this);
        }

        public void Dispose()
        {
        }
    }

    public class BgmPlayer
    {
        private readonly Bgm m_bgm;

        internal BgmPlayer(Bgm bgm)
        {
            m_bgm = bgm;
            Volume = 1;
        }

        public bool Loop { get; set; }
        public float Volume { get; set; }

        public void Play()
        {
            // Plays nothing, and Stop below does nothing, where the SDK plays and stops the music.
            Console.Out.WriteLine("music: " + m_bgm.Name);
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
