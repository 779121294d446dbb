/*
 * Supplies paired can-run and run handlers for the main window's playback, collection, link,
 * message, session and navigation commands. All of them read and change the shared data source and
 * the audio player. Several can-run checks repeat the lookup their run handler makes, such as
 * TrackToPlay or RetrieveStringCommand. Slow work is handed to the thread pool or a background
 * runner, and the sign-in dialog after sign-out is queued on the window dispatcher. Navigation
 * keeps named lists of history entries, and each entry is mapped to the label it replays.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using VelneTra.DefaultSkin.Views;
using VelneTra.Model;
using Sentinels;

namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController
    {
        /// <summary>
        /// This is false when nobody is signed in, as well as when the user is offline.
        /// </summary>
        private bool Online => dataSource.CurrentUser?.IsOnline == true;

        #region Playback

        private Track TrackToPlay()
        {
            // The lookup falls through in order: the first selected track, the player's active
            // track, the first main track, then the first track of the active collection. It
            // returns null when all are empty.
            return SelectedTracks().FirstOrDefault() ?? dataSource.Player.ActiveTrack ?? dataSource.MainTracks.FirstOrDefault() ?? dataSource.ActiveTrackCollection?.FirstOrDefault();
        }

        private bool CanTogglePlayPause(CommandData d) => mPlayer.IsPlaying || mPlayer.IsPaused || TrackToPlay() != null;
        private void OnTogglePlayPause(CommandData d)
        {
            // A playing track pauses and a paused one resumes; only from a stopped state does this
            // start a track through OnPlay.
            if (mPlayer.IsPlaying) mPlayer.Pause();
            else if (mPlayer.IsPaused) mPlayer.Resume();
            else OnPlay(d);
        }

        private bool CanPlay(CommandData d) => TrackToPlay() != null;
        private void OnPlay(CommandData d)
        {
            // TrackToPlay runs again here instead of reusing the result from CanPlay, so the track
            // follows the state at the moment the command runs.
            Track track = TrackToPlay();
            // A track outside the main list is handled first: the shown collection is loaded into
            // the player when it holds the track, and otherwise the collection controllers are
            // refreshed.
            if (!dataSource.MainTracks.Contains(track))
            {
                if (ShownTracks() is TrackCollection shown && shown.Contains(track))
                    dataSource.Player.Load(shown);
                else
                    dataSource.UpdateCollectionControllers();
            }
            mPlayer.Play(track);
        }
        private bool CanPause(CommandData d) => mPlayer.IsPlaying;
        private void OnPause(CommandData d) => mPlayer.Pause();
        private bool CanStop(CommandData d) => mPlayer.IsPlaying || mPlayer.IsPaused;
        private void OnStop(CommandData d) => mPlayer.Stop();
        /// <summary>
        /// The same Next call serves both the check and the move, with 1 for the following track
        /// and -1 for the previous one.
        /// </summary>
        private bool CanNextTrack(CommandData d) => dataSource.Player.Next(1) != null;
        private void OnNextTrack(CommandData d) => mPlayer.Play(dataSource.Player.Next(1));
        private bool CanPreviousTrack(CommandData d) => dataSource.Player.Next(-1) != null;
        private void OnPreviousTrack(CommandData d) => mPlayer.Play(dataSource.Player.Next(-1));
        private bool CanIncreaseVolume(CommandData d) => mPlayer.Volume < 1f;
        private void OnIncreaseVolume(CommandData d) => mPlayer.Volume += AudioPlayer.VolumeStep;
        private bool CanDecreaseVolume(CommandData d) => mPlayer.Volume > 0f;
        private void OnDecreaseVolume(CommandData d) => mPlayer.Volume -= AudioPlayer.VolumeStep;
        private bool CanMuteVolume(CommandData d) => mPlayer.Track != null;
        private void OnMuteVolume(CommandData d) => mPlayer.ToggleMute();
        /// <summary>
        /// Fast forward is enabled while the position is short of the length, and rewind while it
        /// is past zero; each moves by one SeekStep.
        /// </summary>
        private bool CanFastForward(CommandData d) => mPlayer.Track != null && mPlayer.Position < mPlayer.Length;
        private void OnFastForward(CommandData d) => mPlayer.Seek(AudioPlayer.SeekStep);
        private bool CanRewind(CommandData d) => mPlayer.Track != null && mPlayer.Position > TimeSpan.Zero;
        private void OnRewind(CommandData d) => mPlayer.Seek(-AudioPlayer.SeekStep);

        #endregion

        #region Collections

        private bool CanNewPlaylist(CommandData d) => true;
        private void OnNewPlaylist(CommandData d) => NewPlaylist("Name of the new playlist");
        /// <summary>
        /// Only an online user can create a shared playlist; once one is created, its tracks are
        /// exported on the thread pool.
        /// </summary>
        private bool CanNewSharedPlaylist(CommandData d) => Online;
        private void OnNewSharedPlaylist(CommandData d)
        {
            TrackCollectionDataItem item = NewPlaylist("Name of the new shared playlist");
            if (item != null)
                ThreadPool.QueueUserWorkItem(new ExportTracksState { Tracks = item.TrackCollection }.ExportTracks);
        }

        /// <summary>
        /// Only collections whose category equals the text of id 3162 can be renamed. With nothing
        /// selected, null is compared against that text and the check fails.
        /// </summary>
        private bool CanRename(CommandData d) => SelectedCollection()?.Category == ResourceStrings.Lookup(3162);
        private void OnRename(CommandData d)
        {
            TrackCollectionDataItem item = SelectedCollection();
            string name = Interaction.InputBox("New name", "VelneTra", item.Name);
            // InputBox returns an empty string on cancel, so cancelling and a blank entry both
            // leave the name unchanged.
            if (string.IsNullOrWhiteSpace(name))
                return;
            item.Name = name;
            dataSource.LeftPanelItems.AddItem(item, true);
        }

        private bool CanAddPlaylist(CommandData d) => RetrieveStringCommand(d) != null;
        private bool CanAddFavourites(CommandData d) => SelectedTracks().Count > 0;
        private void OnAddFavourites(CommandData d) => dataSource.Favourites.Drop(new DragPayload<Track>(d.Source, SelectedTracks()), null);
        private bool CanAddToPlaylist(CommandData d) => SelectedTracks().Count > 0 || FindHyperlink((d.Param as MenuItem)?.DataContext) != null;
        private void OnAddToPlaylist(CommandData d)
        {
            // When the playing tab is selected, tracks come from the playing list; otherwise they
            // come from the selected page's content, or null if no page is selected.
            object shown = mMainWindow.PlayingTab.IsSelected ? mMainWindow.PlayingList : dataSource.SelectedPage?.Content;
            ThreadPool.QueueUserWorkItem(new LoadTracksClosure { MenuSender = d.Param as MenuItem, ListSource = shown, Controller = this, Command = d }.LoadTracks);
        }

        private bool CanMoreLikeThis(CommandData d) => Online && SelectedTracks().Count == 1;
        private void OnMoreLikeThis(CommandData d)
        {
            // Index 0 relies on CanMoreLikeThis having required exactly one selected track.
            Track track = SelectedTracks()[0];
            ShowTracks("Like " + track.Title, "similar", new RequestFields { { "track", track.Id } });
        }

        private bool CanRandomAlbum(CommandData d) => Online;
        private void OnRandomAlbum(CommandData d) => ShowTracks("Random album", "album/random", new RequestFields());

        #endregion

        #region Links

        private bool CanOpenHyperlink(CommandData d) => RetrieveStringCommand(d) != null;
        /// <summary>
        /// The query text from id 64020 is appended to the label before it is sent on.
        /// </summary>
        private void OnOpenHyperlink(CommandData d) => SendMusicMessage(RetrieveStringCommand(d) + ResourceStrings.Lookup(64020), true);
        private bool CanSendURI(CommandData d)
        {
            string label = RetrieveStringCommand(d);
            // The three history labels, made of the prefix from id 7139 joined with back, forward
            // or refresh, follow the history state. Any other label is enabled when it is
            // non-empty.
            if (label == ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(18102))
                return CanNavigateBack();
            if (label == ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(18140))
                return CanNavigateForward();
            if (label == ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(18131))
                return CanRefreshPage();
            return !string.IsNullOrEmpty(label);
        }

        private void OnSendURI(CommandData d)
        {
            string label = RetrieveStringCommand(d);
            // When a friend is behind the source element, the label becomes a message to that
            // friend, sent on a background runner with the label as title, body and link. Any
            // other source navigates to the label.
            if ((d.Source as FrameworkElement)?.DataContext is FacebookFriend friend)
            {
                SendMessageClosure message = new SendMessageClosure { Fields = new RequestFields { { "to", friend.UserId }, { "title", label }, { "body", label }, { "link", label } } };
                BackgroundThread.Run(0, () => message.Send(null));
            }
            else
                SendMusicMessage(label + ResourceStrings.Lookup(64020), true);
        }
        private bool CanGetURI(CommandData d) => SelectedUri() != null;
        private void OnGetURI(CommandData d) => Clipboard.SetText(SelectedUri());
        private bool CanGetHttpLink(CommandData d) => SelectedUri() != null;
        private void OnGetHttpLink(CommandData d) => Clipboard.SetText(WebAddress(SelectedUri()));
        private bool CanOpenHttpLink(CommandData d) => SelectedUri() != null;
        private void OnOpenHttpLink(CommandData d) => Process.Start(WebAddress(SelectedUri()));

        #endregion

        #region Friends and messages

        private bool CanFacebook(CommandData d) => Online && (RetrieveStringCommand(d) != null || d.Param is TrackCollection);
        private bool CanSendMessage(CommandData d) => Online && d.Param != null;
        private bool CanMarkAsRead(CommandData d) => Messages(d).Any(m => !m.Read);
        /// <summary>
        /// The messages are copied into a list first, so ReadMessage works on a fixed snapshot.
        /// </summary>
        private void OnMarkAsRead(CommandData d) => ReadMessage(Messages(d).ToList(), true);
        private bool CanMarkAsUnread(CommandData d) => Messages(d).Any(m => m.Read);
        private void OnMarkAsUnread(CommandData d) => ReadMessage(Messages(d).ToList(), false);
        private bool CanHideMessage(CommandData d) => dataSource.StatusMessages.Count > 0;
        /// <summary>
        /// A string parameter names the message to hide; without one, the last status message is
        /// hidden, and CanHideMessage guarantees there is one.
        /// </summary>
        private void OnHideMessage(CommandData d) => HideStatusMessage(d.Param as string ?? dataSource.StatusMessages.Last());

        #endregion

        #region Session

        private bool CanLogout(CommandData d) => dataSource.CurrentUser?.Session != null;
        private void OnLogout(CommandData d)
        {
            try
            {
                // A failed sign-out request is only logged, so the local sign-out below always
                // proceeds.
                RequestClient.GetInstance(false).Send("logout", new RequestFields(), null);
            }
            catch (Exception e)
            {
                dataSource.Log("Sign-out: " + e.Message);
            }
            dataSource.SetSession(null);
            dataSource.CurrentUser = null;
            // Locking each list on itself matches the lock object given to
            // EnableCollectionSynchronization at startup, so a binding reading the list on another
            // thread does not run during the clear.
            lock (Setting.Instance().FacebookFriendList)
                Setting.Instance().FacebookFriendList.Clear();
            lock (MessageCenter.Instance.Messages)
                MessageCenter.Instance.Messages.Clear();
            Setting.Instance().Set("Password", null);
            mPlayer.Stop();
            // The dialog is queued on the window's dispatcher. A true result exits the app, and a
            // false or null result starts a new session.
            mMainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (new DefaultSkin.Dialogs.LoginDialog(true, null, false).ShowDialog() == true)
                    OnExit(d);
                else
                    StartSession();
            }));
        }

        private bool CanExit(CommandData d) => true;
        private void OnExit(CommandData d)
        {
            dataSource.Shutdown();
            Application.Current.Shutdown();
        }

        private bool CanPreferences(CommandData d) => true;
        private void OnPreferences(CommandData d) => ShowSettings();

        #endregion

        #region Navigation

        private bool WindowLoaded() => mMainWindow.IsLoaded;

        private void AddToHistory(string title, CommandEventHandler callback, string label)
        {
            // Wrapping the callback in a new delegate gives each history entry its own identity,
            // so the same callback added twice maps to two separate labels.
            CommandEventHandler entry = (s, p) => callback(s, p);
            History(title).Add(entry);
            labelsByEntry[entry] = label;
            // Adding any entry empties the forward list.
            History(ForwardKey).Clear();
        }

        private List<CommandEventHandler> History(string key)
        {
            // A list is created on first request, so an unused key yields an empty list instead of
            // throwing.
            if (!entriesByKey.TryGetValue(key, out List<CommandEventHandler> entries))
                entriesByKey[key] = entries = new List<CommandEventHandler>();
            return entries;
        }

        private void ShowLastPage(object sender, string param) => SendMusicMessage(param, true);
        /// <summary>
        /// Only entries added through AddToHistory have a stored label; any other delegate throws
        /// KeyNotFoundException here.
        /// </summary>
        private void Show(CommandEventHandler entry) => entry(this, labelsByEntry[entry]);
        /// <summary>
        /// The last back entry is the page on show, so going back needs at least two entries.
        /// </summary>
        private bool CanNavigateBack() => History(ResourceStrings.Lookup(53483)).Count > 1;
        private void NavigateBack()
        {
            List<CommandEventHandler> back = History(ResourceStrings.Lookup(53483));
            // With back [A, B, C] and forward empty, C moves to forward, back becomes [A, B], and
            // B is shown.
            History(ForwardKey).Add(back.Last());
            back.RemoveAt(back.Count - 1);
            Show(back.Last());
        }

        private bool CanNavigateForward() => History(ForwardKey).Count > 0;
        private void NavigateForward()
        {
            List<CommandEventHandler> forward = History(ForwardKey);
            // This is the reverse move: forward [C] and back [A, B] give back [A, B, C], and C is
            // shown.
            History(ResourceStrings.Lookup(53483)).Add(forward.Last());
            forward.RemoveAt(forward.Count - 1);
            Show(History(ResourceStrings.Lookup(53483)).Last());
        }

        private bool CanRefreshPage() => History(ResourceStrings.Lookup(53483)).Count > 0;
        private void RefreshPage() => Show(History(ResourceStrings.Lookup(53483)).Last());

        private void SetFirstControl(bool keepPage, bool focus)
        {
            // Unless the page is kept, the left menu returns to its first entry; focus then goes
            // to the selected page or to the menu.
            if (!keepPage)
                LeftPanelMenu.SelectIndex(0);
            (focus ? dataSource.SelectedPage : (UIElement)LeftPanelMenu)?.Focus();
        }

        private TrackCollectionDataItem FindCollection(string name)
        {
            // A collection matches by display name or by its identity string, and the first match
            // in panel order wins.
            return dataSource.LeftPanelItems.OfType<TrackCollectionDataItem>().FirstOrDefault(i => i.Name == name || i.TrackCollection.GetTrackCollectionIdentity() == name);
        }

        private void OpenPlaylistByName(string name, string displayName, bool shared)
        {
            TrackCollectionDataItem item = FindCollection(name);
            // A collection that is not found is created as a genre list only for shared opens; it
            // is selected but not added to the left panel here.
            if (item == null && shared)
                item = new TrackCollectionDataItem(ResourceStrings.Lookup(3162), displayName, ResourceStrings.Lookup(3959), null, new TrackCollection(TrackCollectionType.GenreList, name, displayName, true), false);
            if (item != null)
                SelectCollection(item);
        }

        private void ClampToPlaylistByName(string name, string displayName)
        {
            OpenPlaylistByName(name, displayName, false);
            // Playback starts only when the name resolves to a panel collection that holds at
            // least one track.
            if (FindCollection(name)?.TrackCollection.FirstOrDefault() is Track first)
                mPlayer.Play(first);
        }

        private void OpenStationByName(string name, string displayName)
        {
            OpenPlaylistByName(name, displayName, true);
            dataSource.Player.Mode = TrackMode.Shuffle;
        }

        private void OpenItemById(string id)
        {
            ShowTracks(id, "item", new RequestFields { { "id", id } });
        }

        private void ProcessCommand(string label, bool addToPanel)
        {
            // The label needs at least three colon-separated parts. With "a:genre:rock", bits[2]
            // is "rock", which is matched against each panel item's path or parent playlist id. A
            // label with fewer parts throws IndexOutOfRangeException.
            string[] bits = label.Split(':');
            TrackCollectionDataItem item = dataSource.LeftPanelItems.OfType<TrackCollectionDataItem>().FirstOrDefault(i => i.Path == label || i.TrackCollection._parentPlaylistClassID == bits[2])
                ?? new TrackCollectionDataItem(ResourceStrings.Lookup(3162), bits[2], ResourceStrings.Lookup(3959), null, new TrackCollection(TrackCollectionType.GenreList, bits[2], "", true), false);
            // When no panel item matches, a new genre item named after bits[2] is made. It is
            // added to the panel only when addToPanel is true, and selected either way.
            if (addToPanel)
                dataSource.LeftPanelItems.AddItem(item, false);
            SelectCollection(item);
        }

        private void SearchFor(string text) => ShowTracks(text, "search", new RequestFields { { "q", text } });
        private void ShowHelpPages() => new WebPageWindow(System.Configuration.ConfigurationManager.AppSettings["HelpUrl"]).ShowDialog();
        private void ShowServiceInformation() => MessageBox.Show(serviceInformation.Replace('|', '\t'), "VelneTra services");
        private void ShowAbout() => MessageBox.Show("VelneTra " + typeof(App).Assembly.GetName().Version, "About VelneTra");

        private void ShowSettings()
        {
            ComboBox skins = new ComboBox { ItemsSource = new[] { "DefaultSkin" }, SelectedItem = Setting.Instance().Get("Skin") ?? "DefaultSkin" };
            ComboBox drivers = new ComboBox { ItemsSource = Enum.GetNames(typeof(SoundOutputDriver)), SelectedItem = Setting.Instance().Get(nameof(SoundOutputDriver)) ?? nameof(SoundOutputDriver.DirectSound) };
            Button ok = new Button { Content = "OK", IsDefault = true };
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            foreach (UIElement e in new UIElement[] { new Label { Content = "Skin" }, skins, new Label { Content = "Sound output" }, drivers, new Preferences_GenreChart(), ok })
                panel.Children.Add(e);
            Window window = new Window { Title = "Preferences", Owner = mMainWindow, Content = panel, SizeToContent = SizeToContent.WidthAndHeight };
            ok.Click += (s, e) => window.DialogResult = true;
            // The driver is captured before the dialog opens, so a changed choice can be told
            // apart from the current one.
            object driver = drivers.SelectedItem;
            // Only the OK button sets a true result, so closing the window any other way saves
            // nothing.
            if (window.ShowDialog() != true)
                return;
            // The sound driver is written only when it changed, the skin is written every time,
            // and both are then saved together.
            if (!Equals(drivers.SelectedItem, driver))
                Setting.Instance().Set(nameof(SoundOutputDriver), drivers.SelectedItem);
            Setting.Instance().Set("Skin", skins.SelectedItem);
            Setting.Instance().Save();
        }

        #endregion
    }
}
