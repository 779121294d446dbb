/*
 * Holds the signed-in user: identity, session token, account level, online state and friends list.
 * UserSession.Current is the shared instance that RequestClient reads and updates. GetFriends
 * fetches friends and a stored ordering from the service, then replaces Friends and syncs the
 * friend list kept in Setting to the same set in that order.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace VelneTra.Model
{
    /// <summary>
    /// The signed-in user, their session at the service and their friends.
    /// </summary>
    public sealed class UserSession : BindableObject
    {
        bool m_loaded;

        public static UserSession Current { get; set; }

        public string Session { get; set; }
        public string Id { get; set; }
        public string Login { get; set; }
        public string Name { get; set; }
        public object Credentials { get; set; }
        public UserAccountLevel AccountLevel { get; set; }
        public bool IsOnline { get; set; }
        /// <summary>
        /// Signed in means only that a session token is present; RequestClient clears it when the
        /// service rejects that session.
        /// </summary>
        public bool IsLoggedIn => Session != null;
        public ObservableCollection<FacebookFriend> Friends { get; } = new ObservableCollection<FacebookFriend>();

        public bool IsLoaded
        {
            get { return m_loaded; }
            set
            {
                m_loaded = value;
                NotifyChange(nameof(IsLoaded));
            }
        }

        public void GetFriends(bool cached)
        {
            // A cached call skips the requests after the first successful load.
            if (cached && IsLoaded)
                return;
            FacebookFriend[] friends = RequestClient.Records(RequestClient.GetInstance(false).Send("friends", new RequestFields(), null)).Select(FacebookFriend.Parse).ToArray();
            // The configured value is sent as the method name, so it is appended to the service
            // base URL. Both requests run before any list changes, so a failure leaves the lists
            // as they were.
            string order = RequestClient.GetInstance(false).Send(URLs.Default.FacebookFeedSaveStatusURL, new RequestFields(), null);
            ObservableCollection<FacebookFriend> shown = Setting.Instance().FacebookFriendList;
            lock (Friends)
            {
                Friends.Clear();
                foreach (FacebookFriend f in friends)
                    Friends.Add(f);
            }
            lock (shown)
            {
                // Friends are matched by uri: entries that are no longer friends are dropped, and
                // new friends are appended.
                foreach (FacebookFriend f in shown.Where(s => !friends.Any(f => f.uri == s.uri)).ToList())
                    shown.Remove(f);
                foreach (FacebookFriend f in friends.Where(f => !shown.Any(s => s.uri == f.uri)))
                    shown.Add(f);
                // OrderBy is stable, and each friend is moved to the end in sorted order, so the
                // list ends in that order. Unlisted friends keep their relative order at the end.
                foreach (FacebookFriend f in shown.OrderBy(f => Position(order, f)).ToList())
                {
                    shown.Remove(f);
                    shown.Add(f);
                }
            }
            IsLoaded = true;
        }

        static int Position(string order, FacebookFriend friend)
        {
            // Uses the third ':'-separated part of the uri, which must exist. For example, with
            // order "b,a" and uri "x:y:a" the position is 1; a missing id gives int.MaxValue.
            int at = order.Split(',').ToList().IndexOf(friend.uri.Split(':')[2]);
            return at < 0 ? int.MaxValue : at;
        }
    }
}
