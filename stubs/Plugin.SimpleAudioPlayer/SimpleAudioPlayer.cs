// Stand-in for ISimpleAudioPlayer and CrossSimpleAudioPlayer (Plugin.SimpleAudioPlayer package), which no registry here
// serves: Load reads the sound from its stream (false when there is none); Play plays it on the host, which here means
// recording that it played.
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);

        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        private static readonly SimpleAudioPlayerImplementation actual = new SimpleAudioPlayerImplementation();

        /// <summary>The device's player.</summary>
        public static ISimpleAudioPlayer Current => actual;
    }

    public class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        private byte[] sonido;

        /// <summary>How many times a loaded sound was played; the host shows it.</summary>
        public int PlayCount { get; private set; }

        public bool Load(Stream audioStream)
        {
            sonido = null;
            if (audioStream == null)
            {
                return false;
            }
            var copia = new MemoryStream();
            audioStream.CopyTo(copia);
            sonido = copia.Length > 0 ? copia.ToArray() : null;
            return sonido != null;
        }

        public void Play()
        {
            if (sonido != null)
            {
                PlayCount++;
            }
        }
    }
}
