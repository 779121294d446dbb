/*
 * Turns one command label into an action of the owning main window controller. Execute normalizes
 * and logs the label, then first looks for an open page whose tag equals the label and selects it.
 * Failing that, a label with a certain resource prefix is split on colons, and its second segment
 * is looked up in a static table that gives a case number. The switch then opens playlists,
 * stations, items, web pages or search, or handles navigation, logout, settings and updates. A
 * label with any of four other prefixes is passed to the operating system to start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using VelneTra.Commands;
using VelneTra.Common;
using VelneTra.Model;
using Sentinels;

namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController : CommandSink
    {
        private sealed partial class PlaylistCommandRunner
        {
            /// <summary>
            /// Shared by every runner and built on the first prefixed command. It maps each command
            /// name to its switch case number, so the numbers added here must stay in step with the
            /// case labels. Dictionary.Add throws on a duplicate key, so two lookups that give the
            /// same text would stop the table from being built.
            /// </summary>
            private static Dictionary<string, int> commandIndex;

            /// <summary>
            /// Reads and rewrites Label as it goes. Every handled command returns early, so at most
            /// one action runs per call.
            /// </summary>
            public void Execute()
            {
                // Set only when the label carries the marker handled below. When set, selecting a
                // page also calls SetFirstControl(true, true), and the playlist, station, genre
                // and search cases record a history entry.
                bool updateControllerState = false;

                string url = null;
                string[] bits = null;
                string address = null;
                bool found = false;
                string displayName = null;
                int index = 0;

                // Normalization and logging are guarded so a failure in either cannot stop the
                // command. If Normalize throws, Label keeps its incoming value.
                try
                {
                    Label = CommandLabel.Normalize(Label);
                    Owner.dataSource.Log(ResourceStrings.Lookup(63993) + Label);
                }
                catch
                {
                }

                try
                {
                    if (Label.Contains(ResourceStrings.Lookup(13957)))
                    {
                        // The end check uses one resource string, but the trim removes as many
                        // characters as the contained marker has. The shortened label is what all
                        // later matching, history entries and page tags see.
                        if (Label.EndsWith(ResourceStrings.Lookup(64020)))
                        {
                            Label = Label.Substring(0, Label.Length - ResourceStrings.Lookup(13957).Length);
                            updateControllerState = true;
                        }
                    }

                    // Compares the string form of each page's Tag with the label and selects the
                    // first page that matches. Pages with no tag are skipped. Any exception in
                    // this block is swallowed, and control falls through to command parsing.
                    foreach (UserControl uc in Owner.dataSource.Pages)
                    {
                        if (uc.Tag != null)
                        {
                            if (uc.Tag.ToString() == Label)
                            {
                                Owner.dataSource.SelectedPage = uc;
                                if (updateControllerState)
                                {
                                    Owner.SetFirstControl(true, true);
                                }
                                return;
                            }
                        }
                    }
                }
                catch
                {
                }

                if (Label.StartsWith(ResourceStrings.Lookup(7139)))
                {
                    // An exact match is replaced with another prefix plus the current user's id.
                    // The new label then goes through the rest of the parsing like any other.
                    if (Label == ResourceStrings.Lookup(64047))
                    {
                        Label = ResourceStrings.Lookup(21810) + Owner.dataSource.CurrentUser.Id;
                    }
                    // Builds a URL from the base URL, the user's login and the label with one
                    // resource string removed, and launches it. No return follows, so the label is
                    // still split and dispatched below.
                    if (Label.Contains(ResourceStrings.Lookup(60740)))
                    {
                        Label = Label.Replace(ResourceStrings.Lookup(64074), "");
                        url = string.Concat(ServerSettings.BaseUrl, UserDataContext.Instance.CurrentUser.Login, Label);
                        VelneTra.Commands.ProcessLauncher.Start(url, null, false, true);
                    }

                    // For a label with segments A:B:C, bits is {A, B, C}. B picks the command and
                    // C is its argument. Segments after the third are used only by the search
                    // case.
                    bits = Label.Split(new char[] { ':' });
                    string name = bits[1];
                    if (name == null)
                    {
                        return;
                    }

                    if (commandIndex == null)
                    {
                        // The capacity of 24 matches the 24 entries, numbered 0 to 23, that are
                        // added.
                        Dictionary<string, int> ht = new Dictionary<string, int>(24);
                        ht.Add(ResourceStrings.Lookup(59767), 0);
                        ht.Add(ResourceStrings.Lookup(17526), 1);
                        ht.Add(ResourceStrings.Lookup(59790), 2);
                        ht.Add(ResourceStrings.Lookup(17541), 3);
                        ht.Add(ResourceStrings.Lookup(17550), 4);
                        ht.Add(ResourceStrings.Lookup(64099), 5);
                        ht.Add(ResourceStrings.Lookup(18149), 6);
                        ht.Add(ResourceStrings.Lookup(18158), 7);
                        ht.Add(ResourceStrings.Lookup(24069), 8);
                        ht.Add(ResourceStrings.Lookup(18113), 9);
                        ht.Add(ResourceStrings.Lookup(18122), 10);
                        ht.Add(ResourceStrings.Lookup(18102), 11);
                        ht.Add(ResourceStrings.Lookup(18140), 12);
                        ht.Add(ResourceStrings.Lookup(18131), 13);
                        ht.Add(ResourceStrings.Lookup(3162), 14);
                        ht.Add(ResourceStrings.Lookup(64112), 15);
                        ht.Add(ResourceStrings.Lookup(64123), 16);
                        ht.Add(ResourceStrings.Lookup(64132), 17);
                        ht.Add(ResourceStrings.Lookup(5513), 18);
                        ht.Add(ResourceStrings.Lookup(64145), 19);
                        ht.Add(ResourceStrings.Lookup(64158), 20);
                        ht.Add(ResourceStrings.Lookup(18167), 21);
                        ht.Add(ResourceStrings.Lookup(64173), 22);
                        ht.Add(ResourceStrings.Lookup(64196), 23);
                        commandIndex = ht;
                    }
                    // An unknown command name ends the call here. It does not reach the
                    // operating-system launch at the end.
                    if (!commandIndex.TryGetValue(name, out index))
                    {
                        return;
                    }

                    switch (index)
                    {
                        // Cases 0 to 3 share one shape. Each needs the window to be loaded, passes
                        // a non-empty third segment as both name arguments, and adds a history
                        // entry that replays ShowLastPage when the flag is set. Case 0 clamps to a
                        // playlist. Cases 1 and 2 differ only in the false or true third argument
                        // to OpenPlaylistByName. Case 3 opens a station.
                        case 0:
                            if (!Owner.WindowLoaded()) { return; }
                            if (bits.Length > 2)
                            {
                                if (!string.IsNullOrEmpty(bits[2]))
                                {
                                    Owner.ClampToPlaylistByName(bits[2], bits[2]);
                                }
                            }
                            if (updateControllerState)
                            {
                                Owner.AddToHistory(ResourceStrings.Lookup(53483), new CommandEventHandler(Owner.ShowLastPage), Label);
                            }
                            return;
                        case 1:
                            if (!Owner.WindowLoaded()) { return; }
                            if (bits.Length > 2)
                            {
                                if (!string.IsNullOrEmpty(bits[2]))
                                {
                                    Owner.OpenPlaylistByName(bits[2], bits[2], false);
                                }
                            }
                            if (updateControllerState)
                            {
                                Owner.AddToHistory(ResourceStrings.Lookup(53483), new CommandEventHandler(Owner.ShowLastPage), Label);
                            }
                            return;
                        case 2:
                            if (!Owner.WindowLoaded()) { return; }
                            if (bits.Length > 2)
                            {
                                if (!string.IsNullOrEmpty(bits[2]))
                                {
                                    Owner.OpenPlaylistByName(bits[2], bits[2], true);
                                }
                            }
                            if (updateControllerState)
                            {
                                Owner.AddToHistory(ResourceStrings.Lookup(53483), new CommandEventHandler(Owner.ShowLastPage), Label);
                            }
                            return;
                        case 3:
                            if (!Owner.WindowLoaded()) { return; }
                            if (bits.Length > 2)
                            {
                                if (!string.IsNullOrEmpty(bits[2]))
                                {
                                    Owner.OpenStationByName(bits[2], bits[2]);
                                }
                            }
                            if (updateControllerState)
                            {
                                Owner.AddToHistory(ResourceStrings.Lookup(53483), new CommandEventHandler(Owner.ShowLastPage), Label);
                            }
                            return;
                        // Unlike the cases above, this one passes the third segment even when it
                        // is empty, and never records history.
                        case 4:
                            if (!Owner.WindowLoaded()) { return; }
                            if (bits.Length > 2)
                            {
                                Owner.OpenItemById(bits[2]);
                            }
                            return;
                        case 5:
                            if (!Owner.WindowLoaded()) { return; }
                            // Strips one resource string from the whole label. It then adds the
                            // first of two accepted prefixes unless the address already starts
                            // with one of them. ShowDialog keeps this call waiting until the
                            // window is closed.
                            address = Label.Replace(ResourceStrings.Lookup(64213), "");
                            if (!address.StartsWith(ResourceStrings.Lookup(35573)))
                            {
                                if (!address.StartsWith(ResourceStrings.Lookup(37844)))
                                {
                                    address = ResourceStrings.Lookup(35573) + address;
                                }
                            }
                            new WebPageWindow(address).ShowDialog();
                            return;
                        case 6:
                            Owner.ShowHelpPages();
                            return;
                        case 7:
                        case 8:
                            Owner.ShowServiceInformation();
                            return;
                        case 9:
                            Owner.SetFirstControl(false, false);
                            return;
                        // Logout goes ahead only if CanLogout allows it. CurrentUser is cleared
                        // after OnLogout has run.
                        case 10:
                            if (!Owner.CanLogout(null))
                            {
                                return;
                            }
                            Owner.OnLogout(null);
                            Owner.dataSource.CurrentUser = null;
                            return;
                        case 11:
                            if (!Owner.CanNavigateBack())
                            {
                                return;
                            }
                            Owner.NavigateBack();
                            return;
                        case 12:
                            if (!Owner.CanNavigateForward())
                            {
                                return;
                            }
                            Owner.NavigateForward();
                            return;
                        case 13:
                            if (!Owner.CanRefreshPage())
                            {
                                return;
                            }
                            Owner.RefreshPage();
                            return;
                        // Opens a genre-list collection. It needs a non-empty third segment. path
                        // joins the first three segments with a resource separator, so {A, B, C,
                        // D} gives A, sep, B, sep, C.
                        case 14:
                            if (bits.Length <= 2 || string.IsNullOrEmpty(bits[2]))
                            {
                                return;
                            }
                            found = false;
                            string path = string.Join(ResourceStrings.Lookup(2835), bits, 0, 3);
                            // Scans the track collections in the left panel. The first one found
                            // on a local device hands the label back to ProcessCommand and ends
                            // this call, whether or not it matches. Otherwise the first collection
                            // whose location path equals path, or whose parent class id equals the
                            // third segment, is selected.
                            foreach (LeftPanelDataItem lpdi in Owner.dataSource.LeftPanelItems)
                            {
                                if (lpdi is TrackCollectionDataItem)
                                {
                                    TrackCollection tracks = (lpdi as TrackCollectionDataItem).TrackCollection;
                                    if (tracks != null)
                                    {
                                        if (tracks.Device.IsLocal)
                                        {
                                            Owner.ProcessCommand(Label, false);
                                            return;
                                        }
                                        if (path == tracks.Location.Path || bits[2] == tracks._parentPlaylistClassID)
                                        {
                                            Owner.dataSource.SelectedPage = lpdi.Page;
                                            found = true;
                                            if (updateControllerState)
                                            {
                                                Owner.SetFirstControl(true, true);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            if (found)
                            {
                                return;
                            }
                            // No existing collection matched. The display name comes from global
                            // resources when path starts with a certain prefix, with one key for
                            // an exact match and another for anything else. For every other path
                            // it comes from a server request that sends path as a field.
                            if (!Owner.WindowLoaded()) { return; }
                            displayName = "";
                            if (path.StartsWith(ResourceStrings.Lookup(59181)))
                            {
                                if (path == ResourceStrings.Lookup(59224))
                                {
                                    displayName = GlobalRes.GetString(ResourceStrings.Lookup(3251), null);
                                }
                                else
                                {
                                    displayName = GlobalRes.GetString(ResourceStrings.Lookup(3365), null);
                                }
                            }
                            else
                            {
                                RequestFields ht = new RequestFields();
                                ht.Add(ResourceStrings.Lookup(5811), path);
                                displayName = RequestClient.GetInstance(false).Send(ResourceStrings.Lookup(59305), ht, null);
                            }
                            // The new collection is keyed by the third segment and allows
                            // metadata. Its page is tagged with the label, the same value the
                            // page-matching loop at the top compares against.
                            TrackCollection tc = new TrackCollection(TrackCollectionType.GenreList, bits[2], "", true);
                            tc.SetAllowMetaData(true);

                            TrackCollectionDataItem item = new TrackCollectionDataItem(ResourceStrings.Lookup(3162), displayName, ResourceStrings.Lookup(3959), null, tc, false);
                            item.Page.Tag = Label;
                            Owner.dataSource.SelectedPage = item.Page;
                            if (updateControllerState)
                            {
                                Owner.AddToHistory(ResourceStrings.Lookup(53483), new CommandEventHandler(Owner.ShowLastPage), Label);
                            }
                            return;
                        case 15:
                        case 16:
                        case 17:
                            // Selects the left-panel item whose Path is the prefix followed by the
                            // command name. If none matches, nothing happens.
                            foreach (LeftPanelDataItem lpdi in Owner.dataSource.LeftPanelItems)
                            {
                                if (lpdi.Path == ResourceStrings.Lookup(7139) + bits[1])
                                {
                                    Owner.dataSource.SelectedPage = lpdi.Page;
                                    break;
                                }
                            }
                            return;
                        case 18:
                            if (!Owner.WindowLoaded()) { return; }
                            if (bits.Length > 2)
                            {
                                if (!string.IsNullOrEmpty(bits[2]))
                                {
                                    // Joins every segment from the third onward with the resource
                                    // separator. A search argument that was split further by its
                                    // own colons is rebuilt into one string, so {A, B, x, y}
                                    // searches for x, sep, y.
                                    Owner.SearchFor(string.Join(ResourceStrings.Lookup(2835), bits, 2, bits.Length - 2));
                                }
                            }
                            if (updateControllerState)
                            {
                                Owner.AddToHistory(ResourceStrings.Lookup(53483), new CommandEventHandler(Owner.ShowLastPage), Label);
                            }
                            return;
                        case 19:
                            Owner.ShowSettings();
                            return;
                        case 20:
                            Owner.ShowAbout();
                            return;
                        case 21:
                            // Hands CheckForUpdates to BackgroundThread.Run with 0 as its first
                            // argument.
                            BackgroundThread.Run(0, new ThreadStart(Owner.CheckForUpdates));
                            return;
                        case 22:
                        case 23:
                            // The as-cast gives null when the resource is not a UserControl. That
                            // null is then set as the selected page. This case writes through
                            // UserDataContext.Instance rather than Owner.dataSource.
                            UserControl page = Application.Current.FindResource(ResourceStrings.Lookup(64246)) as UserControl;
                            UserDataContext.Instance.SelectedPage = page;
                            return;
                    }
                }

                // Reached only for labels without the command prefix, because every path inside
                // the prefixed block returns. A failure to start is logged with the label and the
                // full exception text.
                if (Label.StartsWith(ResourceStrings.Lookup(35573)) || Label.StartsWith(ResourceStrings.Lookup(37844)) || Label.StartsWith(ResourceStrings.Lookup(64279)) || Label.StartsWith(ResourceStrings.Lookup(64294)))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo(Label));
                    }
                    catch (Exception e)
                    {
                        Owner.dataSource.Log(ResourceStrings.Lookup(64307) + Label + ResourceStrings.Lookup(788) + e.ToString());
                    }
                }
            }
        }
    }
}
