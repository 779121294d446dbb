/*
 * Holds a friend's identity fields and a bindable Status. Parse builds a friend from a split
 * record, and the other factories build one from a URL or from account names. The static helpers
 * change Status across the friend list kept in Setting, which is how InitializeTracks finds
 * friends to load.
 */
using System.Linq;

namespace VelneTra.Model
{
    public sealed class FacebookFriend : BindableObject
    {
        public const string LoadingStatus = "loading...";

        string m_status;

        public string Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string uri { get; set; }
        public string fbURL { get; set; }
        public string Url { get; set; }
        public string FacebookId { get; set; }
        public string LastFMUserName { get; set; }
        public string TwitterUserName { get; set; }
        public object Image { get; set; }
        public bool IsOnline { get; set; }

        public string Status
        {
            get { return m_status; }
            set
            {
                m_status = value;
                NotifyChange(nameof(Status));
            }
        }

        public static FacebookFriend Parse(string[] f)
        {
            // It expects at least six fields: id, name, uri (also used as the user name), profile
            // link, an online flag compared with "true", and FacebookId. With fewer fields it
            // throws IndexOutOfRangeException.
            return new FacebookFriend { Id = f[0], UserId = f[0], Name = f[1], uri = f[2], Url = f[2], fbURL = f[3], IsOnline = f[4] == "true", Status = f[4] == "true" ? "online" : "offline", FacebookId = f[5], LastFMUserName = f[2] };
        }

        public static FacebookFriend GetFriendFromFriendString(string friendString, bool searchSession)
        {
            // With searchSession, a friend in the current session matching by uri, id or name is
            // returned. Otherwise a string containing '|' is parsed as a record, and anything else
            // gives null.
            FacebookFriend known = searchSession ? UserSession.Current?.Friends.FirstOrDefault(f => f.uri == friendString || f.Id == friendString || f.Name == friendString) : null;
            return known ?? (friendString.Contains('|') ? Parse(friendString.Split('|')) : null);
        }

        public static FacebookFriend FromCustomURL(string url, bool isWebAddress)
        {
            // The last path segment names the friend: "a/b/carol/" gives carol, with Id "0carol"
            // and uri "velnetra:url:carol".
            string name = url.TrimEnd('/').Split('/').Last();
            return new FacebookFriend { Id = "0" + name, UserId = name, Name = name, uri = "velnetra:url:" + name, Url = url, fbURL = isWebAddress ? url : null };
        }

        public static FacebookFriend NewInstance(string accountName, string facebookUserName, string twitterUserName, string profileUrl, string lastFMUserName)
        {
            return new FacebookFriend { Id = lastFMUserName, Name = accountName, FacebookId = facebookUserName, TwitterUserName = twitterUserName, Url = profileUrl, uri = lastFMUserName, LastFMUserName = lastFMUserName };
        }

        public static void ClearStatusForAllButMe(string uri)
        {
            // Every friend except the one whose uri matches has its status cleared to null.
            foreach (FacebookFriend f in Setting.Instance().FacebookFriendList.Where(f => f.uri != uri))
                f.Status = null;
        }

        public static void SetCurrentLoadingFriend(string lastFMUserName)
        {
            // These friends get the loading marker that InitializeTracks later selects and resets.
            foreach (FacebookFriend f in Setting.Instance().FacebookFriendList.Where(f => f.LastFMUserName == lastFMUserName))
                f.Status = LoadingStatus;
        }
    }

    public sealed class FriendActivity
    {
        public FacebookFriend FacebookFriendDescription { get; set; }
    }
}
