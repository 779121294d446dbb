/*
 * Models the left panel. Each item has a name, icon, group and a page created on first use.
 * TrackCollectionDataItem adds a track collection and a list view page that supports dragging
 * tracks out. LeftPanelItemCollection replaces an item with a matching collection identity and can
 * rewrite the stored collection setting, keeping one line per identity.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Sentinels;

namespace VelneTra.Model
{
    public class LeftPanelDataItem : BindableObject
    {
        /// <summary>
        /// This is shared by all items and is set whenever an item becomes selected. It is never
        /// cleared when that item is deselected.
        /// </summary>
        static LeftPanelDataItem current;
        bool m_selected;
        UserControl m_page;
        string m_name;

        public LeftPanelDataItem(string category, string name, string icon, string group)
        {
            Category = category;
            Name = name;
            Icon = icon;
            Group = group;
        }

        public string Category { get; set; }
        public string Icon { get; set; }
        public string Group { get; set; }
        public string Path { get; set; }

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                NotifyChange(nameof(Name));
            }
        }

        public UserControl Page
        {
            // The page is created on first access and then reused, so the same instance is shown
            // every time.
            get { return m_page ?? (m_page = CreatePage()); }
            set { m_page = value; }
        }

        public bool IsSelected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
                if (value) current = this;
                NotifyChange(nameof(IsSelected));
            }
        }

        public static LeftPanelDataItem GetCurrent()
        {
            return current;
        }

        protected virtual UserControl CreatePage()
        {
            return new UserControl { DataContext = this, Tag = Path, Content = new TextBlock { Text = Name } };
        }

        public void ClearSelectedTrackCollection()
        {
            // Only collection items have tracks, and other items iterate an empty sequence.
            foreach (Track t in (this as TrackCollectionDataItem)?.TrackCollection ?? Enumerable.Empty<Track>())
                t.IsSelected = false;
        }

        public void Drop(object payload, object extra)
        {
            // Only track payloads dropped on a collection item are added, and every other
            // combination is ignored.
            if (payload is DragPayload<Track> tracks && this is TrackCollectionDataItem item)
                item.TrackCollection.Add(tracks.Items);
        }
    }

    public sealed class TrackCollectionDataItem : LeftPanelDataItem
    {
        public TrackCollectionDataItem(string category, string name, string icon, string group, TrackCollection collection, bool isDefault)
            : base(category, name, icon, group)
        {
            TrackCollection = collection;
            IsDefault = isDefault;
            // Path is copied from the collection's location once, at construction.
            Path = collection.Location.Path;
        }

        public TrackCollection TrackCollection { get; set; }
        public bool IsDefault { get; set; }
        public object Id => TrackCollection.Url;

        /// <summary>
        /// It joins the identity, the name and optional looked-up markers with '|', leaving out the
        /// null ones. A collection that is not a genre list, not default and has both controls and
        /// display hidden gives just identity|name.
        /// </summary>
        public string StoredLine => string.Join("|", new[] { TrackCollection.GetTrackCollectionIdentity(), Name,
            TrackCollection.Type == TrackCollectionType.GenreList ? ResourceStrings.Lookup(18807) : null,
            TrackCollection.HideControls ? null : ResourceStrings.Lookup(14590), TrackCollection.HideDisplay ? null : ResourceStrings.Lookup(63268),
            IsDefault ? ResourceStrings.Lookup(63261) : null }.Where(f => f != null));

        protected override UserControl CreatePage()
        {
            // This lets the track list change on worker threads while it is bound, using the list
            // itself as the lock.
            BindingOperations.EnableCollectionSynchronization(TrackCollection.Tracks, TrackCollection.Tracks);
            ListView list = new ListView { ItemsSource = TrackCollection.Tracks, DisplayMemberPath = nameof(Track.Title), SelectionMode = SelectionMode.Extended,
                ItemContainerStyle = (Style)Application.Current.FindResource("TrackRow") };
            list.MouseMove += (s, e) =>
            {
                // A drag starts only with the left button down and at least one selected row, and
                // the payload holds a copy of the selection.
                if (e.LeftButton == MouseButtonState.Pressed && list.SelectedItems.Count > 0)
                    DragDrop.DoDragDrop(list, new DataObject(DataFormats.Serializable, new DragPayload<Track>(list, list.SelectedItems.Cast<Track>().ToList())), DragDropEffects.Copy | DragDropEffects.Move);
            };
            return new UserControl { DataContext = this, Tag = Path, Content = list };
        }
    }

    /// <summary>
    /// The left panel's items; the collections among them can be kept in the stored collection list.
    /// </summary>
    public sealed class LeftPanelItemCollection : ObservableCollection<LeftPanelDataItem>
    {
        public void AddItem(LeftPanelDataItem item, bool store)
        {
            TrackCollectionDataItem collection = item as TrackCollectionDataItem;
            string id = collection?.TrackCollection.GetTrackCollectionIdentity();
            // An existing collection item with the same identity is replaced at its position.
            // Otherwise the item is appended, unless it is already present.
            LeftPanelDataItem same = this.OfType<TrackCollectionDataItem>().FirstOrDefault(i => i != item && i.TrackCollection.GetTrackCollectionIdentity() == id);
            if (same != null)
                this[IndexOf(same)] = item;
            else if (!Contains(item))
                Add(item);
            // Only collection items added with store true change the setting.
            if (!store || collection == null)
                return;
            string key = ResourceStrings.Lookup(18670);
            // For example, stored lines "A|x" and "B|y" with id B leave ["A|x"], and then the new
            // line is appended, so each identity appears once. Empty lines are dropped.
            List<string> lines = ((Setting.Instance().Get(key) as string) ?? "").Split('\n').Where(l => l != "" && l.Split('|')[0] != id).ToList();
            lines.Add(collection.StoredLine);
            Setting.Instance().Set(key, string.Join("\n", lines));
            // The settings are saved straight away, so the stored list is persisted as soon as an
            // item is added.
            Setting.Instance().Save();
        }
    }
}
