/*
 * Holds the play queue as a copy of one TrackCollection and picks the next track according to
 * Mode. The copy is refilled each time that collection raises Loaded. Load moves the subscription
 * from the previous collection to the new one, so only the current source rewrites the playlist. A
 * refill can run on the thread-pool worker that loads the collection.
 */
using System;
using System.Collections.ObjectModel;

namespace VelneTra.Model
{
    /// <summary>
    /// The playing list, its active track and the rule that picks the next one.
    /// </summary>
    public sealed class Player : BindableObject
    {
        static readonly Random random = new Random();
        Track m_active;
        TrackCollection m_source;

        public static Player Current { get; set; } = new Player();

        public ObservableCollection<Track> Playlist { get; } = new ObservableCollection<Track>();
        public TrackMode Mode { get; set; }

        public Track ActiveTrack
        {
            get { return m_active; }
            set
            {
                m_active = value;
                NotifyChange(nameof(ActiveTrack));
            }
        }

        public void Load(TrackCollection source)
        {
            // Unsubscribing first keeps an earlier collection's later loads from overwriting the
            // playlist.
            if (m_source != null)
                m_source.Loaded -= Refill;
            m_source = source;
            source.Loaded += Refill;
            // Fills at once with whatever the source already holds, without waiting for its next
            // Loaded event.
            Refill();
        }

        void Refill()
        {
            lock (Playlist)
            {
                Playlist.Clear();
                // Enumerating the source yields a snapshot that skips the loading placeholder.
                foreach (Track t in m_source)
                    Playlist.Add(t);
            }
        }

        public Track Next(int step)
        {
            // IndexOf gives -1 when ActiveTrack is null or not in the playlist.
            int index = Playlist.IndexOf(ActiveTrack);
            if (Playlist.Count == 0)
                return null;
            // Repeat-one replays the track only if it is still in the playlist; otherwise it falls
            // through to the stepping below.
            if (Mode == TrackMode.RepeatOne && index >= 0)
                return ActiveTrack;
            if (Mode == TrackMode.Shuffle)
                return Playlist[random.Next(Playlist.Count)];
            // Example: with 3 tracks, the active one at index 2 and step 1, the index becomes 3
            // and the result is null. With no active track (-1) and step 1, the result is the
            // first track.
            index += step;
            return index >= 0 && index < Playlist.Count ? Playlist[index] : null;
        }
    }
}
