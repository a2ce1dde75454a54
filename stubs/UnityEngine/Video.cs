// Stand-in for Unity's UnityEngine.Video.VideoPlayer: nothing is decoded. A prepared url has a fixed 300 frames
// at 30 fps (10 s); Prepare completes on the next frame (Player.Post); the frame advances on the simulated clock
// while playing and stops at frameCount unless looping (Play then starts again from 0). Prepare on a prepared
// player raises prepareCompleted again. The target audio source is the field targetAudioSource.
using System;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;

        const int Fps = 30, Frames = 300;
        [SerializeField] string m_Url;
        public bool isLooping;
        public AudioSource targetAudioSource;
        bool prepared, preparing, playing;
        long startFrame;
        float startedAt;
        int generation;
        Texture2D frameTexture;

        public string url
        {
            get => m_Url;
            set
            {
                if (m_Url == value) return;
                Stop();
                m_Url = value;
            }
        }

        public bool isPrepared => prepared;
        public bool isPlaying => playing && prepared && (isLooping || Position < Frames);
        public ulong frameCount => prepared ? (ulong)Frames : 0;
        public Texture texture => prepared ? frameTexture ??= new Texture2D(640, 360) : null;

        public long frame
        {
            get
            {
                if (!playing || !prepared) return startFrame;
                return isLooping ? Position % Frames : Math.Min(Position, Frames - 1);
            }
            set
            {
                startFrame = value;
                startedAt = Time.realtimeSinceStartup;
            }
        }

        long Position => startFrame + (long)((Time.realtimeSinceStartup - startedAt) * Fps + 0.001f);

        public double time
        {
            get => (double)frame / Fps;
            set => frame = (long)(value * Fps);
        }

        public void Prepare()
        {
            if (preparing || string.IsNullOrEmpty(m_Url)) return;
            preparing = true;
            int g = generation;
            Player.Post(() =>
            {
                if (g != generation || this == null) return;
                preparing = false;
                prepared = true;
                startedAt = Time.realtimeSinceStartup;
                prepareCompleted?.Invoke(this);
            });
        }

        public void Play()
        {
            if (isPlaying) return;
            long f = frame;
            frame = f >= Frames - 1 ? 0 : f;
            playing = true;
            if (!prepared) Prepare();
        }

        public void Pause()
        {
            startFrame = frame;
            playing = false;
        }

        public void Stop()
        {
            playing = prepared = preparing = false;
            startFrame = 0;
            generation++;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex == 0 ? targetAudioSource : null;
    }
}
