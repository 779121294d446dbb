/*
 * Helper members of the main window controller read the window and the shared UserDataContext,
 * start service requests on BackgroundThread.Run or the thread pool, and pass changes to bound
 * collections back through InvokeOnUiThread. Track commands find their targets through
 * ShownTracks, which picks either the playing list or the collection behind the selected page, and
 * SelectedTracks filters that list. The start-up handlers load favourites, messages and friends,
 * fill the home page and check for updates. Status messages are kept in a list without duplicates.
 * Left panel selection sends collection items through SelectCollection, so the player mode, the
 * active collection and the page change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using Microsoft.VisualBasic;
using VelneTra.Common;
using VelneTra.Model;
using Sentinels;

namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController
    {
        const string ForwardKey = "Forward";

        private MainWindow mMainWindow;
        private WindowInteropHelper mWindowInteropHelper;
        private MainWindowController mMainWindowViewModel;
        private UserDataContext dataSource;
        private AudioPlayer mPlayer;
        private ListCollectionView MainTracksCollectionView;
        private ListCollectionView mHomePageCollectionView;
        /// <summary>
        /// While this is set, SelectLeftPanelItem ignores a selection whose page is already shown.
        /// </summary>
        private bool fLeftPanelUpdating;
        private readonly object leftPanelLock = new object();
        /// <summary>
        /// Holds the raw reply of the services request once GetGeneralServicesInfo has run, and is
        /// empty until then.
        /// </summary>
        private string serviceInformation = "";

        /// <summary>
        /// This is null when the registered controller is not a MainWindowController, because the
        /// as cast gives null instead of throwing.
        /// </summary>
        public static MainWindowController Instance => ControllerRegistry.Controller as MainWindowController;

        private LeftPanelMenuControl LeftPanelMenu => mMainWindow.LeftPanelMenu;
        protected override UIElement CommandTarget => mMainWindow;

        private sealed partial class ApplySkinState
        {
            public object Skin;
        }

        /// <summary>
        /// It matches by exact, case-sensitive name equality, and SearchText must be set before the
        /// method is used.
        /// </summary>
        private sealed class FriendMatcher
        {
            public string SearchText;

            public bool MatchesFriendName(FacebookFriend friend)
            {
                return friend.Name == SearchText;
            }
        }

        #region Helpers

        /// <summary>
        /// Dispatcher.Invoke blocks the calling thread until the action has run on the window's
        /// dispatcher. When it is called from the UI thread, the action runs inline.
        /// </summary>
        public void InvokeOnUiThread(Action action)
        {
            mMainWindow.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// It accepts a string parameter or a Uri, returning the Uri's OriginalString, and anything
        /// else gives null.
        /// </summary>
        private static string RetrieveStringCommand(CommandData d)
        {
            return d.Param as string ?? (d.Param as Uri)?.OriginalString;
        }

        private static Hyperlink FindHyperlink(object data)
        {
            return data as Hyperlink;
        }

        /// <summary>
        /// With the Playing tab selected it returns the main track list. Otherwise it returns the
        /// collection behind the selected page, or null when there is no page or the page is not a
        /// TrackCollectionDataItem.
        /// </summary>
        private IEnumerable<Track> ShownTracks()
        {
            return mMainWindow.PlayingTab.IsSelected ? dataSource.MainTracks : (dataSource.SelectedPage?.DataContext as TrackCollectionDataItem)?.TrackCollection;
        }

        private List<Track> SelectedTracks()
        {
            // The result is never null, because a missing list becomes empty. ToList takes a
            // snapshot, so later IsSelected changes do not alter it.
            return (ShownTracks() ?? Enumerable.Empty<Track>()).Where(t => t.IsSelected).ToList();
        }

        private TrackCollectionDataItem SelectedCollection()
        {
            return LeftPanelMenu.SelectedItem as TrackCollectionDataItem;
        }

        /// <summary>
        /// It drops a prefix as long as the string from ResourceStrings.Lookup(7139), turns every
        /// colon into a slash and appends the rest to the server base URL. Substring throws when
        /// uri is shorter than that prefix.
        /// </summary>
        private static string WebAddress(string uri)
        {
            return ServerSettings.BaseUrl + uri.Substring(ResourceStrings.Lookup(7139).Length).Replace(':', '/');
        }

        /// <summary>
        /// A selected track takes precedence: a local file gives null, and any other track gives
        /// the looked-up prefix plus its id. With nothing selected, the shown collection's path is
        /// returned only if it starts with the prefix that WebAddress strips, otherwise null.
        /// </summary>
        private string SelectedUri()
        {
            Track track = SelectedTracks().FirstOrDefault();
            TrackCollection collection = ShownTracks() as TrackCollection;
            if (track != null)
                return track.Uri.IsFile ? null : ResourceStrings.Lookup(21810) + track.Id;
            return collection?.Location.Path.StartsWith(ResourceStrings.Lookup(7139)) == true ? collection.Location.Path : null;
        }

        /// <summary>
        /// When offline, it queues a reconnect attempt on the thread pool and returns false at
        /// once, so the caller does not wait for the retry.
        /// </summary>
        private bool CheckOnline()
        {
            if (Online)
                return true;
            ThreadPool.QueueUserWorkItem(new ConnectRetryClosure { Controller = this }.ConnectWithRetry);
            return false;
        }

        private static bool IsFacebookProfileUrl(string url)
        {
            return url.StartsWith(ResourceStrings.Lookup(7139) + "friend:");
        }

        /// <summary>
        /// For "  a\r\nb " the result is "a b". Carriage returns are removed before line feeds
        /// become spaces, so a CRLF pair turns into one space, not two.
        /// </summary>
        private static string SingleLine(string s)
        {
            return s.Trim().Replace("\r", "").Replace("\n", " ");
        }

        /// <summary>
        /// On the UI thread it only refreshes the collection controllers. From a worker thread it
        /// reads the friends marked as loading, fetches each friend's items with a blocking request
        /// and shows them as a results page. The finally block resets the status to online or
        /// offline even when the request or the parsing throws.
        /// </summary>
        private void InitializeTracks()
        {
            if (mMainWindow.Dispatcher.CheckAccess())
            {
                dataSource.UpdateCollectionControllers();
                return;
            }
            List<FacebookFriend> loading = null;
            // The filtered list is copied with ToList inside the synchronous dispatcher call, so
            // the worker loop does not enumerate the settings list off the UI thread.
            InvokeOnUiThread(() => loading = Setting.Instance().FacebookFriendList.Where(f => f.Status == FacebookFriend.LoadingStatus).ToList());
            foreach (FacebookFriend friend in loading)
            {
                try
                {
                    ShowTracks(friend.Name, RequestClient.Records(RequestClient.GetInstance(false).Send("item", new RequestFields { { "id", friend.Id } }, null)).Select(Track.Parse));
                }
                finally
                {
                    friend.Status = friend.IsOnline ? "online" : "offline";
                }
            }
        }

        /// <summary>
        /// The results collection is built on the calling thread, and only the page swap is sent to
        /// the UI thread.
        /// </summary>
        private void ShowTracks(string title, IEnumerable<Track> tracks)
        {
            TrackCollection tc = new TrackCollection(TrackCollectionType.SearchResults, title, title, false);
            tc.Add(tracks);
            InvokeOnUiThread(() => dataSource.SelectedPage = new TrackCollectionDataItem("Results", title, ResourceStrings.Lookup(3932), null, tc, false).Page);
        }

        private void ShowTracks(string title, string method, RequestFields args)
        {
            // The request and the parsing run on a background thread, and the results page appears
            // once both finish.
            BackgroundThread.Run(0, () => ShowTracks(title, RequestClient.Records(RequestClient.GetInstance(false).Send(method, args, null)).Select(Track.Parse)));
        }

        #endregion

        #region Start-up

        /// <summary>
        /// The link is run as a playlist command, and marking the event handled stops other
        /// handlers from acting on it.
        /// </summary>
        private void OpenHyperlink(object sender, RequestNavigateEventArgs e)
        {
            SendMusicMessage(e.Uri.OriginalString, true);
            e.Handled = true;
        }

        private void OnMainWindowActivated(object sender, EventArgs e)
        {
            isActive = true;
            // Requerying lets the commands' CanExecute states refresh when the window gets focus
            // back.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnMainWindowDeactivated(object sender, EventArgs e)
        {
            isActive = false;
        }

        /// <summary>
        /// A skin change is applied on the UI thread with the setting value read at this moment. A
        /// driver change closes the current player, which stops any playing track, and creates a
        /// new player on the default device.
        /// </summary>
        private void OnUserChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Skin")
                InvokeOnUiThread(new ApplySkinState { Skin = Setting.Instance().Get("Skin") }.ApplySkin);
            else if (e.PropertyName == nameof(SoundOutputDriver))
            {
                mPlayer.Close();
                mPlayer = AudioPlayer.Create(AudioDevice.GetDefault());
            }
        }

        private void OnHomePageCurrentChanged(object sender, EventArgs e)
        {
            if (mHomePageCollectionView.CurrentItem is HomePageItem item && item.Uri != null)
                SendMusicMessage(item.Uri, true);
        }

        private void FilloutHomePageFromCache()
        {
            dataSource.HomePage.FillFromCache();
        }

        private void PluginsUpdaterDownloader()
        {
            dataSource.Log("Plug-ins downloaded: " + Maintenance.DownloadPlugins());
        }

        private void PluginsUpdaterInstaller()
        {
            dataSource.Log("Plug-ins installed: " + Maintenance.InstallPlugins());
        }

        private void GetGeneralServicesInfo()
        {
            serviceInformation = RequestClient.GetInstance(false).Send("services", new RequestFields(), null);
        }

        /// <summary>
        /// The reply is split on '|'. The first part is the text, shown only when show is true, and
        /// the second is the link, empty if absent. For example, "Sale|x" with show false gives
        /// empty text and the link x.
        /// </summary>
        private void LoadAdvertisement(string url, object state, bool show)
        {
            BackgroundThread.Run(0, () =>
            {
                string[] ad = RequestClient.GetInstance(false).Send(url, new RequestFields(), null).Split('|');
                HomePageDataContext.AdvertisementText.Value = show ? ad[0] : "";
                HomePageDataContext.AdvertisementUrl.Value = ad.Length > 1 ? ad[1] : "";
            });
        }

        /// <summary>
        /// Each non-empty line of the categories reply becomes a Programs item unless an item with
        /// that title already exists. Invoke waits for each addition, so a category that repeats
        /// within the reply is also added only once.
        /// </summary>
        private void UpdateSpecialProgramsCategories()
        {
            foreach (string category in RequestClient.GetInstance(false).Send("categories", new RequestFields(), null).Split('\n').Where(c => c != ""))
                if (!dataSource.HomePageItems.Any(i => i.Title == category))
                    InvokeOnUiThread(() => dataSource.HomePageItems.Add(new HomePageItem { Group = "Programs", Title = category, Uri = ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(5513) + ":" + category }));
        }

        private void CleanupNavigationCacheDirectory()
        {
            dataSource.Log("Navigation cache files deleted: " + Maintenance.CleanNavigationCache(TimeSpan.FromDays(30)));
        }

        private void CheckForUpdates()
        {
            Version newer = Maintenance.NewerVersion();
            ShowStatusMessage(newer == null ? "VelneTra is up to date." : "VelneTra " + newer + " is available.", null, true);
        }

        /// <summary>
        /// If now is false and the window has not loaded yet, the message is deferred to a Loaded
        /// handler, which resends it with now true.
        /// </summary>
        private void SendMusicMessage(string message, bool now)
        {
            if (now || mMainWindow.IsLoaded)
                new PlaylistCommandRunner { Owner = this, Label = message }.Execute();
            else
                mMainWindow.Loaded += (s, e) => SendMusicMessage(message, true);
        }

        /// <summary>
        /// Favourites are reloaded first, and messages and friends load in the background. A
        /// reconnect is queued only when the user has no session.
        /// </summary>
        private void StartSession()
        {
            RefreshCollection(dataSource.Favourites.TrackCollection);
            BackgroundThread.Run(0, MessageCenter.Instance.Load);
            BackgroundThread.Run(0, () => dataSource.CurrentUser.GetFriends(false));
            if (dataSource.CurrentUser.Session == null)
                CheckOnline();
        }

        /// <summary>
        /// The wait cursor is set on the UI thread before the load is queued on the thread pool.
        /// </summary>
        private void LoadCollections(TrackCollectionDataItem item)
        {
            InvokeOnUiThread(() => Mouse.OverrideCursor = Cursors.Wait);
            ThreadPool.QueueUserWorkItem(new CollectionLoader { Owner = this, CollectionItem = item }.LoadCollections);
        }

        #endregion

        #region Status line and messages

        private void ShowStatusMessage(string text, object state, bool show)
        {
            InvokeOnUiThread(() =>
            {
                // Text is added only when show is true and it is not already listed, so repeated
                // failures produce a single status line.
                if (show && !dataSource.StatusMessages.Contains(text))
                    dataSource.StatusMessages.Add(text);
            });
        }

        private void HideStatusMessage(string text)
        {
            InvokeOnUiThread(() => dataSource.StatusMessages.Remove(text));
        }

        private void OnReconnected()
        {
            // BeginInvoke returns at once. The message is removed later on the UI thread, and it
            // is the same resource string that CallService adds on a failure.
            mMainWindow.Dispatcher.BeginInvoke(new Action<string>(HideStatusMessage), GlobalRes.GetString(ResourceStrings.Lookup(28573), null));
        }

        /// <summary>
        /// This runs the deletion on the calling thread, unlike ReadMessage, which moves its call
        /// to a background thread.
        /// </summary>
        public void DeleteAllMessagesAsync()
        {
            CallService("Delete all messages", MessageCenter.Instance.DeleteAll);
        }

        public void ReadMessage(List<Message> messages, bool read)
        {
            BackgroundThread.Run(0, () => CallService("Mark messages", () => MessageCenter.Instance.Mark(messages, read)));
        }

        /// <summary>
        /// Only WebException is caught: it is logged with the label, and the status message that
        /// OnReconnected later removes is shown. Any other exception propagates to the caller.
        /// </summary>
        private void CallService(string what, Action call)
        {
            try
            {
                call();
            }
            catch (WebException e)
            {
                dataSource.Log(what + ": " + e.Message);
                ShowStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28573), null), null, true);
            }
        }

        private static IEnumerable<Message> Messages(CommandData d)
        {
            // A single Message becomes a one-item array, and a list gives its Message elements.
            // Anything else gives an empty sequence.
            return d.Param is Message m ? new[] { m } : (d.Param as IList)?.OfType<Message>() ?? Enumerable.Empty<Message>();
        }

        #endregion

        #region Collections

        /// <summary>
        /// It picks the first default collection other than Favourites. It selects that collection
        /// only when nothing or the first item is selected (SelectedIndex -1 or 0), so a choice the
        /// user has already made is kept.
        /// </summary>
        private void OnMarkedCollectionsLoaded()
        {
            InvokeOnUiThread(() =>
            {
                TrackCollectionDataItem marked = dataSource.LeftPanelItems.OfType<TrackCollectionDataItem>().FirstOrDefault(i => i.IsDefault && i != dataSource.Favourites);
                if (marked != null && LeftPanelMenu.SelectedIndex <= 0)
                    LeftPanelMenu.SelectedItem = marked;
            });
        }

        private void SelectItemData(object data)
        {
            // If the given page is the one being shown, the first left panel item's page is shown
            // instead, or null when the panel is empty.
            if (dataSource.SelectedPage == data)
                dataSource.SelectedPage = dataSource.LeftPanelItems.FirstOrDefault()?.Page;
        }

        private void RefreshCollection(TrackCollection collection)
        {
            // It falls back to Favourites when no panel item holds that collection.
            LoadCollections(dataSource.LeftPanelItems.OfType<TrackCollectionDataItem>().FirstOrDefault(i => i.TrackCollection == collection) ?? dataSource.Favourites);
        }

        private void CommandTogglePanelButton()
        {
            mMainWindow.LeftPanelToggle.IsChecked = true;
        }

        /// <summary>
        /// It returns null when the name is blank, including when the input box is cancelled, or
        /// when FindCollection already finds a collection for the folder under My Music\VelneTra.
        /// </summary>
        private TrackCollectionDataItem NewPlaylist(string caption)
        {
            string name = Interaction.InputBox(caption, "VelneTra", "Playlist");
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "VelneTra", name);
            if (string.IsNullOrWhiteSpace(name) || FindCollection(folder) != null)
                return null;
            TrackCollectionDataItem item = new TrackCollectionDataItem(ResourceStrings.Lookup(3162), name, ResourceStrings.Lookup(3932), ResourceStrings.Lookup(4002),
                new TrackCollection(TrackCollectionType.FolderList, folder, name, true), false);
            // Passing true also writes the collection's line into the stored collection list in
            // the settings.
            dataSource.LeftPanelItems.AddItem(item, true);
            CollectionViewSource.GetDefaultView(dataSource.LeftPanelItems).MoveCurrentTo(item);
            return item;
        }

        private void SelectCollection(TrackCollectionDataItem item)
        {
            // Every switch to another collection resets the player to sequential mode.
            dataSource.Player.Mode = TrackMode.Sequential;
            dataSource.ActiveTrackCollection = item.TrackCollection;
            dataSource.SelectedPage = item.Page;
            dataSource.UpdateCollectionControllers();
        }

        public void SelectLeftPanelItem(LeftPanelDataItem item)
        {
            // The && operator binds tighter than ||, so the method returns for a null item, and
            // also for a reselection of the current page while the panel is updating.
            if (item == null || fLeftPanelUpdating && item.Page == dataSource.SelectedPage)
                return;
            if (item is TrackCollectionDataItem collection)
                SelectCollection(collection);
            else
                dataSource.SelectedPage = item.Page;
        }

        #endregion
    }
}
