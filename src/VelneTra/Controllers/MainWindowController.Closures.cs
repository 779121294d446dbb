using System;
using System.Linq;
using System.Collections.Generic;

using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;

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
                public void ClearSelectionIfMatches()
                {
                    if (Context.SelectedItem != null)
                    {
                        if ((object)ItemDataGetter.Invoke(Context.SelectedItem) == (object)ItemDataGetter.Invoke(Item))
                        {
                            Context.SelectedItem = null;
                        }
                    }
                    Mantle.Invoke(Rampart.Invoke(Owner.Owner.dataSource), ItemDataGetter.Invoke(Item));
                    Owner.Owner.SelectItemData(ItemDataGetter.Invoke(Item));
                }
            }

            private sealed class TrackMatchClosure
            {
                public PanelRefresher Holder;
                public CollectionLoader Owner;
                public string Query;

                public bool Matches(Track track)
                {
                    return Sentinels.StringComparer.Call(track.GetTrackIdentity(), Query);
                }
            }
        }

        private sealed class DialogClosure
        {
            public DialogOwner Owner;

            public void ShowDialog(object state)
            {
                RequestClient.GetInstance(false).Send(ResourceStrings.Lookup(64350), Owner, null);
            }
        }

        private sealed class LoadTracksClosure
        {
            public object MenuSender;
            public object ListSource;
            public MainWindowController Controller;
            public CommandData Command;
            private static Action refreshAction;

            public void LoadTracks(object state)
            {
                ListSelectionClosure selection = new ListSelectionClosure();
                selection.Parent = this;
                if (refreshAction == null)
                {
                    refreshAction = new Action(ClearBusyState);
                }
                Controller.InvokeOnUiThread(refreshAction);
                selection.Tracks = TrackListFactory.Call();
                selection.Link = null;
                selection.Header = null;
                MainWindowController.RetrieveStringCommand(Command);
                Controller.InvokeOnUiThread(new Action(selection.ResolveLink));
                if (selection.Link != null)
                {
                    if (StringPrefixChecker.Invoke(selection.Header, ResourceStrings.Lookup(64387)))
                    {
                        TrackCollection collection = new TrackCollection(TrackCollectionType.AlbumList, StringContainsChecker.Invoke(selection.Header, ResourceStrings.Lookup(18389), ""), "", true);
                        while (BooleanNegator.Invoke(LoadTriedGetter.Invoke(collection)))
                        {
                            ThreadSleeper.Call(100);
                        }
                        IEnumerator<Track> enumerator = TrackEnumeratorFactory.Invoke(collection);
                        try
                        {
                            while (EnumeratorAdvancer.Invoke(enumerator))
                            {
                                Track track = EnumeratorCurrent.Invoke(enumerator);
                                ListAdder.Invoke(selection.Tracks, track);
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                DisposableReleaser.Invoke(enumerator);
                            }
                        }
                    }
                }
                Controller.InvokeOnUiThread(new Action(selection.CollectTracks));
            }

            private static void ClearBusyState()
            {
                PoolHolder.Call(SentinelFifteen.Call());
            }

            private sealed class ListSelectionClosure
            {
                public LoadTracksClosure Parent;
                public List<Track> Tracks;
                public Hyperlink Link;
                public string Header;

                public void ResolveLink()
                {
                    object data;
                    if (Parent.MenuSender != null)
                    {
                        data = MenuItemDataGetter.Invoke((MenuItem)Parent.MenuSender);
                    }
                    else
                    {
                        data = null;
                    }
                    Link = MainWindowController.FindHyperlink(data);
                    if (Link != null)
                    {
                        Header = UriStringGetter.Invoke(NavigateUriGetter.Invoke(Link));
                    }
                }

                public void CollectTracks()
                {
                    if (Parent.ListSource is ListView)
                    {
                        ListView listView = Parent.ListSource as ListView;
                        ListItemDataResolver.Invoke(listView);
                        int index = 0;
                        while (index < ItemCountGetter.Invoke(ItemsGetter.Invoke(listView)))
                        {
                            Track track = ItemAtGetter.Invoke(ItemsGetter.Invoke(listView), index) as Track;
                            if (ConfigLoader.Invoke(SelectedItemsGetter.Invoke(listView), track))
                            {
                                ListAdder.Invoke(Tracks, track);
                            }
                            index++;
                        }
                    }
                    if (TrackCountGetter.Invoke(Tracks) > 0)
                    {
                        LeftPanelDataItem target = null;
                        string key = Parent.MenuSender == null ? null : NullMarker.Invoke((MenuItem)Parent.MenuSender);
                        if (LeftPanelDataItem.GetCurrent() != null)
                        {
                            LeftPanelDataItem.GetCurrent().ClearSelectedTrackCollection();
                        }
                        IEnumerator<LeftPanelDataItem> enumerator = PanelEnumeratorFactory.Invoke(Parent.Controller.dataSource.LeftPanelItems);
                        try
                        {
                            while (EnumeratorAdvancer.Invoke(enumerator))
                            {
                                LeftPanelDataItem panelItem = PanelEnumeratorCurrent.Invoke(enumerator);
                                if (StringEmptyChecker.Call(key))
                                {
                                    if (Sentinels.StringComparer.Call(TrackCollectionIdGetter.Invoke(panelItem), ResourceStrings.Lookup(3179)))
                                    {
                                        target = panelItem;
                                        break;
                                    }
                                }
                                if (!StringEmptyChecker.Call(key) && (object)panelItem is TrackCollectionDataItem)
                                {
                                    if (((TrackCollectionDataItem)(object)panelItem).TrackCollection != null)
                                    {
                                        if (Sentinels.StringComparer.Call(((TrackCollectionDataItem)(object)panelItem).TrackCollection.GetTrackCollectionIdentity(), key))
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
                                DisposableReleaser.Invoke(enumerator);
                            }
                        }
                        if (target != null)
                        {
                            target.PostCurrentCommand(new DragPayload<Track>(Parent.ListSource, Tracks), null);
                        }
                    }
                    PoolHolder.Call(null);
                }
            }
        }

        private sealed class ConnectRetryClosure
        {
            public int Attempts;
            public MainWindowController Controller;

            public void ConnectWithRetry(object state)
            {
                while (Attempts < 3)
                {
                    Controller.ShowStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28781), null), null, true);
                    try
                    {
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
                if (Attempts == 3)
                {
                    Controller.HideStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28781), null));
                    DefaultStamp.Invoke(Controller.dataSource, false);
                    Controller.ShowStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28573), null), null, true);
                    return;
                }
                Controller.HideStatusMessage(GlobalRes.GetString(ResourceStrings.Lookup(28573), null));
                if (CountGetter.Invoke(Controller.dataSource.LeftPanelItems) == 0)
                {
                    Controller.dataSource.Reload();
                }
                Monitor.Enter(Controller.leftPanelLock);
                IEnumerator<LeftPanelDataItem> enumerator = PanelEnumeratorFactory.Invoke(Controller.dataSource.LeftPanelItems);
                try
                {
                    while (EnumeratorAdvancer.Invoke(enumerator))
                    {
                        LeftPanelDataItem panelItem = PanelEnumeratorCurrent.Invoke(enumerator);
                        TrackCollectionDataItem collectionItem = (object)panelItem as TrackCollectionDataItem;
                        if (collectionItem != null)
                        {
                            if (collectionItem.TrackCollection != null)
                            {
                                if ((bool)collectionItem.TrackCollection.NeedsRefresh())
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
                        DisposableReleaser.Invoke(enumerator);
                    }
                    Monitor.Exit(Controller.leftPanelLock);
                }
            }
        }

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
