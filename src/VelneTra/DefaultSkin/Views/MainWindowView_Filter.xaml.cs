/*
 * Debounces typing in the filter box, then filters the shared playlist view by title, artist or
 * album. Each text change restarts a 250 ms timer. When the timer fires it stops, and the filter
 * is applied on the UI thread through the controller. Applying the filter clears every track's
 * selection and sets ItemFilter as the predicate on the playlist's default collection view. Escape
 * empties the text, which starts the same debounce and ends with every track shown.
 */
namespace VelneTra.DefaultSkin.Views
{
    public sealed partial class MainWindowView_Filter : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
    {
        private global::System.Timers.Timer filterTimer;
        public MainWindowView_Filter()
               : base()
        {
            this.InitializeComponent();
            this.filterTimer = new global::System.Timers.Timer();
            this.filterTimer.Interval = 250.000000;
            // Elapsed is raised on a thread-pool thread, so the handler must hand the work to the
            // UI thread.
            this.filterTimer.Elapsed += new global::System.Timers.ElapsedEventHandler(this.filterTimer_Elapsed);
        }
        private void OnTextBoxTextChanged(object sender, global::System.Windows.Controls.TextChangedEventArgs e)
        {
            // Stop then Start restarts the countdown, so the filter runs only after 250 ms with no
            // further edits.
            this.filterTimer.Stop();
            this.filterTimer.Start();
        }
        private void filterTimer_Elapsed(object sender, global::System.Timers.ElapsedEventArgs e)
        {
            // Elapsed repeats by default, so stopping here makes each burst of typing apply the
            // filter once.
            this.filterTimer.Stop();
            lock (this)
            {
                global::VelneTra.Controllers.MainWindowController controller = global::VelneTra.Controllers.MainWindowController.Instance;
                controller.InvokeOnUiThread(new global::System.Action(this.ApplyFilter));
            }
        }

        private bool ItemFilter(object item)
        {
            // Both sides are lowercased for a case-insensitive match. Empty or whitespace text
            // accepts every item.
            var filter = FilterText.Text.ToLower();
            if (global::System.String.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            var track = item as global::VelneTra.Model.Track;
            // LazyTrack items are hidden whenever a filter is active.
            if (track is global::VelneTra.Model.LazyTrack)
            {
                return false;
            }
            if ((track.Title.ToLower().Contains(filter) == false) &&
            (track.Artist.ToLower().Contains(filter) == false) &&
            (track.Album.ToLower().Contains(filter) == false))
            {
                return false;
            }
            return true;
        }

        protected override void OnKeyDown(global::System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == global::System.Windows.Input.Key.Escape)
            {
                this.FilterText.Text = "";
            }
        }

        private void ApplyFilter()
        {
            foreach (var item in global::VelneTra.Model.Player.Current.Playlist)
            {
                // This clears the selection on every playlist item, including items the new filter
                // will hide.
                item.IsSelected = false;
            }
            var cv = global::System.Windows.Data.CollectionViewSource.GetDefaultView(global::VelneTra.Model.Player.Current.Playlist);
            // Assigning Filter makes the view evaluate ItemFilter again for each item.
            cv.Filter = new global::System.Predicate<object>(this.ItemFilter);
        }
    }
}
