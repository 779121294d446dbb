/*
 * Holds one named track list, filled either from a folder on disk (FolderList) or from the
 * service, and raises Loaded after every load attempt. While a load runs, Tracks holds a single
 * LazyTrack titled with the name. Enumerating the collection leaves that placeholder out, so
 * consumers such as Player see only real tracks. Replace and GetEnumerator lock Tracks, so a
 * reader gets a whole snapshot. Add removes duplicates by track identity and, for folder
 * collections, also writes the new tracks into the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Sentinels;

namespace VelneTra.Model
{
    public sealed class TrackCollection : IEnumerable<Track>
    {
        static readonly string[] AudioExtensions = { ".mp3", ".wav", ".wma", ".m4a", ".aac", ".flac", ".aiff" };

        public string _parentPlaylistClassID;
        bool allowMetaData;
        readonly bool inFolder;

        public TrackCollection(TrackCollectionType type, string name, string displayName, bool load)
        {
            Type = type;
            Name = name;
            DisplayName = displayName;
            inFolder = type == TrackCollectionType.FolderList;
            // Genre lists get a path built from looked-up strings plus the name; all other types
            // use the name itself as the path.
            Location = new TrackLocation { Path = type == TrackCollectionType.GenreList ? ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(3162) + ":" + name : name };
            // IsLocal depends only on whether the path starts with a looked-up prefix.
            Device = new TrackDevice { IsLocal = Location.Path.StartsWith(ResourceStrings.Lookup(59181)) };
            Url = Location.Path;
            if (load)
                LoadContentsAsync();
        }

        public TrackCollectionType Type { get; }
        public string Name { get; }
        public string DisplayName { get; set; }
        public TrackDevice Device { get; set; }
        public TrackLocation Location { get; set; }
        public UserSession Owner { get; set; }
        public LastFMInfo LastFM { get; } = new LastFMInfo();
        public string Url { get; set; }
        public ObservableCollection<Track> Tracks { get; } = new ObservableCollection<Track>();
        public bool LoadTried { get; private set; }
        public event Action Loaded;
        public bool CheckForNewFiles { get; set; }
        public bool CacheRefresh { get; set; }
        public bool ReadFromFile { get; set; }
        public bool DisplayInCollectionsSearch { get; set; }
        public bool HideControls { get; set; }
        public bool HideDisplay { get; set; }

        public string GetTrackCollectionIdentity()
        {
            return Name;
        }

        public void SetAllowMetaData(bool value)
        {
            allowMetaData = value;
        }

        public bool NeedsRefresh()
        {
            // Folder collections never report a need. Others do while CacheRefresh is set, before
            // any load has finished, or while they are empty.
            return !inFolder && (CacheRefresh || !LoadTried || Tracks.Count == 0);
        }

        public void ReadOldTracksFromFile()
        {
            // Reads the folder synchronously without raising Loaded or changing LoadTried;
            // non-folder collections are left untouched.
            if (inFolder)
                Replace(ReadFolder());
        }

        public void LoadContentsAsync()
        {
            LoadTried = false;
            // The placeholder shows the collection's name until the real tracks replace it.
            Replace(new[] { new LazyTrack { Title = Name } });
            // Folder reads run on the calling thread, so those tracks are in place when this
            // returns. Service reads are queued to the thread pool.
            if (inFolder)
                Load();
            else
                ThreadPool.QueueUserWorkItem(o => Load());
        }

        void Load()
        {
            try
            {
                // Both readers return finished lists, so any read error is raised here, inside the
                // try.
                Replace(inFolder ? ReadFolder() : ReadService());
                CacheRefresh = false;
            }
            catch (Exception e)
            {
                // On failure the placeholder is replaced by an empty list, so it never stays
                // visible. CacheRefresh keeps its value, so a later NeedsRefresh still reports a
                // need.
                Replace(new Track[0]);
                UserDataContext.Instance.Log("Collection " + Name + ": " + e.Message);
            }
            // Handlers run before LoadTried becomes true, so during the event they still see
            // false.
            Loaded?.Invoke();
            LoadTried = true;
        }

        IEnumerable<Track> ReadFolder()
        {
            if (!Directory.Exists(Name))
                return new Track[0];
            // Tracks are ordered by file path. Files ending in .track come first, then audio files
            // in the same order.
            string[] files = Directory.GetFiles(Name).OrderBy(f => f).ToArray();
            // Audio files get their path as Id and their file name as Title. Album is the folder's
            // name only after SetAllowMetaData(true). The extension is lowercased for audio files
            // but must match ".track" exactly.
            return files.Where(f => Path.GetExtension(f) == ".track").Select(f => Track.Parse(File.ReadAllText(f).Split('|')))
                .Concat(files.Where(f => AudioExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).Select(f => new Track { Id = f, Uri = new Uri(f), Title = Path.GetFileNameWithoutExtension(f), Album = allowMetaData ? Path.GetFileName(Name) : "" })).ToList();
        }

        IEnumerable<Track> ReadService()
        {
            RequestFields args = new RequestFields();
            // Album lists search by name and keep only tracks whose Album equals the name exactly.
            // Other types ask for the collection by id.
            if (Type == TrackCollectionType.AlbumList)
                args["q"] = Name;
            else
                args["id"] = Name;
            string text = RequestClient.GetInstance(false).Send(Type == TrackCollectionType.AlbumList ? "search" : "collection", args, null);
            return RequestClient.Records(text).Select(Track.Parse).Where(t => Type != TrackCollectionType.AlbumList || t.Album == Name).ToList();
        }

        public void Add(IEnumerable<Track> tracks)
        {
            // Skips tracks whose identity is already present, then keeps only the first of any
            // tracks in the batch that share an identity.
            List<Track> added = tracks.Where(t => !this.Any(o => o.GetTrackIdentity() == t.GetTrackIdentity())).GroupBy(t => t.GetTrackIdentity()).Select(g => g.First()).ToList();
            if (inFolder)
            {
                Directory.CreateDirectory(Name);
                // File-based tracks are copied into the folder by file name, overwriting any
                // existing copy. Other tracks are saved as "<escaped Id>.track" in the '|' format
                // that Track.Parse reads back.
                foreach (Track t in added)
                    if (t.Uri.IsFile)
                        File.Copy(t.Uri.LocalPath, Path.Combine(Name, Path.GetFileName(t.Uri.LocalPath)), true);
                    else
                        File.WriteAllText(Path.Combine(Name, Uri.EscapeDataString(t.Id) + ".track"), string.Join("|", t.Id, t.Title, t.Artist, t.Album, t.Uri));
            }
            // The current contents are enumerated without a placeholder, so adding also removes a
            // LazyTrack left from loading.
            Replace(this.Concat(added).ToList());
        }

        void Replace(IEnumerable<Track> tracks)
        {
            lock (Tracks)
            {
                Tracks.Clear();
                foreach (Track t in tracks)
                    Tracks.Add(t);
            }
        }

        public IEnumerator<Track> GetEnumerator()
        {
            // The copy is taken under the same lock that Replace holds, so a reader never sees a
            // half-filled list.
            lock (Tracks) return Tracks.Where(t => !(t is LazyTrack)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class TrackDevice
    {
        public bool IsLocal { get; set; }
    }

    public sealed class TrackLocation
    {
        public string Path { get; set; }
    }

    public sealed class LastFMInfo : BindableObject
    {
        string m_userName;

        public string UserName
        {
            get { return m_userName; }
            set
            {
                m_userName = value;
                NotifyChange(nameof(UserName));
            }
        }
    }
}
