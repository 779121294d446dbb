/*
 * Rebuilds the collection entries in the main window's left panel from a newline-separated
 * setting, holding the owner's leftPanelLock for the whole run. Existing collection items are
 * first pulled off the panel on the UI thread into a dictionary keyed by collection identity. Each
 * setting line then either reuses a matching item or builds a new genre or folder collection, and
 * that item is re-added through the UI thread. Items the setting no longer names are left out, and
 * the earlier selection is restored. If the loader's own item survives, its contents are loaded,
 * and when it is the active collection the player's active track is re-pointed to the matching
 * reloaded track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Threading;

using VelneTra.Model;
using VelneTra.Commands;
using VelneTra.Common;
using Sentinels;

namespace VelneTra.Controllers
{
	public sealed partial class MainWindowController : CommandSink
	{
		/// <summary>
		/// Holds a track identity and tests whether a given track has the same identity.
		/// </summary>
		private sealed class TrackMatchFilter
		{
			public string MatchValue;

			public bool Matches(Track d)
			{
				return d.GetTrackIdentity() == MatchValue;
			}
		}

		private sealed partial class CollectionLoader
		{
			public TrackCollectionDataItem CollectionItem;
			public MainWindowController Owner;

			public void LoadCollections(object state)
			{
				// Entered without a timeout, so a second loader blocks here until the first leaves
				// its finally block.
				Monitor.Enter(Owner.leftPanelLock);
				try {
					PanelRefresher Refresher = new PanelRefresher();
					Refresher.Parent = this;
					Refresher.Panel = Owner.dataSource.SelectedPage;
					Owner.fLeftPanelUpdating = true;

					bool IsRemoved = false;
					Refresher.SelectedItem = null;
					String[] ParsedArray = new String[0];
					StringBuilder ListStringBuilder = new StringBuilder();
					ListStringBuilder.Append(String.Concat(ResourceStrings.Lookup(18576), GlobalRes.GetString(ResourceStrings.Lookup(3251), null), ResourceStrings.Lookup(63186)));
					ListStringBuilder.Append(String.Concat(ResourceStrings.Lookup(18623), GlobalRes.GetString(ResourceStrings.Lookup(3365), null), ResourceStrings.Lookup(63213)));
					bool HasOthers = false;
					try {
						// If the setting is missing or not a string, the "as" cast yields null and
						// Split throws; the empty catch leaves ParsedArray empty, so no collection
						// is re-added.
						String[] SplitCollectionInfo = (Setting.Instance().Get(ResourceStrings.Lookup(18670)) as String).Split(new Char[] { '\n' });
						ParsedArray = SplitCollectionInfo;
					} catch {
					}

					// The dictionary must exist before CollectCollections runs, because that
					// method adds to it.
					Refresher.Collections = new Dictionary<String, TrackCollectionDataItem>();
					Owner.InvokeOnUiThread(new Action(Refresher.CollectCollections));

					foreach (String CollectionInfo in ParsedArray) {
						if (String.IsNullOrEmpty(CollectionInfo)) {
							continue;
						}

						// A fresh updater per line gives each queued ApplySelection its own
						// Collection.
						SelectionUpdater Updater = new SelectionUpdater();
						Updater.Context = Refresher;
						Updater.Parent = this;

						// Element 0 is the identity key and element 1 the value passed to the new
						// data item. The flags below are tests for marker strings anywhere in the
						// line, so their position does not matter.
						String[] ParsedElements = CollectionInfo.Split(new Char[] { '|' });
						var ParsedElementsList = ParsedElements.AsEnumerable<String>().ToList();
						ListStringBuilder.Append(CollectionInfo);

						bool IsDefaultCollection = ParsedElementsList.Contains(ResourceStrings.Lookup(63261));
						// Becomes true if any line carries the marker, which later triggers
						// OnMarkedCollectionsLoaded.
						HasOthers |= IsDefaultCollection;

						Updater.Collection = null;
						// Removing the reused item leaves only collections that the setting no
						// longer lists.
						if (Refresher.Collections.ContainsKey(ParsedElementsList[0])) {
							Updater.Collection = Refresher.Collections[ParsedElementsList[0]];
							Refresher.Collections.Remove(ParsedElementsList[0]);
						} else if (ParsedElementsList.Contains(ResourceStrings.Lookup(18807))) {
							TrackCollection NewTrackCollection = new TrackCollection(TrackCollectionType.GenreList, ParsedElementsList[0], "", true);
							NewTrackCollection.DisplayInCollectionsSearch = true;
							NewTrackCollection.HideControls = !ParsedElementsList.Contains(ResourceStrings.Lookup(14590));
							NewTrackCollection.HideDisplay = !ParsedElementsList.Contains(ResourceStrings.Lookup(63268));
							Updater.Collection = new TrackCollectionDataItem(ResourceStrings.Lookup(3162), ParsedElementsList[1],
												ResourceStrings.Lookup(3932), ResourceStrings.Lookup(4002), NewTrackCollection, IsDefaultCollection);
						} else {
							TrackCollection NewTrackCollection = new TrackCollection(TrackCollectionType.FolderList, ParsedElementsList[0], "", true);
							NewTrackCollection.DisplayInCollectionsSearch = true;
							NewTrackCollection.HideControls = !ParsedElementsList.Contains(ResourceStrings.Lookup(14590));
							NewTrackCollection.HideDisplay = !ParsedElementsList.Contains(ResourceStrings.Lookup(63268));
							Updater.Collection = new TrackCollectionDataItem(ResourceStrings.Lookup(3162), ParsedElementsList[1],
												ResourceStrings.Lookup(3932), ResourceStrings.Lookup(4002), NewTrackCollection, false);
						}

						Owner.InvokeOnUiThread(new Action(Updater.ApplySelection));
					}

					// Leftover items were taken off the panel and not re-added; IsRemoved records
					// whether the loader's own item is among them, which skips the content load
					// below.
					if (Refresher.Collections.Count > 0) {
						IsRemoved = Refresher.Collections.ContainsValue(CollectionItem);

						ItemHolder Holder = new ItemHolder();
						Holder.Context = Refresher;
						Holder.Owner = this;
						Action ClearAction = null;
						foreach (TrackCollectionDataItem OtherCollection in Refresher.Collections.Values) {
							Holder.Item = OtherCollection;
							// The delegate is bound once to the single Holder, so each invocation
							// reads whatever Item holds at that moment.
							if (ClearAction == null) {
								ClearAction = new Action(Holder.ClearSelectionIfMatches);
							}
							Owner.InvokeOnUiThread(ClearAction);
						}
					}

					Owner.InvokeOnUiThread(new Action(Refresher.RestoreSelection));

					// Only for premium accounts: the text built above (two header pieces plus each
					// non-empty line as read) is stored under another key. Locking the Setting
					// instance serializes the set-and-save with other code that locks it.
					if (UserSession.Current.AccountLevel == UserAccountLevel.Premium) {
						lock (Setting.Instance()) {
							Setting.Instance().Set(ResourceStrings.Lookup(3878), ListStringBuilder.ToString());
							Setting.Instance().Save();
						}
					}

					if (HasOthers) {
						if (!UserSession.Current.IsOnline) {
							MessageCenter.Instance.AddSystemMessage(GlobalRes.GetString(ResourceStrings.Lookup(29354), null), null, true);
						}
						Owner.OnMarkedCollectionsLoaded();
					}

					if (!IsRemoved) {
						TrackMatchClosure Matcher = new TrackMatchClosure();
						Matcher.Holder = Refresher;
						Matcher.Owner = this;
						TrackCollection NewCollection = CollectionItem.TrackCollection;
						Matcher.Query = null;
						// The previous active track is captured only for the active collection. If
						// there is no active track, GetTrackIdentity throws and Query stays null.
						bool IsActiveCollection = Owner.dataSource.ActiveTrackCollection == CollectionItem.TrackCollection;
						if (IsActiveCollection) {
							try {
								Matcher.Query = Owner.dataSource.Player.ActiveTrack.GetTrackIdentity();
							} catch {
							}
						}

						NewCollection.LoadContentsAsync();

						if (IsActiveCollection) {
							// Polls every 50 ms until a load attempt has finished, so the contents
							// can be searched.
							while (!NewCollection.LoadTried)
								Thread.Sleep(50);
							if (Matcher.Query != null) {
								// Matching is by identity, so the first loaded track with the
								// captured identity becomes the player's active track.
								Track Track = NewCollection.FirstOrDefault<Track>(Matcher.Matches);
								if (Track != null)
									Owner.dataSource.Player.ActiveTrack = Track;
							}
							Owner.InvokeOnUiThread(new Action(Owner.dataSource.UpdateCollectionControllers));
						}
					}
				} catch {
				} finally {
					// Runs on success or on any swallowed exception, so the flag is cleared, the
					// view refreshed and the lock released.
					Owner.fLeftPanelUpdating = false;
					Owner.InvokeOnUiThread(new Action(RefreshListView));
					Monitor.Exit(Owner.leftPanelLock);
				}
			}

			/// <summary>
			/// Refreshes the left panel's default collection view and clears any cursor override.
			/// </summary>
			private void RefreshListView()
			{
				((ListCollectionView)CollectionViewSource.GetDefaultView(Owner.dataSource.LeftPanelItems)).Refresh();
				Mouse.OverrideCursor = null;
			}

			private sealed class PanelRefresher
			{
				public CollectionLoader Parent;
				public UserControl Panel;
				public LeftPanelDataItem SelectedItem;
				public Dictionary<String, TrackCollectionDataItem> Collections;

				public void CollectCollections()
				{
					// Remembers the current selection and deselects it so RestoreSelection can
					// reapply it.
					if (Parent.Owner.LeftPanelMenu.SelectedItem != null) {
						SelectedItem = (LeftPanelDataItem)Parent.Owner.LeftPanelMenu.SelectedItem;
						SelectedItem.IsSelected = false;
					}

					// ToList copies the items first, because removing from a list while
					// enumerating it would throw. Two items with the same identity make Add throw
					// ArgumentException.
					foreach (LeftPanelDataItem Item in Parent.Owner.dataSource.LeftPanelItems.ToList()) {
						TrackCollectionDataItem CollectionItem = Item as TrackCollectionDataItem;
						if (CollectionItem != null && (CollectionItem.Category == ResourceStrings.Lookup(3162) || CollectionItem.Category == "AlbumTitle")) {
							Collections.Add(CollectionItem.TrackCollection.GetTrackCollectionIdentity(), CollectionItem);
							Parent.Owner.dataSource.LeftPanelItems.Remove(CollectionItem);
						}
					}
				}

				public void RestoreSelection()
				{
					// Clearing to -1 first makes the later selection count as a change; with
					// nothing remembered, the first entry is selected.
					Parent.Owner.LeftPanelMenu.SelectIndex(-1);
					if (SelectedItem == null) {
						Parent.Owner.LeftPanelMenu.SelectIndex(0);
						return;
					}
					SelectedItem.IsSelected = true;
					Parent.Owner.LeftPanelMenu.SelectedItem = SelectedItem;
					if (Parent.Owner.dataSource.SelectedPage != SelectedItem.Page)
						Parent.Owner.dataSource.SelectedPage = SelectedItem.Page;
				}
			}

			private sealed class SelectionUpdater
			{
				public PanelRefresher Context;
				public CollectionLoader Parent;
				public TrackCollectionDataItem Collection;

				public void ApplySelection()
				{
					// A collection on the page that was selected at the start replaces the
					// remembered selection.
					if (Collection.Page == Context.Panel) {
						Context.SelectedItem = Collection;
					}
					Collection.IsSelected = false;
					Parent.Owner.dataSource.LeftPanelItems.AddItem(Collection, false);
				}
			}

			private sealed partial class ItemHolder
			{
				public PanelRefresher Context;
				public CollectionLoader Owner;
				public TrackCollectionDataItem Item;
			}
		}
	}
}
