using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace CustomControls.SensorControls
{
    /// <summary>
    /// This is the class for the implementation the IViewportRestrictions interface
    /// Viewport restrictions allow to limit the range of the viewport
    /// </summary>
    public class ViewportAxesRangeRestriction : IViewportRestriction
    {
        /// <summary>
        /// this is the MaxX value
        /// </summary>
        public double MaxX = 00;
        /// <summary>
        /// this is the MinX value
        /// </summary>
        public double MinX = 0;

        // this are the Value Limits
        public double MinY = 00.0;
        public double MaxY = 00;

        /// <summary>
        /// Ignores both the requested and the previous rectangle and always returns the fixed box,
        /// so panning and zooming have no effect. MinX = 0, MaxX = 10 gives X = 0, Width = 10. MaxX
        /// must not be below MinX, nor MaxY below MinY, since Rect throws on a negative size.
        /// </summary>
        public Rect Apply(Rect oldVisible, Rect newVisible, Viewport2D viewport)
        {
            newVisible.X = MinX;
            newVisible.Width = MaxX - MinX;
            newVisible.Y = MinY;
            newVisible.Height = MaxY - MinY;

            return newVisible;
        }

        private EventHandler changed;
        /// <summary>
        /// This event is raised when this restriction is changed
        /// </summary>
        public event EventHandler Changed
        {
            // Lock-free add: retries until no other thread changed the field between the read and
            // the swap, so no subscriber is lost.
            add
            {
                EventHandler newChanged;
                EventHandler oldChanged;
                do
                {
                    oldChanged = changed;
                    newChanged = (EventHandler)Delegate.Combine(oldChanged, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler>(
                    ref changed, newChanged, oldChanged) != oldChanged);
            }
            remove
            {
                EventHandler newChanged;
                EventHandler oldChanged;
                do
                {
                    oldChanged = changed;
                    newChanged = (EventHandler)Delegate.Remove(oldChanged, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler>(
                    ref changed, newChanged, oldChanged) != oldChanged);
            }
        }
    }
}
