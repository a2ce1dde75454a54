// Stand-in for Unity's AudioClip, AudioSource and AudioType: silent; a clip's length is read from its
// WAV header (data size / byte rate) or its first MPEG audio frame header (Layer III bitrates;
// bytes after any ID3v2 tag * 8 / bitrate).
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { MPEG = 13 }

    public class AudioClip : Object
    {
        public float length;

        static readonly int[] Mpeg1Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Mpeg2Kbps = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };

        internal static AudioClip LoadFile(string file) => FromBytes(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));

        // A RIFF file is a WAV; anything else is read as MPEG audio.
        internal static AudioClip FromBytes(byte[] b, string name) => new AudioClip
        {
            name = name,
            length = b.Length > 12 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' ? WavLength(b) : MpegLength(b)
        };

        static float WavLength(byte[] b)
        {
            int byteRate = 0;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4);
                if (id == "fmt " && p + 16 <= b.Length) byteRate = BitConverter.ToInt32(b, p + 16);
                if (id == "data") return byteRate > 0 ? (float)Math.Min(size, b.Length - p - 8) / byteRate : 0;
                p += 8 + size + (size & 1);
            }
            return 0;
        }

        static float MpegLength(byte[] b)
        {
            int p = 0;
            if (b.Length > 10 && b[0] == 'I' && b[1] == 'D' && b[2] == '3')
                p = 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]);
            for (; p + 4 <= b.Length; p++)
            {
                if (b[p] != 0xFF || (b[p + 1] & 0xE0) != 0xE0) continue;
                int index = b[p + 2] >> 4;
                if (index == 0 || index == 15) continue;
                int kbps = ((b[p + 1] >> 3) & 3) == 3 ? Mpeg1Kbps[index] : Mpeg2Kbps[index];
                // Every frame is assumed to have the first frame's bitrate, so a variable-bitrate
                // file gets only an estimate, whereas Unity takes a clip's length from its decoded
                // audio.
                return (b.Length - p) * 8f / (kbps * 1000);
            }
            return 0;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        float startedAt, pausedAt = -1;
        bool playing;

        public bool isPlaying => playing && pausedAt < 0 && (loop || clip == null || Time.realtimeSinceStartup - startedAt < clip.length);

        public void Play() { playing = true; pausedAt = -1; startedAt = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; pausedAt = -1; }
        public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.realtimeSinceStartup; }
        public void UnPause()
        {
            if (pausedAt < 0) return;
            startedAt += Time.realtimeSinceStartup - pausedAt;
            pausedAt = -1;
        }
    }
}
