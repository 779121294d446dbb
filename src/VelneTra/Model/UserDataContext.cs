/*
 * Central data object for the window. Its constructor restores the user from saved settings,
 * builds the home page and calls Reload to fill the left panel. Reload creates a fresh Favourites
 * folder collection each time, and it is read synchronously. The playlist and player are taken
 * from Player.Current rather than stored here. Log appends to a text log in the settings folder,
 * and Shutdown and SetSession persist the settings.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Sentinels;

namespace VelneTra.Model
{
    /// <summary>
    /// The program's data: the user, the left panel and its pages, the tracks and the home page.
    /// </summary>
    public sealed class UserDataContext : BindableObject
    {
        static UserDataContext instance;
        UserControl m_selectedPage;

        UserDataContext()
        {
            Setting settings = Setting.Instance();
            // Credentials is read as a raw object, unlike the other settings. The account level
            // comes from a saved enum name and defaults to Free; Enum.Parse throws on an unknown
            // name.
            UserSession.Current = new UserSession { Login = settings.Get("User") as string, Credentials = settings.Get("Password"), Session = settings.Get("Session") as string,
                AccountLevel = (UserAccountLevel)Enum.Parse(typeof(UserAccountLevel), settings.Get(nameof(UserAccountLevel)) as string ?? nameof(UserAccountLevel.Free)) };
            HomePageItems.Add(new HomePageItem { Group = "Advertisement" });
            HomePage = new HomePage(HomePageItems);
            Reload();
        }

        /// <summary>
        /// Created lazily on first access, with no lock.
        /// </summary>
        public static UserDataContext Instance => instance ?? (instance = new UserDataContext());

        public UserSession CurrentUser
        {
            get { return UserSession.Current; }
            // Assigning null installs an empty session, so UserSession.Current stays non-null for
            // code that reads it.
            set { UserSession.Current = value ?? new UserSession(); }
        }

        public ObservableCollection<Track> MainTracks => Player.Current.Playlist;
        public Player Player => Player.Current;
        public ObservableCollection<HomePageItem> HomePageItems { get; } = new ObservableCollection<HomePageItem>();
        public HomePage HomePage { get; }
        public ObservableCollection<UserControl> Pages { get; } = new ObservableCollection<UserControl>();
        public LeftPanelItemCollection LeftPanelItems { get; } = new LeftPanelItemCollection();
        public ObservableCollection<string> StatusMessages { get; } = new ObservableCollection<string>();
        public TrackCollectionDataItem Favourites { get; private set; }
        public TrackCollection ActiveTrackCollection { get; set; }

        public UserControl SelectedPage
        {
            get { return m_selectedPage; }
            set
            {
                // Any page that gets selected is also added to Pages once; null clears the
                // selection without touching Pages.
                if (value != null && !Pages.Contains(value))
                    Pages.Add(value);
                m_selectedPage = value;
                NotifyChange(nameof(SelectedPage));
            }
        }

        public void Log(string message)
        {
            Directory.CreateDirectory(Setting.Folder);
            // Each line starts with a sortable local timestamp, for example "2024-01-31T09:05:00
            // Shut down". The lock on this object keeps concurrent writers from overlapping.
            lock (this) File.AppendAllText(Path.Combine(Setting.Folder, "velnetra.log"), DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
        }

        public void SetOfflineMode(bool online)
        {
            // IsOnline is set to the argument as given, and the change is logged.
            CurrentUser.IsOnline = online;
            Log("Online: " + online);
        }

        public void SetSession(string session)
        {
            CurrentUser.Session = session;
            Setting.Instance().Set("Session", session);
            // Saving here writes the session to disk at once and also records the Launched key.
            Setting.Instance().Save();
        }

        public void Shutdown()
        {
            Setting.Instance().Save();
            Log("Shut down");
        }

        public void UpdateCollectionControllers()
        {
            // The player then follows that collection, and its playlist is refilled whenever the
            // collection reloads.
            if (ActiveTrackCollection != null)
                Player.Load(ActiveTrackCollection);
        }

        public void Reload()
        {
            LeftPanelItems.Clear();
            // Adds three panel items; each one's label and path come from the same looked-up
            // string, and the path is prefixed by another looked-up string.
            foreach (int name in new[] { 64112, 64123, 64132 })
                LeftPanelItems.Add(new LeftPanelDataItem("Panel", GlobalRes(ResourceStrings.Lookup(name)), null, null) { Path = ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(name) });
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "VelneTra", "Favourites");
            // The Favourites folder sits under the user's Music folder. Because folder collections
            // load synchronously, Favourites is filled before Reload returns.
            Favourites = new TrackCollectionDataItem("Favourites", GlobalRes("Favourites"), ResourceStrings.Lookup(3932), null,
                new TrackCollection(TrackCollectionType.FolderList, folder, "", true) { _parentPlaylistClassID = ResourceStrings.Lookup(3179) }, true);
            LeftPanelItems.Add(Favourites);
        }

        static string GlobalRes(string key)
        {
            // Passes null as the second argument for every lookup.
            return VelneTra.Common.GlobalRes.GetString(key, null);
        }
    }
}
