/*
 * Keeps the program's files current at start-up. DownloadPlugins stages newer plug-ins from the
 * service into an Updates folder. InstallPlugins moves everything staged into the Plugins folder,
 * whose .version files InstalledVersion reads. CleanNavigationCache deletes old cache files, and
 * NewerVersion compares the service's version with this assembly's. Each method returns a count or
 * a version for the caller to report.
 */
using System;
using System.IO;
using System.Linq;
using VelneTra.Model;

namespace VelneTra
{
    /// <summary>
    /// The start-up upkeep: plug-in updates, the navigation cache and the program's version.
    /// </summary>
    public static class Maintenance
    {
        public static string PluginsFolder => Path.Combine(Setting.Folder, "Plugins");
        public static string UpdatesFolder => Path.Combine(Setting.Folder, "Updates");
        public static string NavigationCacheFolder => Path.Combine(Setting.Folder, "NavigationCache");

        public static Version InstalledVersion(string name)
        {
            string file = Path.Combine(PluginsFolder, name + ".version");
            // A missing version file counts as 0.0, so any offered version installs. Text that is
            // not a valid version makes the constructor throw.
            return File.Exists(file) ? new Version(File.ReadAllText(file).Trim()) : new Version(0, 0);
        }

        public static int DownloadPlugins()
        {
            int count = 0;
            RequestClient client = RequestClient.GetInstance(false);
            foreach (string[] p in RequestClient.Records(client.Send("plugins", new RequestFields(), null)))
            {
                // Each record is name|version. A version equal to or below the installed one is
                // skipped.
                if (new Version(p[1]) <= InstalledVersion(p[0]))
                    continue;
                Directory.CreateDirectory(UpdatesFolder);
                // The plug-in is saved as the response text under its own name, with its version
                // beside it as "<name>.version".
                File.WriteAllText(Path.Combine(UpdatesFolder, p[0]), client.Send("plugins/get", new RequestFields { { "name", p[0] } }, null));
                File.WriteAllText(Path.Combine(UpdatesFolder, p[0] + ".version"), p[1]);
                count++;
            }
            return count;
        }

        public static int InstallPlugins()
        {
            if (!Directory.Exists(UpdatesFolder))
                return 0;
            Directory.CreateDirectory(PluginsFolder);
            string[] files = Directory.GetFiles(UpdatesFolder);
            foreach (string file in files)
            {
                string target = Path.Combine(PluginsFolder, Path.GetFileName(file));
                // Deleting first lets File.Move replace an existing plug-in, since Move will not
                // overwrite; deleting a file that is absent does not throw.
                File.Delete(target);
                File.Move(file, target);
            }
            // Counts plug-ins, not version files: staged a, a.version and b give 2.
            return files.Count(f => !f.EndsWith(".version"));
        }

        public static int CleanNavigationCache(TimeSpan maxAge)
        {
            if (!Directory.Exists(NavigationCacheFolder))
                return 0;
            // Age is taken from the last write time. With a one-day maxAge, a file written 25
            // hours ago is deleted.
            string[] old = Directory.GetFiles(NavigationCacheFolder).Where(f => DateTime.Now - File.GetLastWriteTime(f) > maxAge).ToArray();
            foreach (string file in old)
                File.Delete(file);
            return old.Length;
        }

        public static Version NewerVersion()
        {
            Version latest = new Version(RequestClient.GetInstance(false).Send("version", new RequestFields(), null).Trim());
            // Returns the service's version only when it is strictly newer than the running
            // assembly, and otherwise null.
            return latest > typeof(Maintenance).Assembly.GetName().Version ? latest : null;
        }
    }
}
