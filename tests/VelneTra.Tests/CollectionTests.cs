/*
 * Exercises track collections and the left panel against the service that ServiceTest starts
 * afresh for each test. A folder collection is expected to be loaded as soon as it is constructed
 * with true, whereas genre and album collections are polled through WaitLoaded before their
 * contents are checked. The panel test reads the stored setting back after nulling the Setting
 * instance, so it checks the saved lines rather than the panel's own objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Sentinels;
using VelneTra.Common;
using VelneTra.Model;
using Xunit;

namespace VelneTra.Tests
{
    public class CollectionTests : ServiceTest
    {
        /// <summary>
        /// Polls at most 100 times, 50 ms apart, so it gives up after about five seconds without
        /// failing; a collection that never loads then fails on the assertion that follows.
        /// </summary>
        static void WaitLoaded(TrackCollection collection)
        {
            for (int i = 0; i < 100 && !collection.LoadTried; i++)
                Thread.Sleep(50);
        }

        [Fact]
        public void StoredLineCarriesTypeAndFlags()
        {
            // Both items get the same first argument, yet only the genre list's line carries the
            // genre type token. After the name, HideDisplay yields the controls token and
            // HideControls the display token, and default appears only on the item built with true
            // as its last argument.
            TrackCollection genre = new TrackCollection(TrackCollectionType.GenreList, "rock", "", false) { HideDisplay = true };
            Assert.Equal("rock|Rock|genre|controls|default", new TrackCollectionDataItem("genre", "Rock", null, null, genre, true).StoredLine);
            TrackCollection folder = new TrackCollection(TrackCollectionType.FolderList, Folder, "", false) { HideControls = true };
            Assert.Equal(Folder + "|Mine|display", new TrackCollectionDataItem("genre", "Mine", null, null, folder, false).StoredLine);
            // Of the three collections only the localall genre is expected to be a local device.
            Assert.False(folder.Device.IsLocal);
            Assert.False(genre.Device.IsLocal);
            Assert.True(new TrackCollection(TrackCollectionType.GenreList, "localall", "", false).Device.IsLocal);
            // A genre name becomes the path velnetra:genre:<name>, the form the service's genre
            // page and collection/name look up.
            Assert.Equal("velnetra:genre:rock", genre.Location.Path);
        }

        [Fact]
        public void FolderListListsOnlyAudioFiles()
        {
            // Empty files suffice because only names are checked: the extension test must ignore
            // case, so a.WAV counts. Titles are the file name without its extension, and the
            // expected order a, b is not the order the files were written.
            foreach (string name in new[] { "b.mp3", "a.WAV", "cover.jpg", "notes.txt" })
                File.WriteAllText(Path.Combine(Folder, name), "");
            TrackCollection collection = new TrackCollection(TrackCollectionType.FolderList, Folder, "", true);
            Assert.True(collection.LoadTried);
            Assert.Equal(new[] { "a", "b" }, collection.Select(t => t.Title));
        }

        [Fact]
        public void GenreListLoadsTracksFromService()
        {
            // The expected ids 11 to 14 come from the service's rock genre, and NeedsRefresh must
            // be false right after that load.
            TrackCollection collection = new TrackCollection(TrackCollectionType.GenreList, "rock", "", true);
            WaitLoaded(collection);
            Assert.Equal(new[] { "11", "12", "13", "14" }, collection.Select(t => t.Id));
            Assert.False(collection.NeedsRefresh());
            // The Asphalt album is expected to hold only tracks 13 and 14, two of the rock tracks.
            TrackCollection album = new TrackCollection(TrackCollectionType.AlbumList, "Asphalt", "", true);
            WaitLoaded(album);
            Assert.Equal(new[] { "13", "14" }, album.Select(t => t.Id));
        }

        [Fact]
        public void PanelKeepsOneItemPerCollectionThroughRenameAndReload()
        {
            // Adding an item whose collection location is already in the panel replaces that entry
            // in place instead of appending. Re-adding first after its rename keeps it first, and
            // again, a new item for folder 2, takes Second's place, so the panel stays at two
            // entries.
            LeftPanelItemCollection panel = new LeftPanelItemCollection();
            TrackCollectionDataItem first = new TrackCollectionDataItem("genre", "First", null, null, new TrackCollection(TrackCollectionType.FolderList, Path.Combine(Folder, "1"), "", false), false);
            panel.AddItem(first, true);
            panel.AddItem(new TrackCollectionDataItem("genre", "Second", null, null, new TrackCollection(TrackCollectionType.FolderList, Path.Combine(Folder, "2"), "", false), false), true);
            first.Name = "Renamed";
            panel.AddItem(first, true);
            TrackCollectionDataItem again = new TrackCollectionDataItem("genre", "Second", null, null, new TrackCollection(TrackCollectionType.FolderList, Path.Combine(Folder, "2"), "", false), false);
            panel.AddItem(again, true);
            Assert.Equal(new[] { first, again }, panel);
            // The instance field is nulled before the lookup, as ServiceTest does before each
            // test. The name is the second pipe field of each stored line, so the saved order and
            // the rename are both checked.
            typeof(Setting).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            string[] lines = (Setting.Instance().Get(ResourceStrings.Lookup(18670)) as string).Split('\n');
            Assert.Equal(new[] { "Renamed", "Second" }, lines.Select(l => l.Split('|')[1]));
        }

        [Fact]
        public void PlayingListFollowsTheCollectionLoadedIntoIt()
        {
            // The player takes rock before its contents are loaded, and its playlist must follow
            // once they arrive.
            Player player = new Player();
            TrackCollection rock = new TrackCollection(TrackCollectionType.GenreList, "rock", "", false);
            player.Load(rock);
            rock.LoadContentsAsync();
            WaitLoaded(rock);
            Assert.Equal(new[] { "11", "12", "13", "14" }, player.Playlist.Select(t => t.Id));
            TrackCollection jazz = new TrackCollection(TrackCollectionType.GenreList, "jazz", "", true);
            WaitLoaded(jazz);
            player.Load(jazz);
            // After the player has moved to jazz, reloading rock must leave the playlist as jazz's
            // tracks 15 to 18.
            rock.LoadContentsAsync();
            WaitLoaded(rock);
            Assert.Equal(new[] { "15", "16", "17", "18" }, player.Playlist.Select(t => t.Id));
        }

        [Fact]
        public void PostedTracksJoinCollectionOnceAndStayAfterReload()
        {
            // Five tracks are dropped in two drops, including repeats within a drop and across
            // drops. Only three distinct ones may remain: the song, jazz[0] and jazz[1]. The local
            // song file is copied into the playlist folder.
            string music = Directory.CreateDirectory(Path.Combine(Folder, "music")).FullName;
            File.WriteAllText(Path.Combine(music, "song.mp3"), "x");
            Track song = new Track { Id = "s", Uri = new Uri(Path.Combine(music, "song.mp3")) };
            // Searching for Late Set returns service records, which are parsed into the two tracks
            // dropped below; they reappear as ids 15 and 16 after the reload.
            Track[] jazz = RequestClient.Records(RequestClient.GetInstance(false).Send("search", new RequestFields { { "q", "Late Set" } }, null)).Select(Track.Parse).ToArray();
            TrackCollectionDataItem playlist = new TrackCollectionDataItem("genre", "List", null, null, new TrackCollection(TrackCollectionType.FolderList, Path.Combine(Folder, "list"), "", true), false);
            playlist.Drop(new DragPayload<Track>(null, new System.Collections.Generic.List<Track> { song, song, jazz[0] }), null);
            playlist.Drop(new DragPayload<Track>(null, new System.Collections.Generic.List<Track> { song, jazz[1] }), null);
            Assert.Equal(3, playlist.TrackCollection.Count());
            Assert.True(File.Exists(Path.Combine(Folder, "list", "song.mp3")));
            TrackCollection reloaded = new TrackCollection(TrackCollectionType.FolderList, Path.Combine(Folder, "list"), "", true);
            // Reloading from disk lists the service tracks by id ahead of the local file by path,
            // although the song was dropped first. It also restores the service title of the first
            // track.
            Assert.Equal(new[] { "15", "16", Path.Combine(Folder, "list", "song.mp3") }, reloaded.Select(t => t.GetTrackIdentity()));
            Assert.Equal("Blue Hour", reloaded.First().Title);
            // A track whose id starts with ../ must still be listed under that same id after
            // another reload.
            playlist.Drop(new DragPayload<Track>(null, new System.Collections.Generic.List<Track> { new Track { Id = "../7", Uri = jazz[0].Uri } }), null);
            Assert.Contains("../7", new TrackCollection(TrackCollectionType.FolderList, Path.Combine(Folder, "list"), "", true).Select(t => t.GetTrackIdentity()));
        }

        [Fact]
        public void AddedCollectionIsNamedByTheService()
        {
            GlobalRes res = GlobalRes.GetInstance(false);
            // The results match the service's collection/name answers for these expressions: the
            // name for a known full path, and the empty string for a bare name or an unknown
            // genre.
            Assert.Equal("Rock", res.Expand(@"\FavoritesSettings\", new RequestFields { { Globals.EXPRESSION_KEY, "velnetra:genre:rock" } }, null));
            Assert.Equal("", res.Expand(@"\FavoritesSettings\", new RequestFields { { Globals.EXPRESSION_KEY, "rock" } }, null));
            Assert.Equal("", res.Expand(@"\FavoritesSettings\", new RequestFields { { Globals.EXPRESSION_KEY, "velnetra:genre:nosuch" } }, null));
        }
    }
}
