using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using VelneTra;
using VelneTra.Model;

namespace Sentinels
{
    static class BooleanNegator { public static bool Invoke(bool b) => !b; }
    static class ConfigLoader { public static bool Invoke(IList list, object item) => list.Contains(item); }
    static class CountGetter { public static int Invoke(ICollection collection) => collection.Count; }
    static class CurrentUserProvider { public static Application Current() => Application.Current; }
    static class DefaultStamp { public static void Invoke(UserDataContext dataSource, bool value) => dataSource.SetOfflineMode(value); }
    static class DisposableReleaser { public static void Invoke(IDisposable disposable) => disposable.Dispose(); }
    static class EnumeratorAdvancer { public static bool Invoke(IEnumerator enumerator) => enumerator.MoveNext(); }
    static class EnumeratorCurrent { public static Track Invoke(IEnumerator<Track> enumerator) => enumerator.Current; }
    static class ItemAtGetter { public static object Invoke(ItemCollection items, int index) => items[index]; }
    static class ItemCountGetter { public static int Invoke(ItemCollection items) => items.Count; }
    static class ItemDataGetter { public static object Invoke(LeftPanelDataItem item) => item.Page; }
    static class ItemsGetter { public static ItemCollection Invoke(ListView listView) => listView.Items; }
    static class ListAdder { public static void Invoke(List<Track> list, Track track) => list.Add(track); }
    static class ListItemDataResolver { public static void Invoke(ListView listView) => listView.UpdateLayout(); }
    static class LoadTriedGetter { public static bool Invoke(TrackCollection collection) => collection.LoadTried; }
    static class Mantle { public static void Invoke(IList list, object item) => list.Remove(item); }
    static class MenuItemDataGetter { public static object Invoke(MenuItem item) => item.DataContext; }
    static class NavigateUriGetter { public static Uri Invoke(Hyperlink link) => link.NavigateUri; }
    static class NullMarker { public static string Invoke(MenuItem item) => item.Tag as string; }
    static class ObjectCastResolver { public static FrameworkElement Invoke(Application app) => app.MainWindow; }
    static class PanelEnumeratorCurrent { public static LeftPanelDataItem Invoke(IEnumerator<LeftPanelDataItem> enumerator) => enumerator.Current; }
    static class PanelEnumeratorFactory { public static IEnumerator<LeftPanelDataItem> Invoke(IEnumerable<LeftPanelDataItem> items) => items.GetEnumerator(); }
    static class PoolHolder { public static void Call(Cursor cursor) => Mouse.OverrideCursor = cursor; }
    static class PropertyReader { public static object Invoke(FrameworkElement element) => element.DataContext; }
    static class PropertyWriter { public static void Invoke(FrameworkElement element, object value) => element.DataContext = value; }
    static class Rampart { public static IList Invoke(UserDataContext dataSource) => dataSource.Pages; }
    static class RequestFieldSetter { public static void Invoke(DialogOwner request, string key, string value) => request[key] = value; }
    static class SelectedItemsGetter { public static IList Invoke(ListView listView) => listView.SelectedItems; }
    static class SentinelFifteen { public static Cursor Call() => Cursors.Wait; }
    static class SentinelThirteen { public static bool Invoke(List<Track> list, Track track) => list.Contains(track); }
    static class StringComparer { public static bool Call(string a, string b) => a == b; }
    static class StringContainsChecker { public static string Invoke(string s, string oldValue, string newValue) => s.Replace(oldValue, newValue); }
    static class StringEmptyChecker { public static bool Call(string s) => string.IsNullOrEmpty(s); }
    static class StringPrefixChecker { public static bool Invoke(string s, string prefix) => s.StartsWith(prefix); }
    static class ThreadSleeper { public static void Call(int milliseconds) => Thread.Sleep(milliseconds); }
    static class TrackCollectionIdGetter { public static string Invoke(LeftPanelDataItem item) => (item as TrackCollectionDataItem)?.TrackCollection._parentPlaylistClassID; }
    static class TrackCountGetter { public static int Invoke(List<Track> list) => list.Count; }
    static class TrackEnumeratorFactory { public static IEnumerator<Track> Invoke(TrackCollection collection) => collection.GetEnumerator(); }
    static class TrackListFactory { public static List<Track> Call() => new List<Track>(); }
    static class UriStringGetter { public static string Invoke(Uri uri) => uri.ToString(); }
    static class ConversionExceptions { public static Exception Create() => new NotSupportedException(); }

    static class ExceptionReporter
    {
        public static void ReportGetError(Exception ex, object instance) => Trace.TraceError("{0} get: {1}", instance.GetType().Name, ex);
        public static void ReportHandlerError(Exception ex, object instance, object value) => Trace.TraceError("{0} set {1}: {2}", instance.GetType().Name, value, ex);
        public static void TryLogException(Exception ex, object instance, object value, Type targetType, object parameter, CultureInfo culture) => Trace.TraceError("{0} {1} to {2}: {3}", instance.GetType().Name, value, targetType, ex);
    }

    public sealed class Args : EventArgs { }
    public sealed class OtherArgs : EventArgs { }
    public sealed class NotifyEventArgs : EventArgs { }
    public sealed class StateChangedEventArgs : EventArgs { }
}
