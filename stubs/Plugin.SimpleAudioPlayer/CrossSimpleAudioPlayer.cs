// Stand-in for Plugin.SimpleAudioPlayer (sound playback, not served here): only the members RENBEMEX calls.
// There is no speaker here: the loaded clip and every clip played are kept in memory.
using System.Collections.Generic;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static SimpleAudioPlayerImplementation Current { get; } = new SimpleAudioPlayerImplementation();
    }

    public sealed class SimpleAudioPlayerImplementation
    {
        private readonly object _gate = new object();
        private readonly List<string> _played = new List<string>();
        private string _loaded;

        internal SimpleAudioPlayerImplementation()
        {
        }

        /// <summary>
        /// The file name given to the last Load call (null before any call).
        /// </summary>
        public string Loaded
        {
            get
            {
                lock (_gate)
                {
                    return _loaded;
                }
            }
        }

        /// <summary>
        /// A snapshot of the clips played so far, oldest first.
        /// </summary>
        public IReadOnlyList<string> Played
        {
            get
            {
                lock (_gate)
                {
                    return _played.ToArray();
                }
            }
        }

        /// <summary>
        /// Replaces the loaded clip. Always succeeds, since nothing is read.
        /// </summary>
        public bool Load(string fileName)
        {
            lock (_gate)
            {
                _loaded = fileName;
            }
            return true;
        }

        /// <summary>
        /// Records the loaded clip as played; does nothing when no clip is loaded.
        /// </summary>
        public void Play()
        {
            lock (_gate)
            {
                if (_loaded != null)
                {
                    _played.Add(_loaded);
                }
            }
        }
    }
}
