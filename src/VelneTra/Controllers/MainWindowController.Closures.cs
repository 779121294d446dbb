/*
 * Nested helper classes hold the state for callbacks that the main window controller runs in the
 * background and on the UI thread. LoadTracksClosure.LoadTracks sets the wait cursor and resolves
 * a hyperlink from the clicked menu item on the UI thread. It may load an album list's tracks,
 * then hands off to CollectTracks on the UI thread. CollectTracks adds the list view's selected
 * tracks, drops them onto a matching left-panel item and clears the cursor. ConnectRetryClosure
 * tries up to three times to get the request client, swaps status messages and refreshes stale
 * collections under leftPanelLock.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Windows;

using VelneTra.Views;
using VelneTra.Utils;
using VelneTra.Model;
using VelneTra.Commands;
using VelneTra.Common;
using Sentinels;

namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController : CommandSink
    {
        private sealed partial class CollectionLoader
        {
            private sealed partial class ItemHolder
            {
                /// <summary>
                /// The selection is cleared only when it points at this holder's page, and a null
                /// selection skips the comparison.
                /// </summary>
                public void ClearSelectionIfMatches()
                {
                    if (Context.SelectedItem != null)
                    {
                        if (Context.SelectedItem.Page == Item.Page)
                        {
                            Context.SelectedItem = null;
                        }
                    }
                    // Removal and the SelectItemData call run whether or not the selection
                    // matched, and the page is removed before it is passed on.
                    Owner.Owner.dataSource.Pages.Remove(Item.Page);
                    Owner.Owner.SelectItemData(Item.Page);
                }
            }

            /// <summary>
            /// Matches compares track identities by exact, case-sensitive string equality with
            /// Query, so a null Query matches only tracks whose identity is null.
            /// </summary>
            private sealed class TrackMatchClosure
            {
                public PanelRefresher Holder;
                public CollectionLoader Owner;
                public string Query;

                public bool Matches(Track track)
                {
                    return track.GetTrackIdentity() == Query;
                }
            }
        }

        private sealed class SendMessageClosure
        {
            public RequestFields Fields;

            /// <summary>
            /// The state argument is ignored, and the fields are sent with a looked-up resource
            /// string and a null third argument.
            /// </summary>
            public void Send(object state)
            {
                RequestClient.GetInstance(false).Send(ResourceStrings.Lookup(64350), Fields, null);
            }
        }

        private sealed class LoadTracksClosure
        {
            public object MenuSender;
            public object ListSource;
            public MainWindowController Controller;
            public CommandData Command;
            /// <summary>
            /// The delegate is created on the first LoadTracks call and then reused by every
            /// instance, because the field is static.
            /// </summary>
            private static Action busyAction;

            public void LoadTracks(object state)
            {
                ListSelectionClosure selection = new ListSelectionClosure();
                selection.Parent = this;
                if (busyAction == null)
                {
                    busyAction = new Action(SetBusyState);
                }
                Controller.InvokeOnUiThread(busyAction);
                selection.Tracks = new List<Track>();
                selection.Link = null;
                selection.Header = null;
                MainWindowController.RetrieveStringCommand(Command);
                // The Link check below reads what ResolveLink stored, so it depends on that call
                // having finished before the check runs.
                Controller.InvokeOnUiThread(new Action(selection.ResolveLink));
                if (selection.Link != null)
                {
                    // Loading happens only for link URIs that start with the looked-up prefix, and
                    // a second resource string is stripped from the URI to form the collection's
                    // name argument.
                    if (selection.Header.StartsWith(ResourceStrings.Lookup(64387)))
                    {
                        TrackCollection collection = new TrackCollection(TrackCollectionType.AlbumList, selection.Header.Replace(ResourceStrings.Lookup(18389), ""), "", true);
                        // This polls every 100 ms until LoadTried turns true and has no timeout,
                        // so it waits as long as loading is never tried.
                        while (!collection.LoadTried)
                        {
                            Thread.Sleep(100);
                        }
                        IEnumerator<Track> enumerator = collection.GetEnumerator();
                        try
                        {
                            // Tracks loaded here come before the selected list-view tracks that
                            // CollectTracks appends later.
                            while (enumerator.MoveNext())
                            {
                                Track track = enumerator.Current;
                                selection.Tracks.Add(track);
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                enumerator.Dispose();
                            }
                        }
                    }
                }
                // CollectTracks also resets the cursor that SetBusyState set, so it must run even
                // when no link was found.
                Controller.InvokeOnUiThread(new Action(selection.CollectTracks));
            }

            private static void SetBusyState()
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }

            private sealed class ListSelectionClosure
            {
                public LoadTracksClosure Parent;
                public List<Track> Tracks;
                public Hyperlink Link;
                public string Header;

                /// <summary>
                /// A null MenuSender passes null to FindHyperlink. A sender that is not a MenuItem
                /// makes the cast throw. Header stays null when no link is found.
                /// </summary>
                public void ResolveLink()
                {
                    object data;
                    if (Parent.MenuSender != null)
                    {
                        data = ((MenuItem)Parent.MenuSender).DataContext;
                    }
                    else
                    {
                        data = null;
                    }
                    Link = MainWindowController.FindHyperlink(data);
                    if (Link != null)
                    {
                        Header = Link.NavigateUri.ToString();
                    }
                }

                public void CollectTracks()
                {
                    // Only a ListView source adds tracks, and UpdateLayout runs before its items
                    // are read.
                    if (Parent.ListSource is ListView)
                    {
                        ListView listView = Parent.ListSource as ListView;
                        listView.UpdateLayout();
                        int index = 0;
                        // The walk goes by index over Items rather than over SelectedItems, so the
                        // added tracks keep the list's display order.
                        while (index < listView.Items.Count)
                        {
                            Track track = listView.Items[index] as Track;
                            if (listView.SelectedItems.Contains(track))
                            {
                                Tracks.Add(track);
                            }
                            index++;
                        }
                    }
                    // With no tracks nothing is dropped, but the cursor is still cleared below.
                    if (Tracks.Count > 0)
                    {
                        LeftPanelDataItem target = null;
                        // The key is the menu item's Tag only when that Tag is a string, and
                        // otherwise it is null.
                        string key = Parent.MenuSender == null ? null : ((MenuItem)Parent.MenuSender).Tag as string;
                        if (LeftPanelDataItem.GetCurrent() != null)
                        {
                            // The current item's selected collection is cleared before the search,
                            // even when no target is found later.
                            LeftPanelDataItem.GetCurrent().ClearSelectedTrackCollection();
                        }
                        IEnumerator<LeftPanelDataItem> enumerator = Parent.Controller.dataSource.LeftPanelItems.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                LeftPanelDataItem panelItem = enumerator.Current;
                                if (string.IsNullOrEmpty(key))
                                {
                                    // With no key, the first collection item whose parent playlist
                                    // class id equals the looked-up string wins. Items that are
                                    // not collections give null through ?. and never match.
                                    if ((panelItem as TrackCollectionDataItem)?.TrackCollection._parentPlaylistClassID == ResourceStrings.Lookup(3179))
                                    {
                                        target = panelItem;
                                        break;
                                    }
                                }
                                // With a key, the first collection item whose identity equals it
                                // wins. For example, with key "abc" and identities "x" then "abc",
                                // the second item becomes the target.
                                if (!string.IsNullOrEmpty(key) && panelItem is TrackCollectionDataItem)
                                {
                                    if (((TrackCollectionDataItem)panelItem).TrackCollection != null)
                                    {
                                        if (((TrackCollectionDataItem)panelItem).TrackCollection.GetTrackCollectionIdentity() == key)
                                        {
                                            target = panelItem;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                enumerator.Dispose();
                            }
                        }
                        if (target != null)
                        {
                            // The payload carries the list source and the gathered tracks, and the
                            // drop is passed a null second argument.
                            target.Drop(new DragPayload<Track>(Parent.ListSource, Tracks), null);
                        }
                    }
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private sealed class ConnectRetryClosure
        {
            /// <summary>
            /// The starting value counts toward the limit of three. For example, starting at 1
            /// leaves two tries.
            /// </summary>
            public int Attempts;
            public MainWindowController Controller;

            public void ConnectWithRetry(object state)
            {
                while (Attempts < 3)
                {
                    Controller.ShowStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28781), null), null, true);
                    try
                    {
                        // Any exception counts as a failed attempt, and the returned instance is
                        // not kept because only success matters here.
                        RequestClient.GetInstance(true);
                    }
                    catch
                    {
                        Attempts++;
                        continue;
                    }
                    Controller.HideStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28781), null));
                    break;
                }
                // Reaching exactly 3 means every try failed. The connecting message is hidden,
                // SetOfflineMode(false) is called, the failure message is shown and the method
                // returns before any refresh.
                if (Attempts == 3)
                {
                    Controller.HideStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28781), null));
                    Controller.dataSource.SetOfflineMode(false);
                    Controller.ShowStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28573), null), null, true);
                    return;
                }
                // On success any failure message still shown is hidden.
                Controller.HideStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28573), null));
                // A reload happens only when the left panel is empty, and it runs before the lock
                // is taken.
                if (Controller.dataSource.LeftPanelItems.Count == 0)
                {
                    Controller.dataSource.Reload();
                }
                // The lock is held across the whole enumeration and every refresh, and the finally
                // block releases it even if a refresh throws.
                Monitor.Enter(Controller.leftPanelLock);
                IEnumerator<LeftPanelDataItem> enumerator = Controller.dataSource.LeftPanelItems.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        LeftPanelDataItem panelItem = enumerator.Current;
                        TrackCollectionDataItem collectionItem = panelItem as TrackCollectionDataItem;
                        if (collectionItem != null)
                        {
                            if (collectionItem.TrackCollection != null)
                            {
                                // Only collection items with a non-null collection that reports
                                // NeedsRefresh are refreshed, one after another in panel order.
                                if (collectionItem.TrackCollection.NeedsRefresh())
                                {
                                    Controller.RefreshCollection(collectionItem.TrackCollection);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                    Monitor.Exit(Controller.leftPanelLock);
                }
            }
        }

        /// <summary>
        /// The struct groups five panel slot fields, and no behavior for it appears here.
        /// </summary>
        public struct PanelSlots
        {
            public PanelSlot PrimarySlot;
            public PanelSlot SecondarySlot;
            public PanelSlot TertiarySlot;
            public PanelSlot QuaternarySlot;
            public PanelSlot QuinarySlot;
        }

        /******************************* Declarations *****************************************************************************************************************************************/

        public delegate void CommandEventHandler(object sender, string param);
    }
}
