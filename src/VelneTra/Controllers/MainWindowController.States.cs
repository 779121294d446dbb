/*
 * Nested helpers of the main window controller. One reapplies a skin and refreshes the window's
 * bindings, one sends a request carrying the track collection's identity, one filters tracks
 * against an exclusion list, and one holds an owner and label for playlist commands.
 */
using System.Collections.Generic;
using System.Windows;
using VelneTra.Commands;
using VelneTra.Model;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Linq;
using System.Xml.Serialization;
using VelneTra.Views;
using System.Windows.Controls.DataVisualization.Charting;

using Track = VelneTra.Model.Track;
using Sentinels;


namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController : CommandSink
    {
        private sealed partial class ApplySkinState
        {
            public void ApplySkin()
            {
                object context = Application.Current.MainWindow.DataContext;
                App.SetSkin(Skin);
                // Clearing the DataContext and then restoring the saved object makes WPF
                // re-evaluate every binding, so elements pick up the new skin's resources.
                // Reassigning the same object alone would raise no change.
                Application.Current.MainWindow.DataContext = null;
                Application.Current.MainWindow.DataContext = context;
            }
        }

        private sealed class ExportTracksState
        {
            public TrackCollection Tracks;

            public void ExportTracks(object state)
            {
                // Any exception from building or sending the request is caught and discarded, so a
                // failed export never reaches the caller.
                try
                {
                    RequestFields request = new RequestFields();
                    request[ResourceStrings.Lookup(18846)] = Tracks.GetTrackCollectionIdentity();
                    RequestClient.GetInstance(false).Send(ResourceStrings.Lookup(63964), request, null);
                }
                catch
                {
                }
            }
        }

        private sealed class TrackFilterState
        {
            public List<Track> ExcludedTracks;

            public bool IsNotExcluded(Track track)
            {
                // ExcludedTracks must be set before this is called, or Contains throws.
                return !ExcludedTracks.Contains(track);
            }
        }

        private sealed partial class PlaylistCommandRunner
        {
            public MainWindowController Owner;
            public string Label;
        }
    }
}
