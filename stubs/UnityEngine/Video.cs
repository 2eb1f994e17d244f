// Stand-in for the Unity engine: UnityEngine.Video. Nothing is drawn; the player keeps the clip's time,
// read from the MP4's mvhd header, and advances it by the frame time while playing.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoPlayer : Behaviour
    {
        public string url;
        public VideoSource source;
        public bool playOnAwake;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public double length { get; private set; }
        public double time { get; set; }

        public void Prepare()
        {
            byte[] mp4 = File.ReadAllBytes(url);
            int at = mp4.AsSpan().IndexOf("mvhd"u8) + 4;
            bool wide = mp4[at] == 1;
            double timescale = BigEndian(mp4, at + (wide ? 20 : 12), 4);
            length = BigEndian(mp4, at + (wide ? 24 : 16), wide ? 8 : 4) / timescale;
            isPrepared = true;
        }

        static long BigEndian(byte[] b, int at, int count)
        {
            long value = 0;
            for (int i = 0; i < count; i++) value = value << 8 | b[at + i];
            return value;
        }

        public void Play()
        {
            if (time >= length) time = 0;
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            isPlaying = false;
            isPaused = true;
        }

        public void Stop()
        {
            isPlaying = isPaused = false;
            time = 0;
        }

        /// <summary>At the end of a clip that does not loop the player pauses there.</summary>
        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= length)
            {
                time = length;
                Pause();
            }
        }
    }
}
