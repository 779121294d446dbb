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
                lastFMUserName = GetCommandText(d);

                if (string.IsNullOrEmpty(lastFMUserName))
                {
                    if (d.Param != null && d.Param.GetType() == typeof(TrackCollection))
                    {
                        createdUserCollection = (VelneTra.Model.TrackCollection)d.Param;
                        lastFMAccountName = createdUserCollection.Owner.UserName;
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

                if (string.IsNullOrEmpty(lastFMUserName))
                {
                    return;
                }

                FacebookFriend facebookFriend = AuthenticationManager.User.FacebookFriends.FirstOrDefault(delegate(FacebookFriend fdt) { return fdt.LastFMUserName == lastFMUserName; });
                FacebookFriend facebookFriend2 = AuthenticationManager.User.Friends.FirstOrDefault(delegate(FacebookFriend fdt) { return fdt.TwitterUserName == lastFMUserName; });
                if (AuthenticationManager.User.Friends.FirstOrDefault(delegate(FacebookFriend fdt) { return fdt.Url == lastFMUserName; }) != null)
                {
                    if (IsFacebookProfileUrl(lastFMUserName))
                    {
                        profileUserName = lastFMUserName.Substring(16);
                    }
                    else
                    {
                        profileUserName = lastFMUserName.Substring(14);
                    }

                    DialogOwner vc = new DialogOwner();
                    vc.Add(Constants.TYPE_USER_PROFILE_VALUE, profileUserName);

                    string response = RequestClient.Create(false).AddValue(Constants.GET_SPYGLASS, vc, null);

                    bool isFriend = AuthenticationManager.User.Friends.Contains(facebookFriend2);

                    StartBackgroundWork();

                    if (facebookFriend != null)
                    {
                        FacebookFriend.SetCurrentLoadingFriend(facebookFriend.LastFMUserName);
                    }
                    if (createdUserCollection != null)
                    {
                        createdUserCollection.LastFM.UserName = null;
                        createdUserCollection.LastFM.UserName = lastFMUserName;
                    }

                    if (AuthenticationManager.User.Friends.Count == 0)
                    {
                        AuthenticationManager.User.IsLoaded = false;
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
                        twitterUserName = lastFMUserName.Substring(14);
                    }
                    
                    if (facebookFriend == null)
                    {
                        facebookFriend = FacebookFriend.NewInstance(lastFMAccountName, facebookUserName, twitterUserName, profileUrl, lastFMUserName);
                    }

                    if (facebookFriend.Id != AuthenticationManager.User.Account.Id)
                    {
                        DialogOwner vc = new DialogOwner();
                        vc.Add(Constants.FACEBOOK_USER_ID, facebookUserName);
                        vc.Add(Constants.STATUS, twitterUserName);

                        string response = RequestClient.Create(false).AddValue(Constants.GET_SPYGLASS, vc, null);
                        AuthenticationManager.User.Friends.Add(facebookFriend);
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

                    AuthenticationManager.User.IsLoaded = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal void StartBackgroundWork()
        {
            try
            {
                BackgroundThread.AsynchronousMethod(new ThreadStart(InitializeTracks));
                BackgroundThread.UI(Enums.UIActionType.UI_CHANGED, new ThreadStart(InitializeTracks));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
