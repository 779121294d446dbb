/*
 * Tests the maintenance tasks against the service: downloading and installing plugins by version,
 * deleting old navigation cache files, the update check, and the home page cache read while the
 * service is down.
 */
using System;
using System.IO;
using System.Linq;
using VelneTra.Model;
using Xunit;

namespace VelneTra.Tests
{
    public class ServiceTaskTests : ServiceTest
    {
        [Fact]
        public void NewerPluginIsDownloadedThenInstalledOlderIsNot()
        {
            Directory.CreateDirectory(Maintenance.PluginsFolder);
            File.WriteAllText(Path.Combine(Maintenance.PluginsFolder, "Lyrics.version"), "2.0.0.0");
            Assert.Equal(1, Maintenance.DownloadPlugins());
            Assert.True(File.Exists(Path.Combine(Maintenance.UpdatesFolder, "Equalizer")));
            Assert.False(File.Exists(Path.Combine(Maintenance.UpdatesFolder, "Lyrics")));
            Assert.Equal(1, Maintenance.InstallPlugins());
            Assert.Equal(new Version(1, 1, 0, 0), Maintenance.InstalledVersion("Equalizer"));
            Assert.Empty(Directory.GetFiles(Maintenance.UpdatesFolder));
            Assert.Equal(0, Maintenance.DownloadPlugins());
        }

        [Fact]
        public void CacheCleanupDeletesOnlyOldFiles()
        {
            Directory.CreateDirectory(Maintenance.NavigationCacheFolder);
            string old = Path.Combine(Maintenance.NavigationCacheFolder, "old"), fresh = Path.Combine(Maintenance.NavigationCacheFolder, "fresh");
            File.WriteAllText(old, "");
            File.WriteAllText(fresh, "");
            // Only the file dated 40 days back is older than the 30-day limit.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-40));
            Assert.Equal(1, Maintenance.CleanNavigationCache(TimeSpan.FromDays(30)));
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
        }

        [Fact]
        public void UpdateCheckTellsNewerFromEqual()
        {
            // The service first reports 1.2.0.0. The copied data then gets the version of the
            // assembly holding Maintenance, and an equal version must give null.
            Assert.Equal(new Version(1, 2, 0, 0), Maintenance.NewerVersion());
            string data = Path.Combine(Folder, "data");
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
                File.Copy(file, Path.Combine(Directory.CreateDirectory(data).FullName, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(data, "version.txt"), typeof(Maintenance).Assembly.GetName().Version.ToString());
            StartService(data);
            // The restart recreated the service's session table, so the client is made anew.
            RequestClient.GetInstance(true);
            Assert.Null(Maintenance.NewerVersion());
        }

        [Fact]
        public void HomePageComesBackFromCacheWithoutService()
        {
            new HomePage(new System.Collections.ObjectModel.ObservableCollection<HomePageItem> { new HomePageItem() }).Update();
            // Update runs while the service is up. With the service stopped, FillFromCache must
            // restore four items, all with a title except the first.
            StopService();
            HomePage page = new HomePage(new System.Collections.ObjectModel.ObservableCollection<HomePageItem> { new HomePageItem() });
            page.FillFromCache();
            Assert.Equal(4, page.Items.Count);
            Assert.All(page.Items.Skip(1), i => Assert.False(string.IsNullOrEmpty(i.Title)));
        }
    }
}
