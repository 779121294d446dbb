/*
 * Starts a profile load for a friend named by a command. HandleCommand takes a user name from the
 * command string, from a TrackCollection parameter, or from the parameter as text. It then checks
 * the session's friend list. If a friend's Url equals that name, it requests the profile by a
 * trimmed name. Otherwise it derives Facebook and Twitter names, reuses or creates the friend,
 * requests the profile and adds the friend to the list. Both paths call StartBackgroundWork, mark
 * the loading friend and update UserSession.Current.IsLoaded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;

using VelneTra.Model;
using VelneTra.Utils;
using VelneTra.Commands;
using Sentinels;

namespace VelneTra.Controllers
{
    /// <summary>
    /// Handle events of the app
    /// </summary>
    public sealed partial class MainWindowController : CommandSink
    {
        /// <summary>
        /// The local names start empty, so any source that is not filled stays as an empty string
        /// rather than null when it reaches FacebookFriend.NewInstance or the request fields.
        /// </summary>
        private void HandleCommand(CommandData d)
        {
            string facebookUserName = "";
            string twitterUserName = "";
            string profileUserName = "";
            string lastFMAccountName = "";
            string profileUrl = "";
            string lastFMUserName = "";
            TrackCollection createdUserCollection = null;
            try
            {
                lastFMUserName = RetrieveStringCommand(d);

                if (string.IsNullOrEmpty(lastFMUserName))
                {
                    // The exact type comparison sends a subclass of TrackCollection to the else
                    // branch, where it is converted to text.
                    if (d.Param != null && d.Param.GetType() == typeof(TrackCollection))
                    {
                        createdUserCollection = (VelneTra.Model.TrackCollection)d.Param;
                        lastFMAccountName = createdUserCollection.Owner.Login;
                        lastFMUserName = createdUserCollection.LastFM.UserName;
                        profileUrl = createdUserCollection.Url;

                        if (UrlLib.IsLastFM(profileUrl))
                        {
                            string[] uriSplit = profileUrl.Split('/');
                            facebookUserName = uriSplit[3];
                        }
                    }
                    else
                    {
                        lastFMUserName = Convert.ToString(d.Param);
                    }
                }

                // If no source produced a name, the command does nothing.
                if (string.IsNullOrEmpty(lastFMUserName))
                {
                    return;
                }

                // The first lookup matches by LastFMUserName and is used in both branches. The
                // second matches the same text against Url and only chooses the branch.
                FacebookFriend facebookFriend = UserSession.Current.Friends.FirstOrDefault(delegate(FacebookFriend fdt) { return fdt.LastFMUserName == lastFMUserName; });
                if (UserSession.Current.Friends.FirstOrDefault(delegate(FacebookFriend fdt) { return fdt.Url == lastFMUserName; }) != null)
                {
                    if (IsFacebookProfileUrl(lastFMUserName))
                    {
                        // Drops the first 16 characters (14 in the else branch). Substring throws
                        // ArgumentOutOfRangeException if the name is shorter than that.
                        profileUserName = lastFMUserName.Substring(16);
                    }
                    else
                    {
                        profileUserName = lastFMUserName.Substring(14);
                    }

                    RequestFields fields = new RequestFields();
                    fields.Add(Constants.TYPE_USER_PROFILE_VALUE, profileUserName);

                    RequestClient.GetInstance(false).Send(Constants.GET_PROFILE, fields, null);

                    StartBackgroundWork();

                    if (facebookFriend != null)
                    {
                        FacebookFriend.SetCurrentLoadingFriend(facebookFriend.LastFMUserName);
                    }
                    if (createdUserCollection != null)
                    {
                        // Assigning null first means the final assignment differs from the
                        // previous value even when the name is unchanged.
                        createdUserCollection.LastFM.UserName = null;
                        createdUserCollection.LastFM.UserName = lastFMUserName;
                    }

                    // With an empty friend list, IsLoaded is cleared. When friends exist, this
                    // branch leaves IsLoaded as it was.
                    if (UserSession.Current.Friends.Count == 0)
                    {
                        UserSession.Current.IsLoaded = false;
                        return;
                    }
                }
                else
                {
                    if (IsFacebookProfileUrl(lastFMUserName))
                    {
                        facebookUserName = lastFMUserName.Substring(16);
                    }
                    else
                    {
                        // Only a name that starts with the looked-up resource text plus "user:"
                        // loses its first 14 characters. Any other name is used whole.
                        twitterUserName = lastFMUserName.StartsWith(ResourceStrings.Lookup(7139) + "user:") ? lastFMUserName.Substring(14) : lastFMUserName;
                    }
                    
                    // An existing friend found by LastFMUserName is reused, so the name values
                    // derived above only feed a newly created friend.
                    if (facebookFriend == null)
                    {
                        facebookFriend = FacebookFriend.NewInstance(lastFMAccountName, facebookUserName, twitterUserName, profileUrl, lastFMUserName);
                    }

                    // When the friend is the session's own user, no request is sent and the friend
                    // is not added, but IsLoaded is still set below.
                    if (facebookFriend.Id != UserSession.Current.Id)
                    {
                        RequestFields fields = new RequestFields();
                        fields.Add(Constants.FACEBOOK_USER_ID, facebookUserName);
                        fields.Add(Constants.STATUS, twitterUserName);

                        RequestClient.GetInstance(false).Send(Constants.GET_PROFILE, fields, null);
                        // The Contains check keeps a reused friend from being added to the list
                        // twice.
                        if (!UserSession.Current.Friends.Contains(facebookFriend))
                        {
                            UserSession.Current.Friends.Add(facebookFriend);
                        }
                        StartBackgroundWork();

                        if (facebookFriend != null)
                        {
                            FacebookFriend.SetCurrentLoadingFriend(facebookFriend.LastFMUserName);
                        }
                    }

                    if (createdUserCollection != null)
                    {
                        createdUserCollection.LastFM.UserName = null;
                        createdUserCollection.LastFM.UserName = lastFMUserName;
                    }

                    UserSession.Current.IsLoaded = true;
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// InitializeTracks is given both to BackgroundThread.Run and to InvokeOnUiThread, in that
        /// order, on every call.
        /// </summary>
        internal void StartBackgroundWork()
        {
            try
            {
                BackgroundThread.Run(0, new ThreadStart(InitializeTracks));
                InvokeOnUiThread(new Action(InitializeTracks));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
