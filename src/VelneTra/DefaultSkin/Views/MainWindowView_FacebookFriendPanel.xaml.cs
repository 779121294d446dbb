/*
 * Code-behind for a friend panel that sets a shared visibility flag and requests the friend list
 * when loaded, and handles drag-and-drop onto the panel. Dropped serialized tracks or left-panel
 * collections become a target string, which SendURICommand runs against the element dropped on.
 * Dropped http or https URL text instead adds or reorders an entry in the shared
 * FacebookFriendList, then posts the new order in the background and may reload the friends.
 * DragOver on the list view chooses the allowed drop effect and scrolls a neighbouring item into
 * view near the edges. All state lives in the Setting singleton and UserSession.Current; the
 * control has no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Threading;
using System.Threading.Tasks;
using VelneTra.Model;
using Sentinels;

namespace VelneTra.DefaultSkin.Views
{
    public sealed partial class MainWindowView_FacebookFriendPanel : UserControl
    {
        public MainWindowView_FacebookFriendPanel()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On first launch the settings are saved first, and the panel is shown only if the
            // stored friend list is non-empty; any value other than true hides it.
            if (VelneTra.Model.Setting.Instance().Preferences.FirstTimeLaunch == true)
            {
                VelneTra.Model.Setting.Instance().Save();

                VelneTra.Model.Setting.Instance().ShowFacebookFriendPanel = (VelneTra.Model.Setting.Instance().FacebookFriendList.Count != 0);
            }
            else
            {
                VelneTra.Model.Setting.Instance().ShowFacebookFriendPanel = false;
            }
            // A failed friend request is swallowed so that it cannot break loading the control.
            try
            {
                // update to load up friend lists;
                UserSession.Current.GetFriends(false);
            } catch
            {}
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            VelneTra.Model.Setting.Instance().ShowFacebookFriendPanel = false;
        }

        /// <summary>
        /// Formats are tested in order: Serializable, then "MusicItemLeft", then "UrlText", and
        /// only the first one present is handled. Track and left-panel drops onto a ListView are
        /// refused with None. URL drops are handled here and clear targetUri, so SendURICommand at
        /// the end runs only for the other kinds.
        /// </summary>
        private void Friend_Drop(object sender, DragEventArgs e)
        {
            DragPayload<Track> t = null;
            DragPayload<LeftPanelDataItem> lt = null;
            TrackCollectionDataItem tct = null;
            DragPayload<string> uri = null;
            int newIndex = 0;
            int oldIndex = 0;

            string targetUri = null;
            if (e.Data.GetDataPresent(DataFormats.Serializable))
            {
                if (sender is ListView)
                {
                    e.Handled = true;
                    e.Effects = DragDropEffects.None;
                    return;
                }
                else
                {
                    t = e.Data.GetData(DataFormats.Serializable) as DragPayload<Track>;
                    if (t != null)
                    {
                        // Only the first dragged track is used, and only when its Uri is not a
                        // file; the target is a resource string followed by the track Id.
                        if (t.Items.Count > 0 && !t.Items[0].Uri.IsFile)
                        {
                            targetUri = ResourceStrings.Lookup(21810) + t.Items[0].Id;
                        }
                    }
                }
            }
            else if (e.Data.GetDataPresent("MusicItemLeft"))
            {
                if (sender is ListView)
                {
                    e.Handled = true;
                    e.Effects = DragDropEffects.None;
                    return;
                }
                else
                {
                    lt = e.Data.GetData("MusicItemLeft") as DragPayload<LeftPanelDataItem>;
                    if (lt != null)
                    {
                        if (lt.Items.Count > 0)
                        {
                            tct = lt.Items[0] as TrackCollectionDataItem;
                            targetUri = tct.Id.ToString();
                        }
                    }
                }
            }
            else if (e.Data.GetDataPresent("UrlText"))
            {
                uri = e.Data.GetData("UrlText") as DragPayload<string>;
                if (uri != null)
                {
                    if (uri.Items.Count > 0)
                    {
                       targetUri = uri.Items[0];

                       // Non-http text skips reordering and is passed unchanged to SendURICommand
                       // below.
                       if (targetUri.StartsWith("http://") || targetUri.StartsWith("https://"))
                       {
                           // By default a new entry is appended. Dropping on a friend's StackPanel
                           // takes that friend's index, so the dropped entry goes in front of it.
                           newIndex = VelneTra.Model.Setting.Instance().FacebookFriendList.Count;

                           if (sender is StackPanel)
                           {
                               newIndex = VelneTra.Model.Setting.Instance().FacebookFriendList.IndexOf((sender as StackPanel).DataContext as FacebookFriend);
                           }

                           // An existing friend is matched by exact fbURL, and oldIndex is -1 when
                           // there is none.
                           FacebookFriend addPerson = VelneTra.Model.Setting.Instance().FacebookFriendList.FirstOrDefault(item => item.fbURL == targetUri);
                           oldIndex = VelneTra.Model.Setting.Instance().FacebookFriendList.IndexOf(addPerson);

                           // Dropping a friend back on its own position changes nothing, though
                           // the event is still marked handled.
                           if (oldIndex != newIndex)
                           {
                               bool refresh = false;
                               Task search = Task.CompletedTask;

                               if (oldIndex != -1)
                               {
                                   // Removing first shifts later items, and the Math.Min below
                                   // keeps the insert index in range. For example, with [A,B,C],
                                   // dropping A on C's panel gives newIndex 2. Removing A leaves
                                   // [B,C], so the insert yields [B,C,A] and A lands after C, not
                                   // before it.
                                   VelneTra.Model.Setting.Instance().FacebookFriendList.RemoveAt(oldIndex);
                               }

                               if (addPerson == null)
                               {
                                   // For an unknown URL a friend is built from it and a refresh is
                                   // flagged. A background search request then sends its uri and
                                   // fbURL, and any failure is ignored.
                                   addPerson = VelneTra.Model.FacebookFriend.FromCustomURL(targetUri, true);
                                   refresh = true;
                                   search = Task.Run(() =>
                                   {
                                       try
                                       {
                                           RequestFields args = new RequestFields();
                                           args.Add("uri", addPerson.uri);
                                           args.Add("fbURL", addPerson.fbURL);
                                           RequestClient.GetInstance(false).Send(URLs.Default.FacebookFriendSearchURL, args, null);
                                       }
                                       catch { }
                                   });
                               }

                               if (addPerson != null)
                               {
                                   VelneTra.Model.Setting.Instance().FacebookFriendList.Insert(Math.Min(newIndex, VelneTra.Model.Setting.Instance().FacebookFriendList.Count), addPerson);
                                   FacebookFriend.ClearStatusForAllButMe(addPerson.uri);
                               }

                               // The order string is built on the UI thread, before any background
                               // work, from the third colon-separated segment of each friend's
                               // uri, joined with commas; for example "x:y:42" contributes "42".
                               StringBuilder sb = new StringBuilder();
                               foreach (FacebookFriend friend in VelneTra.Model.Setting.Instance().FacebookFriendList)
                               {
                                   sb.Append(sb.Length > 0 ? "," : "").Append(friend.uri.Split(new char[] { ':' })[2]);
                               }

                               // The save waits for the search task, which is already complete
                               // when no friend was added, so the order is posted after the
                               // search. Friends are reloaded only for a new entry, and errors are
                               // logged rather than thrown.
                               search.ContinueWith((o2) =>
                               {
                                   try
                                   {
                                       RequestFields args2 = new RequestFields();
                                       args2.Add("status", sb.ToString());
                                       RequestClient.GetInstance(false).Send(URLs.Default.FacebookFeedSaveStatusURL, args2, null);
                                       if (refresh)
                                       {
                                           UserSession.Current.GetFriends(false);
                                       }
                                   }
                                   catch (Exception ex)
                                   {
                                       UserDataContext.Instance.Log("Friend order: " + ex.Message);
                                   }
                               });
                           }

                           // Clearing targetUri stops the generic command below from running for
                           // URL drops.
                           e.Handled = true;
                           targetUri = null;
                       }
                    }
                }
            }

            if (!String.IsNullOrEmpty(targetUri))
            {
                // The drop sender becomes the command target.
                Commands.Commands.SendURICommand.Execute(targetUri, (IInputElement)sender);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every drag-over is marked handled with Move by default. For a ListView sender the effect
        /// is reset to None and raised to Copy only for http or https URL text; other senders keep
        /// Move.
        /// </summary>
        private void Friend_DragOver(object sender, DragEventArgs e)
        {
            List<FacebookFriend> friends = null;
            ListView s = null;
            Point dragPos = new Point();
            ListViewItem listItem = null;
            int itemIndex = 0;
            ListCollectionView collectionView;
            DragPayload<string> urlText;
            string uri;

            friends = new List<FacebookFriend>();

            e.Handled = true;
            e.Effects = DragDropEffects.Move;
            
            if (sender is ListView)
            {
                s = sender as ListView;
                dragPos = e.GetPosition(s);

                // The hovered item is found by walking up from the element under the cursor to its
                // ListViewItem.
                listItem = VisualAncestorFinder.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource, true);
                e.Effects = DragDropEffects.None;
                if (listItem != null)
                {
                    itemIndex = s.Items.IndexOf(listItem.DataContext);

                    // Neighbours are read from the default collection view of the shared list,
                    // using the item's index within the ListView.
                    collectionView = CollectionViewSource.GetDefaultView(VelneTra.Model.Setting.Instance().FacebookFriendList) as ListCollectionView;

                    // Auto-scroll uses edge zones one item high. With 40-pixel items in a
                    // 400-pixel view, Y=30 picks the previous item unless the hovered item is
                    // first, and Y=370 picks the next item unless it is last.
                    if (dragPos.Y < listItem.ActualHeight && itemIndex > 0)
                    {
                        /* move up 1 */
                        friends.Add(collectionView.GetItemAt(itemIndex - 1) as FacebookFriend);
                    }
                    else if (dragPos.Y > s.ActualHeight - listItem.ActualHeight)
                    {
                        /* move down 1 */
                        if (itemIndex < s.Items.Count - 1)
                        {
                            friends.Add(collectionView.GetItemAt(itemIndex + 1) as FacebookFriend);
                        }
                    }
                }

                if (e.Data.GetDataPresent("UrlText"))
                {
                    urlText = e.Data.GetData("UrlText") as DragPayload<string>;
                    if (urlText != null)
                    {
                        if (urlText.Items.Count > 0)
                        {
                            uri = urlText.Items[0];
                            if (uri.StartsWith("http://") || uri.StartsWith("https://"))
                            {
                                e.Effects = DragDropEffects.Copy;
                            }
                        }
                    }
                }

                // The list holds at most one neighbour, so this scrolls once or not at all.
                foreach (FacebookFriend item in friends)
                {
                    s.ScrollIntoView(item);
                }
            }
        }

    }
}
