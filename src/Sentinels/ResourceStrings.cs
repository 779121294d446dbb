/*
 * Maps fixed integer ids to literal strings through one static dictionary, filled when the type is
 * initialized, and returns them by exact id. Callers build keys, paths and messages from these
 * pieces, for example by joining a scheme prefix with a command word. Some texts appear under more
 * than one id, and each of those ids is looked up on its own.
 */
using System.Collections.Generic;

namespace Sentinels
{
    /// <summary>
    /// The program's literal strings by id.
    /// </summary>
    public static class ResourceStrings
    {
        /// <summary>
        /// The table is built with Add calls, so a repeated id throws ArgumentException in the type
        /// initializer. Every later use of the class then fails with TypeInitializationException.
        /// </summary>
        static readonly Dictionary<int, string> table = new Dictionary<int, string>
        {
            { 704, "LastSubmitFail" }, { 788, ": " }, { 2835, ":" }, { 3162, "genre" }, { 3179, "favourites" },
            { 3251, "CollectionAllTracks" }, { 3365, "CollectionRecent" }, { 3878, "CollectionListBackup" }, { 3932, "collection" },
            { 3959, "genre-icon" }, { 4002, "Collections" }, { 5513, "search" }, { 5811, "path" }, { 7139, "velnetra:" },
            { 13957, "&history=true" }, { 14590, "controls" }, { 14803, "LastCaughtException" }, { 14849, "OfflineLoginShown" },
            { 17526, "playlist" }, { 17541, "station" }, { 17550, "item" }, { 18102, "back" }, { 18113, "home" }, { 18122, "logout" },
            { 18131, "refresh" }, { 18140, "forward" }, { 18149, "help" }, { 18158, "info" }, { 18167, "update" },
            { 18389, "velnetra:album:" }, { 18576, "local:all|" }, { 18623, "local:recent|" }, { 18670, "Collections" },
            { 18807, "genre" }, { 18846, "collection" }, { 21810, "velnetra:item:" }, { 24066, "?" }, { 24069, "status" },
            { 28573, "OfflineStatus" }, { 28781, "ConnectingStatus" }, { 29020, "OfflineLoginMessage" }, { 29354, "OfflineCollectionsMessage" },
            { 35573, "http://" }, { 37844, "https://" }, { 53483, "Back" }, { 59181, "velnetra:genre:local" },
            { 59224, "velnetra:genre:localall" }, { 59305, "collection/name" }, { 59767, "clamp" }, { 59790, "sharedplaylist" },
            { 60740, "/web/" }, { 61960, "Last submit failed at " }, { 62073, "Last caught exception until " },
            { 62192, "The offline sign-in was shown before" }, { 62251, "Could not reach the VelneTra service" },
            { 62308, "No saved credentials" }, { 62329, "Showing the sign-in" }, { 62370, "The user quit at the sign-in" },
            { 62427, "Signed in" }, { 62446, "Start-up continues" }, { 62487, "Group" }, { 62496, "Filling the home page from the cache" },
            { 62547, "Home page filled" }, { 62588, "advertisement?client={0}" }, { 63186, "|genre|default" }, { 63213, "|genre" },
            { 63261, "default" }, { 63268, "display" }, { 63964, "collection/export" }, { 63993, "Executing " }, { 64020, "&history=true" },
            { 64047, "velnetra:me" }, { 64074, "/web/" }, { 64099, "browse" }, { 64112, "music" }, { 64123, "news" }, { 64132, "radios" },
            { 64145, "settings" }, { 64158, "about" }, { 64173, "startpage" }, { 64196, "homepage" }, { 64213, "velnetra:browse:" },
            { 64246, "StartPageView" }, { 64279, "mailto:" }, { 64294, "ftp://" }, { 64307, "Could not start " },
            { 64350, "messages/send" }, { 64387, "velnetra:album:" },
        };

        /// <summary>
        /// Lookup(53483), for example, gives "Back", the history key the main window controller
        /// navigates with.
        /// </summary>
        public static string Lookup(int id)
        {
            // An id that is not in the table throws KeyNotFoundException instead of returning null
            // or empty text.
            return table[id];
        }
    }
}
