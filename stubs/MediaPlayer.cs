// 代用品: WPF の MediaPlayer (Mono にはない) の代わり。音は鳴らさず、Play で開いたファイル名を1行書くだけ。
using System;

namespace System.Windows.Media {
    class MediaPlayer {
        private Uri mUri;
        public double Volume { get; set; }
        public TimeSpan Position { get; set; }
        public event EventHandler MediaEnded;

        public void Open(Uri uri) {
            mUri = uri;
        }

        public void Play() {
            Console.WriteLine("♪ " + mUri.OriginalString);
        }

        /// <summary>
        /// Empty here; WPF's Stop halts playback and rewinds.
        /// </summary>
        public void Stop() {
        }

        public void Pause() {
        }
    }
}
