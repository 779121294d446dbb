/*
 * Fetches the home page list from the service, writes it to a cache file and fills the shared item
 * collection. FillFromCache refills the collection from that file without a request. Fill keeps
 * the first item, replaces the rest, and holds a lock on the collection while it works.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using VelneTra.DefaultSkin.Views;

namespace VelneTra.Model
{
    /// <summary>
    /// The home page items from the service, cached on disk.
    /// </summary>
    public sealed class HomePage
    {
        public HomePage(ObservableCollection<HomePageItem> items)
        {
            Items = items;
        }

        public ObservableCollection<HomePageItem> Items { get; }
        public static string CacheFile => Path.Combine(Maintenance.NavigationCacheFolder, "homepage.txt");

        public void Update()
        {
            string text = RequestClient.GetInstance(false).Send("home", new RequestFields(), null);
            // The folder is created before writing, so the write does not fail when the cache
            // folder is missing.
            Directory.CreateDirectory(Maintenance.NavigationCacheFolder);
            File.WriteAllText(CacheFile, text);
            Fill(text);
        }

        public void FillFromCache()
        {
            if (File.Exists(CacheFile))
                Fill(File.ReadAllText(CacheFile));
        }

        void Fill(string text)
        {
            lock (Items)
            {
                // Items[0] is kept across refills, and only the entries after it are replaced.
                while (Items.Count > 1)
                    Items.RemoveAt(1);
                // Each record needs at least three fields, in the order group, title and uri.
                foreach (string[] f in RequestClient.Records(text))
                    Items.Add(new HomePageItem { Group = f[0], Title = f[1], Uri = f[2] });
            }
        }
    }

    public sealed class HomePageItem
    {
        public string Group { get; set; }
        public string Title { get; set; }
        public string Uri { get; set; }
        public object Content { get; set; }
    }

    public static class HomePageDataContext
    {
        /// <summary>
        /// These are static, so every view bound to them sees the same values, including values set
        /// from a background thread.
        /// </summary>
        public static BindableString AdvertisementText { get; } = new BindableString("");
        public static BindableString AdvertisementUrl { get; } = new BindableString("");

        public static object CreateAdvertisement()
        {
            return new MainWindowView_Advertisement();
        }
    }
}
