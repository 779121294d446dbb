/*
 * Small process-wide helpers. Run runs work once after a delay in seconds on a timer thread, and
 * logs and swallows any exception from it. Also here are a registry holding one controller object,
 * the skin chosen from settings, the payload carried by drag and drop, and a walk up the element
 * tree to the nearest ancestor of a given type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using VelneTra.Model;

namespace VelneTra
{
    /// <summary>
    /// Runs work in the background after a delay in seconds.
    /// </summary>
    public static class BackgroundThread
    {
        static List<Timer> timers;

        public static void Initialize()
        {
            // Idempotent; Run calls it too, so a separate call is optional.
            if (timers == null)
                timers = new List<Timer>();
        }

        public static void Run(int delay, ThreadStart work)
        {
            Initialize();
            Timer timer = null;
            // Timer(callback) does not start the timer, so it cannot fire before it is assigned
            // and listed. The static list keeps a reference until it fires, so the timer is not
            // garbage-collected before then.
            timer = new Timer(o =>
            {
                lock (timers) timers.Remove(timer);
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // Failures are logged with the delegate's method name and not rethrown, since
                    // an exception escaping a timer callback would end the process.
                    UserDataContext.Instance.Log(work.Method.Name + ": " + e.Message);
                }
            });
            lock (timers) timers.Add(timer);
            // The delay is in seconds, and Infinite makes it fire once: 5 gives one run after 5000
            // ms, and 0 runs as soon as possible.
            timer.Change(delay * 1000, Timeout.Infinite);
        }
    }

    public static class ThreadTiming
    {
        public const int WebAccessDelay = 5;
    }

    public static class ControllerRegistry
    {
        public static object Controller { get; private set; }

        public static void Register(object controller)
        {
            // Each call replaces the previous controller.
            Controller = controller;
        }
    }

    public static class SkinManager
    {
        public static void Initialize()
        {
            // Falls back to "DefaultSkin" when no skin has been saved.
            App.SetSkin(Setting.Instance().Get("Skin") ?? "DefaultSkin");
        }
    }

    /// <summary>
    /// Items dragged from one control to another.
    /// </summary>
    public sealed class DragPayload<T>
    {
        public DragPayload(object source, List<T> items)
        {
            Source = source;
            // The list is stored as given, so later changes to it show in the payload.
            Items = items;
        }

        public object Source { get; }
        public List<T> Items { get; }
    }

    public static class VisualAncestorFinder
    {
        public static T FindAncestor<T>(DependencyObject start, bool includeSelf) where T : DependencyObject
        {
            // With includeSelf false, the walk starts at the parent, so start itself is never
            // returned.
            DependencyObject d = includeSelf ? start : Parent(start);
            while (d != null && !(d is T))
                d = Parent(d);
            // Returns null when no ancestor of type T exists.
            return d as T;
        }

        static DependencyObject Parent(DependencyObject d)
        {
            // Visuals use the visual tree, and other objects such as content elements use the
            // logical tree.
            return d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
        }
    }
}
