/*
 * Talks to the service over HTTP POST with '|'-separated text replies. GetInstance signs in on the
 * first call, or when forced, and writes the returned session, identity and account level into
 * UserSession.Current. Send adds that session to every request. Post sets LastStatus, raises
 * Reconnected when a call succeeds while the user is marked offline, and on failure clears the
 * session or marks the user offline before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using VelneTra.Model;

namespace VelneTra
{
    /// <summary>
    /// Request fields sent to the VelneTra service.
    /// </summary>
    public sealed class RequestFields : Dictionary<string, string>
    {
    }

    /// <summary>
    /// The client of the VelneTra web service: signs in with the saved credentials and posts requests with the session.
    /// </summary>
    public sealed class RequestClient
    {
        static RequestClient instance;

        public static int LastStatus { get; private set; }
        public static event Action Reconnected;

        public static RequestClient GetInstance(bool force)
        {
            lock (typeof(RequestClient))
            {
                // Forcing logs in again even when a client exists. A login that throws leaves the
                // previous instance in place.
                if (instance == null || force)
                {
                    UserSession user = UserSession.Current;
                    // Requires UserSession.Current to be set. A non-string Credentials is sent as
                    // an empty password.
                    string[] f = Post("login", new RequestFields { { "user", user.Login ?? "" }, { "password", user.Credentials as string ?? "" } }).Split('|');
                    // The reply gives session, id, login, account level name and display name, in
                    // that order.
                    user.Session = f[0];
                    user.Id = f[1];
                    user.Login = f[2];
                    user.AccountLevel = (UserAccountLevel)Enum.Parse(typeof(UserAccountLevel), f[3]);
                    user.Name = f[4];
                    user.IsOnline = true;
                    // Saved as the enum name, which is the form UserDataContext parses at
                    // start-up.
                    Setting.Instance().Set(nameof(UserAccountLevel), user.AccountLevel);
                    instance = new RequestClient();
                }
                return instance;
            }
        }

        public static IEnumerable<string[]> Records(string text)
        {
            // A record is any line containing '|'; other lines are dropped. Evaluation is deferred
            // until the caller enumerates.
            return text.Split('\n').Where(l => l.Contains('|')).Select(l => l.Split('|'));
        }

        public string Send(string method, RequestFields args, object state)
        {
            RequestFields fields = new RequestFields { { "session", UserSession.Current.Session ?? "" } };
            // Arguments are copied after the session, so an argument named "session" replaces it.
            foreach (KeyValuePair<string, string> arg in args)
                fields[arg.Key] = arg.Value;
            return Post(method, fields);
        }

        static string Post(string method, RequestFields fields)
        {
            try
            {
                // The method name is appended to BaseUrl with no separator added.
                string body = Web.HttpClientHelper.Client(ServerSettings.BaseUrl + method, fields.ToDictionary(p => p.Key, p => (object)p.Value), false, true);
                LastStatus = 200;
                if (UserSession.Current != null && !UserSession.Current.IsOnline)
                {
                    UserSession.Current.IsOnline = true;
                    Reconnected?.Invoke();
                }
                return body;
            }
            catch (WebException e)
            {
                // -1 means the failure carried no HTTP response, such as a connection error.
                LastStatus = e.Response is HttpWebResponse r ? (int)r.StatusCode : -1;
                // Status 464 clears the session only if it is still the one that was sent. A
                // session replaced by a newer login meanwhile is kept.
                if (LastStatus == 464 && UserSession.Current != null && fields.TryGetValue("session", out string sent) && UserSession.Current.Session == sent)
                    UserSession.Current.Session = null;
                else if (LastStatus == -1 && UserSession.Current != null)
                    UserSession.Current.IsOnline = false;
                // Every web failure is rethrown after the bookkeeping, so callers still see it.
                throw;
            }
        }
    }

    public static class ServerSettings
    {
        /// <summary>
        /// Read from the application's configuration on each access; it may be null if the key is
        /// absent.
        /// </summary>
        public static string BaseUrl => ConfigurationManager.AppSettings["BaseUrl"];
    }

    public sealed class URLs
    {
        public static URLs Default { get; } = new URLs();

        /// <summary>
        /// Both URLs are read once, when Default is first created.
        /// </summary>
        public string FacebookFriendSearchURL { get; set; } = ConfigurationManager.AppSettings["FacebookFriendSearchURL"];
        public string FacebookFeedSaveStatusURL { get; set; } = ConfigurationManager.AppSettings["FacebookFeedSaveStatusURL"];
    }

    public static class ClientInfo
    {
        public static string GetClientId()
        {
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName)).Take(8).Select(b => b.ToString("x2")));
        }
    }
}
