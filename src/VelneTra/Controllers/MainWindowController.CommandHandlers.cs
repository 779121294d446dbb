/*
 * Three command handlers on the main window controller that turn command data into user dialogs
 * and panel changes. AddTrackCollection resolves a display path from the command string and asks
 * the user to confirm. It then reuses the collection of a page tagged with that command, or builds
 * a new one, and adds and selects it in the left panel. HandleFriendMenuClick rewrites Sender to
 * the command string and Param to a friend before forwarding to HandleFriendMessage.
 * HandleFriendMessage picks a message dialog, an in-app send or a web compose dialog from those
 * fields.
 */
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

            // Nothing happens when the command is null or CheckOnline returns false, so no dialog
            // is shown offline.
            if (cmd != null && CheckOnline())
            {
                string path = "";

                // The exact BROWSE_LOCAL_ALL command reads one resource and any other
                // BROWSE_LOCAL-prefixed command reads another. Non-local commands are expanded
                // through the favorites template with the command as the expression.
                if (cmd.StartsWith(Globals.BROWSE_LOCAL))
                {
                    if (cmd == Globals.BROWSE_LOCAL_ALL)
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
                    var pathArgs = new RequestFields();
                    pathArgs[Globals.EXPRESSION_KEY] = cmd;
                    path = GlobalRes.GetInstance(false).Expand("\\FavoritesSettings\\", pathArgs, null);
                }

                // An empty path shows the missing-collection message and stops before the
                // confirmation question.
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
                    // The friendly path is the third colon-separated part, so for "x:y:z" it is
                    // "z". A command with fewer than two colons makes the index throw here.
                    string[] cmdParts = cmd.Split(':');

                    var locationArgs = new RequestFields();
                    locationArgs[Globals.FRIENDLY_PATH_KEY] = cmdParts[2];
                    locationArgs[Globals.COLLECTION_NAME_KEY] = path;

                    string location = GlobalRes.GetInstance(false).Expand(Globals.COLLECTION_LOCATION_TEMPLATE, locationArgs, null);

                    if (location != null)
                    {
                        TrackCollection collection = null;

                        UserControl oldPage = null;
                        // A page tagged with this exact command hands over its collection, which
                        // re-reads its old tracks. Clearing the tag stops the page matching again,
                        // and the loop breaks at the first match.
                        foreach (var page in dataSource.Pages)
                        {
                            if (page.Tag != null)
                            {
                                if (page.Tag.ToString() == cmd)
                                {
                                    collection = (page.DataContext as TrackCollectionDataItem).TrackCollection;
                                    collection.ReadOldTracksFromFile();

                                    oldPage = page;
                                    page.Tag = null;
                                    break;
                                }
                            }
                        }

                        // The page is removed only after the loop, because changing Pages while
                        // enumerating it would throw.
                        if (oldPage != null)
                        {
                            dataSource.Pages.Remove(oldPage);
                        }

                        // A reused collection keeps its tracks and only has its three refresh
                        // flags raised. A new collection is created as a GenreList with the same
                        // flags set.
                        if (collection == null)
                        {
                            collection = new TrackCollection(TrackCollectionType.GenreList, location, path, true);

                            collection.CheckForNewFiles = true;
                            collection.CacheRefresh = true;
                            collection.ReadFromFile = true;
                        }
                        else
                        {
                            collection.CheckForNewFiles = collection.CacheRefresh = collection.ReadFromFile = true;
                        }

                        var dataItem = new TrackCollectionDataItem(
                            "AlbumTitle",
                            path,
                            Globals.COLLECTION_ICON_KEY,
                            Globals.COLLECTION_GROUP_KEY,
                            collection,
                            false);

                        dataSource.LeftPanelItems.AddItem(dataItem, true);

                        // The default view is the one shared by anything bound to LeftPanelItems.
                        // Clearing the current item and then moving to the new item selects it
                        // there.
                        var dataView = CollectionViewSource.GetDefaultView(dataSource.LeftPanelItems) as ListCollectionView;
                        dataView.MoveCurrentTo(null);
                        dataView.MoveCurrentTo(dataItem);
                    }

                    // The panel toggle runs after any Yes answer, even when the location template
                    // expanded to null.
                    CommandTogglePanelButton();
                }
            }
        }

        private void HandleFriendMessage(CommandSink.CommandData d)
        {
            string composeUrl = "";
            string favoriteString = "";
            string friendlyString = "";
            string cmd = RetrieveStringCommand(d);

            // With no command string, a Message behind the clicked ListViewItem supplies its
            // category id as the command and gets PrebaciAnimacija set.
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

            // A string Sender is kept as the favorite text, and its friendly form is expanded from
            // the favorites template. Both are passed to every MessageWindow below.
            if (d.Sender is string)
            {
                favoriteString = (string)d.Sender;
                var favoriteArgs = new RequestFields();
                favoriteArgs[Globals.EXPRESSION_KEY] = favoriteString;
                friendlyString = GlobalRes.GetInstance(false).Expand("\\FavoritesSettings\\", favoriteArgs, null);
            }

            // A Message parameter only opens the remove-message dialog for that message's id and
            // type, and returns before any friend lookup.
            if (d.Param is Message)
            {
                new MessageWindow(Globals.REMOVE_MESSAGE, ((Message)d.Param).MessageID, ((Message)d.Param).MessageType, favoriteString, friendlyString).ShowDialog();

                return;
            }

            FacebookFriend friendObj = null;

            // The friend comes from Param first, then from a FriendActivity's description, and
            // last from parsing the command string. If none resolves, the method returns.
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

            // Friends whose Id begins with "0" get an in-app MessageWindow instead of the web
            // dialog. The request is sent on a background thread only when the dialog returns
            // true.
            if (friendObj.Id.StartsWith("0"))
            {
                var window = new MessageWindow(Globals.REMOVE_MESSAGE, friendObj.UserId, friendObj.Name, favoriteString, friendlyString);
                if (window.ShowDialog() == true)
                    BackgroundThread.Run(0, () => new SendMessageClosure { Fields = window.Request }.Send(null));
                return;
            }

            // The compose URL carries the application id and the sender text, made single-line and
            // URL-encoded, or an empty text when Sender is not a string. The friend's FacebookId
            // is appended as the recipient.
            if (d.Sender is string)
            {
                composeUrl = string.Concat(Globals.MESSAGE_COMPOSE_PATH, Globals.ApplicationId, Globals.MESSAGE_QUERY_KEY, WebUtility.UrlEncode(SingleLine(d.Sender.ToString())));
            }
            else
            {
                composeUrl = string.Concat(Globals.MESSAGE_COMPOSE_PATH, Globals.ApplicationId, Globals.MESSAGE_QUERY_KEY, WebUtility.UrlEncode(SingleLine("")));
            }

            new WebDialogWindow(composeUrl + Globals.RECIPIENT_QUERY_KEY + friendObj.FacebookId).ShowDialog();
        }

        private void HandleFriendMenuClick(CommandSink.CommandData d)
        {
            string cmd = RetrieveStringCommand(d);

            // A string Param means the click came from an element whose DataContext should be the
            // friend. If it is not a FacebookFriend, Param becomes null and HandleFriendMessage
            // falls back to parsing the command.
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
                // The menu header text picks the first session friend whose name matches it. When
                // none matches, the null friend leads HandleFriendMessage to try the command
                // string instead.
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
