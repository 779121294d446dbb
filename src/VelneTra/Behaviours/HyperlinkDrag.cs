/*
 * Lets the user drag a Hyperlink whose Tag text matches one of three resource strings, handing
 * that Tag as a one-item list to WPF drag-and-drop. Class-level handlers on Hyperlink share one
 * static start point: left button down records it, button up clears it to NaN, and mouse move
 * compares against it to start the drag once the system drag threshold is passed. A static flag
 * stops a second drag from starting while DoDragDrop is running.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

using Sentinels;

namespace VelneTra.Behaviours
{
    /// <summary>
    /// Class to make hyperlinks draggable.
    /// </summary>
    public sealed class HyperlinkDrag
    {
        /// <summary>
        /// Attached property for the hyperlink target
        /// </summary>
        public static readonly DependencyProperty IsDraggableProperty =
            DependencyProperty.RegisterAttached(
                "IsDraggable",
                typeof(bool),
                typeof(HyperlinkDrag),
                new UIPropertyMetadata(true)
            );

        /// <summary>
        /// Accesors for this attached property
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Hyperlink))]
        public static bool GetIsDraggable(Hyperlink target)
        {
            return (bool)target.GetValue(IsDraggableProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Hyperlink))]
        private static void SetIsDraggable(Hyperlink target, bool value)
        {
            target.SetValue(IsDraggableProperty, value);
        }

        /// <summary>
        /// Set only while the blocking DoDragDrop call runs, so mouse moves raised during the drag
        /// return early instead of starting another.
        /// </summary>
        private static bool _isDragging = false;
        /// <summary>
        /// Handlers are registered with handledEventsToo set to true, so they still run when the
        /// Hyperlink has already marked the mouse events handled. As a static constructor, this
        /// runs once, when the type is first used.
        /// </summary>
        static HyperlinkDrag()
        {
            // moved mouse
            EventManager.RegisterClassHandler(
                typeof(Hyperlink),
                UIElement.PreviewMouseMoveEvent,
                new MouseEventHandler(OnMouseMoved),
                true);

            // button down
            EventManager.RegisterClassHandler(
                typeof(Hyperlink),
                UIElement.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnMouseDown),
                true);

            // button up
            EventManager.RegisterClassHandler(
                typeof(Hyperlink),
                UIElement.PreviewMouseLeftButtonUpEvent,
                new MouseButtonEventHandler(OnMouseUp),
                true);
        }

        /// <summary>
        /// NaN means no press is recorded. Any difference with NaN is NaN, and NaN compares false
        /// with the thresholds, so no drag starts until OnMouseDown stores a real point.
        /// </summary>
        static Point _startPoint = new Point(double.NaN, double.NaN);

        /// <summary>
        /// Called when the mouse has been moved.
        /// </summary>
        public static void OnMouseMoved(object sender, MouseEventArgs e)
        {
            if (_isDragging == true)
                return; // a drag is already in progress

            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink == null || !GetIsDraggable(hyperlink))
                return;

            // Only hyperlinks whose Tag text contains the first resource string or starts with
            // either of the other two can be dragged.
            if (hyperlink.Tag != null && (hyperlink.Tag.ToString().Contains(ResourceStrings.Lookup(7139)) || hyperlink.Tag.ToString().StartsWith(ResourceStrings.Lookup(35573)) || hyperlink.Tag.ToString().StartsWith(ResourceStrings.Lookup(37844))))
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Taken relative to the same reference as OnMouseDown, so the two points can
                    // be subtracted.
                    Point point = e.GetPosition(null);
                    Vector diff = _startPoint - point;

                    // Example: press at (10,10), move to (15,10) with a horizontal minimum of 4
                    // gives a difference of -5, and 5 > 4 starts the drag; a 3-pixel move does
                    // not.
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        const string format = "UrlText";

                        List<string> links = new List<string>();
                        links.Add(hyperlink.Tag.ToString());
                        // The payload holds the hyperlink as source and the list as data under
                        // this custom format name, which a drop target must request by that name.
                        DataObject dataObject = new DataObject(format,
                            new DragPayload<string>(hyperlink, links));

                        _isDragging = true; // initiate the drag-and-drop operation
                        try
                        {
                            DragDrop.DoDragDrop(
                                hyperlink, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
                        }

                        catch (Exception)
                        {
                        }
                        // The reset runs whether the drag completed or threw, so the next drag
                        // needs a fresh button press.
                        _startPoint.X = double.NaN;
                        _startPoint.Y = double.NaN;
                        _isDragging = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the mouse if button down.
        /// </summary>
        public static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Called when the mouse if button up.
        /// </summary>
        public static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the point keeps moves after release from starting a drag.
            _startPoint.X = double.NaN;
            _startPoint.Y = double.NaN;
        }
    }

}
