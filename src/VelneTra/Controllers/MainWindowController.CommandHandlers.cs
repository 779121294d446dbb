using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using VelneTra.Common;
using VelneTra.Model;
using VelneTra.View;
using VelneTra.Commands;
using Sentinels;

namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController : CommandSink
    {
        #region CommandSink
        private void AddTrackCollection(CommandSink.CommandData d)
        {
            string cmd = RetrieveStringCommand(d);

            if (cmd != null && CheckOnline())
            {
                string path = "";

                if (cmd.StartsWith(Globals.BROWSE_YEAR_SNIMAK))
                {
                    if (cmd == Globals.BROWSE_STRIP_PUZZLE)
                    {
                        path = GlobalRes.GetString(@"\UI\", null);
                    }
                    else
                    {
                        path = GlobalRes.GetString(@"\SnimakFromLog\AllPrices\", null);
                    }
                }
                else
                {
                    var olduntag = new DialogOwner();
                    olduntag[Globals.EXPRESSION_KEY] = cmd;
                    path = GlobalRes.GetInstance(false).Expand("\\FavoritesSettings\\", olduntag, null);
                }

                if (path == "")
                {
                    MessageBox.Show(
                        GlobalRes.GetString(Globals.COLLECTION_MISSING_MESSAGE, null) + path,
                        GlobalRes.GetString(Globals.COLLECTION_MISSING_CAPTION, null),
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;
                }

                if (MessageBox.Show(
                        GlobalRes.GetString(Globals.COLLECTION_ADD_QUESTION, null) + path,
                        GlobalRes.GetString(Globals.COLLECTION_ADD_CAPTION, null),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    string[] yearNames = cmd.Split(':');

                    var olduntag2 = new DialogOwner();
                    olduntag2[Globals.FRIENDLY_PATH_KEY] = yearNames[2];
                    olduntag2[Globals.COLLECTION_NAME_KEY] = path;

                    string olduntag3 = GlobalRes.GetInstance(false).Expand(Globals.COLLECTION_LOCATION_TEMPLATE, olduntag2, null);

                    if (olduntag3 != null)
                    {
                        TrackCollection snimak2 = null;

                        UserControl usv2 = null;
                        foreach (var usv in dataSource.Pages)
                        {
                            if (usv.Tag != null)
                            {
                                if (usv.Tag.ToString() == cmd)
                                {
                                    snimak2 = (usv.DataContext as TrackCollectionDataItem).TrackCollection;
                                    snimak2.ReadOldSnimakFromFile();

                                    usv2 = usv;
                                    usv.Tag = null;
                                    break;
                                }
                            }
                        }

                        if (usv2 != null)
                        {
                            bool removed = dataSource.Pages.Remove(usv2);
                        }

                        if (snimak2 == null)
                        {
                            snimak2 = new TrackCollection(TrackCollectionType.GenreList, olduntag3, path, true);

                            snimak2.CheckForNewFiles = true;
                            snimak2.CacheRefresh = true;
                            snimak2.ReadFromFile = true;
                        }
                        else
                        {
                            snimak2.CheckForNewFiles = snimak2.CacheRefresh = snimak2.ReadFromFile = true;
                        }

                        var dataItem = new TrackCollectionDataItem(
                            "AlbumTitle",
                            path,
                            Globals.COLLECTION_ICON_KEY,
                            Globals.COLLECTION_GROUP_KEY,
                            snimak2,
                            false);

                        dataSource.LeftPanelItems.AddItem(dataItem, true);

                        var dataView = CollectionViewSource.GetDefaultView(dataSource.LeftPanelItems) as ListCollectionView;
                        bool ignore = dataView.MoveCurrentTo(null);
                        bool ignore2 = dataView.MoveCurrentTo(dataItem);
                    }

                    CommandTogglePanelButton();
                }
            }
        }

        private void HandleFriendMessage(CommandSink.CommandData d)
        {
            string friendFavoriteString = "";
            string favoriteString = "";
            string friendlyString = "";
            string cmd = RetrieveStringCommand(d);

            if (string.IsNullOrEmpty(cmd))
            {
                if (d.Source is ListViewItem)
                {
                    if (((ListViewItem)d.Source).DataContext is VelneTra.Model.Message)
                    {
                        var messageObj = (Message)((ListViewItem)d.Source).DataContext;
                        messageObj.PrebaciAnimacija = true;
                        cmd = messageObj.MessageCategoryID;
                    }
                }
            }

            if (d.Sender is string)
            {
                favoriteString = (string)d.Sender;
                var foptions = new DialogOwner();
                foptions[Globals.EXPRESSION_KEY] = favoriteString;
                friendlyString = GlobalRes.GetInstance(false).Expand("\\FavoritesSettings\\", foptions, null);
            }

            if (d.Param is Message)
            {
                bool? res3 = new MessageWindow(Globals.REMOVE_MESSAGE, ((Message)d.Param).MessageID, ((Message)d.Param).MessageType, favoriteString, friendlyString).ShowDialog();

                return;
            }

            FacebookFriend friendObj = null;

            if (d.Param is FacebookFriend)
            {
                friendObj = (FacebookFriend)d.Param;
            }
            else if (d.Param is FriendActivity)
            {
                friendObj = ((FriendActivity)d.Param).FacebookFriendDescription;
            }
            else if (!string.IsNullOrEmpty(cmd))
            {
                friendObj = FacebookFriend.GetFriendFromFriendString(cmd, true);
            }

            if (friendObj == null)
            {
                return;
            }

            if (friendObj.Id.StartsWith("0"))
            {
                var window = new MessageWindow(Globals.REMOVE_MESSAGE, friendObj.UserId, friendObj.Name, favoriteString, friendlyString);
                bool? res4 = window.ShowDialog();
                if (res4 == true)
                    BackgroundThread.Run(0, () => new DialogClosure { Owner = window.Request }.ShowDialog(null));
                return;
            }

            if (d.Sender is string)
            {
                string toptions = Strina(d.Sender.ToString());
                friendFavoriteString = string.Concat(Globals.FAVORITE_FRIEND_PATH, Globals.ApplicationId, Globals.MESSAGE_QUERY_KEY, WebUtility.UrlEncode(toptions));
            }
            else
            {
                string gt = Strina("");

                friendFavoriteString = string.Concat(Globals.FAVORITE_FRIEND_PATH, Globals.ApplicationId, Globals.MESSAGE_QUERY_KEY, WebUtility.UrlEncode(gt));
            }

            bool? res2 = new WebDialogWindow(friendFavoriteString + Globals.RECIPIENT_QUERY_KEY + friendObj.FacebookId).ShowDialog();
        }

        private void HandleFriendMenuClick(CommandSink.CommandData d)
        {
            string cmd = RetrieveStringCommand(d);

            if (d.Param is string)
            {
                var friendObj = ((FrameworkElement)d.Source).DataContext as FacebookFriend;
                d.Sender = cmd;
                d.Param = friendObj;
                HandleFriendMessage(d);
                return;
            }

            var menuItem = d.Param as MenuItem;
            if (menuItem != null)
            {
                var matcher = new FriendMatcher();
                matcher.SearchText = menuItem.Header as string;
                FacebookFriend selectedFriend = UserSession.Current.Friends.FirstOrDefault(matcher.MatchesFriendName);
                d.Sender = cmd;
                d.Param = selectedFriend;
                HandleFriendMessage(d);
            }
        }
        #endregion
    }
}
