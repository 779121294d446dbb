/*
 * Defines the app's routed UI commands as static fields, each with a display text, its own field
 * name and optional key gestures, and all owned by the Commands type. Two helpers sit beside them.
 * One turns a command label into plain text by trimming and percent-decoding it. The other starts
 * a process from a path or address and can wait for it to end.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace VelneTra.Commands
{
    public static class Commands
    {
        public static readonly RoutedUICommand HideMessageCommand = Create("Hide message", nameof(HideMessageCommand));
        /// <summary>
        /// Gestures passed to Create become the command's input gestures, which gives Ctrl+N here,
        /// Alt+F4 on exit and F2 on rename without separate key bindings.
        /// </summary>
        public static readonly RoutedUICommand NewPlaylistCommand = Create("New playlist", nameof(NewPlaylistCommand), new KeyGesture(Key.N, ModifierKeys.Control));
        public static readonly RoutedUICommand NewSharedPlaylistCommand = Create("New shared playlist", nameof(NewSharedPlaylistCommand));
        public static readonly RoutedUICommand ExitCommand = Create("Exit", nameof(ExitCommand), new KeyGesture(Key.F4, ModifierKeys.Alt));
        public static readonly RoutedUICommand LogoutCommand = Create("Sign out", nameof(LogoutCommand));
        public static readonly RoutedUICommand RenameCommand = Create("Rename", nameof(RenameCommand), new KeyGesture(Key.F2));
        public static readonly RoutedUICommand OpenHyperlinkCommand = Create("Open link", nameof(OpenHyperlinkCommand));
        public static readonly RoutedUICommand AddPlaylistCommand = Create("Add collection", nameof(AddPlaylistCommand));
        public static readonly RoutedUICommand FacebookCommand = Create("Open friend profile", nameof(FacebookCommand));
        public static readonly RoutedUICommand MoreLikeThisCommand = Create("More like this", nameof(MoreLikeThisCommand));
        public static readonly RoutedUICommand RandomAlbumCommand = Create("Random album", nameof(RandomAlbumCommand));
        public static readonly RoutedUICommand GetURICommand = Create("Copy VelneTra link", nameof(GetURICommand));
        public static readonly RoutedUICommand GetHttpLinkCommand = Create("Copy web link", nameof(GetHttpLinkCommand));
        public static readonly RoutedUICommand OpenHttpLinkCommand = Create("Open web link", nameof(OpenHttpLinkCommand));
        public static readonly RoutedUICommand AddToPlaylistCommand = Create("Add to playlist", nameof(AddToPlaylistCommand));
        public static readonly RoutedUICommand PreferencesCommand = Create("Preferences", nameof(PreferencesCommand));
        public static readonly RoutedUICommand AddFavouritesCommand = Create("Add to favourites", nameof(AddFavouritesCommand));
        public static readonly RoutedUICommand SendMessageCommand = Create("Send message", nameof(SendMessageCommand));
        public static readonly RoutedUICommand MarkAsReadCommand = Create("Mark as read", nameof(MarkAsReadCommand));
        public static readonly RoutedUICommand MarkAsUnreadCommand = Create("Mark as unread", nameof(MarkAsUnreadCommand));
        public static readonly RoutedUICommand SendURICommand = Create("Open VelneTra link", nameof(SendURICommand));

        static RoutedUICommand Create(string text, string name, params InputGesture[] gestures)
        {
            // The name argument is the field name taken through nameof, so renaming a field also
            // renames its command.
            return new RoutedUICommand(text, name, typeof(Commands), new InputGestureCollection(gestures));
        }
    }

    /// <summary>
    /// Normalises a command label before it is run.
    /// </summary>
    public static class CommandLabel
    {
        public static string Normalize(string value)
        {
            // Trimming runs before decoding, so " a%20b " becomes "a b" while "%20a" keeps its
            // decoded leading space. A null value throws.
            return Uri.UnescapeDataString(value.Trim());
        }
    }

    public static class ProcessLauncher
    {
        public static object Start(string url, object arguments, bool waitForExit, bool useShellExecute)
        {
            // An arguments object that is not a string is ignored, and empty argument text is used
            // in its place.
            Process process = Process.Start(new ProcessStartInfo(url) { UseShellExecute = useShellExecute, Arguments = arguments as string ?? "" });
            // Process.Start returns null when no new process is started, so the wait is skipped
            // and null is returned.
            if (waitForExit) process?.WaitForExit();
            return process;
        }
    }
}
