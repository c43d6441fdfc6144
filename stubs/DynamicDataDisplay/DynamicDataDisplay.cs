// Stand-in for the DynamicDataDisplay (D3) chart library, which cannot be had here.
// Only the members that CustomControls.SensorControls.Control4Var calls: a plotter that draws its
// line graphs plainly inside the visible rectangle its viewport restrictions give (no renderer is rebuilt).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>Children of a plotter: line graphs and navigation parts.</summary>
    public class PlotterChildren : List<object>
    {
        public int RemoveAll(Type type) { return RemoveAll(c => c.GetType() == type); }
    }

    /// <summary>A navigation part of the plotter (mouse, keyboard, axes); plain marker here.</summary>
    public class Navigation { }

    public class Viewport2D
    {
        /// <summary>
        /// AutoFitToView is stored but never read here. This stub always fits the visible rectangle
        /// to the data bounds, whatever the flag says, while D3 fits the view to the data only when
        /// the flag is set.
        /// </summary>
        public bool AutoFitToView { get; set; }
        public List<IViewportRestriction> Restrictions { get; } = new List<IViewportRestriction>();

        /// <summary>Visible rectangle: the data bounds, then every restriction in order.</summary>
        public Rect GetVisible(Rect dataBounds)
        {
            Rect visible = dataBounds;
            foreach (IViewportRestriction restriction in Restrictions)
                visible = restriction.Apply(visible, visible, this);
            return visible;
        }
    }

    public class LineGraph
    {
        private readonly IEnumerable<Point> m_points;
        public Pen LinePen { get; set; } = new Pen(Brushes.Black, 1);
        public LineGraph(IEnumerable<Point> points) { m_points = points; }
        public IEnumerable<Point> Points { get { return m_points; } }
    }

    public class ChartPlotter : Control
    {
        public PlotterChildren Children { get; } = new PlotterChildren();
        public Viewport2D Viewport { get; } = new Viewport2D();
        /// <summary>
        /// The navigation parts are empty markers here, so the mouse and keyboard neither pan nor
        /// zoom the chart, unlike D3, where these parts do both.
        /// </summary>
        public Navigation MouseNavigation { get; } = new Navigation();
        public Navigation KeyboardNavigation { get; } = new Navigation();
        public Navigation HorizontalAxisNavigation { get; } = new Navigation();
        public Navigation VerticalAxisNavigation { get; } = new Navigation();
        /// <summary>
        /// LegendVisible and the two axes are only stored. This stub draws no legend, axis or tick
        /// labels, unlike D3's plotter, which shows them.
        /// </summary>
        public bool LegendVisible { get; set; }
        public HorizontalDateTimeAxis HorizontalAxis { get; set; }
        public VerticalAxis VerticalAxis { get; set; }

        public ChartPlotter()
        {
            Children.Add(MouseNavigation);
            Children.Add(KeyboardNavigation);
            Children.Add(HorizontalAxisNavigation);
            Children.Add(VerticalAxisNavigation);
            // the line graphs read their points lazily: redraw when the points have changed
            m_timer.Tick += (s, e) => { if (PointsSignature() != m_drawnSignature) InvalidateVisual(); };
            Loaded += (s, e) => m_timer.Start();
            Unloaded += (s, e) => m_timer.Stop();
        }

        private readonly DispatcherTimer m_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        private string m_drawnSignature = "";

        /// <summary>Count and last point of every line graph.</summary>
        private string PointsSignature()
        {
            return string.Join(";", Children.OfType<LineGraph>().Select(g => g.Points.Count() + ":" + g.Points.LastOrDefault()));
        }

        protected override void OnRender(DrawingContext dc)
        {
            m_drawnSignature = PointsSignature();
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            List<LineGraph> graphs = Children.OfType<LineGraph>().ToList();
            List<Point> all = graphs.SelectMany(g => g.Points).ToList();
            if (all.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            Rect bounds = new Rect(new Point(all.Min(p => p.X), all.Min(p => p.Y)), new Point(all.Max(p => p.X), all.Max(p => p.Y)));
            Rect visible = Viewport.GetVisible(bounds);
            double w = visible.Width > 0 ? visible.Width : 1, h = visible.Height > 0 ? visible.Height : 1;
            foreach (LineGraph graph in graphs)
            {
                Point[] pts = graph.Points.Select(p => new Point((p.X - visible.X) / w * ActualWidth,
                    ActualHeight - (p.Y - visible.Y) / h * ActualHeight)).ToArray();
                for (int i = 1; i < pts.Length; i++)
                    dc.DrawLine(graph.LinePen, pts[i - 1], pts[i]);
            }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class HorizontalDateTimeAxis : FrameworkElement
    {
        /// <summary>A date as a chart coordinate: days since DateTime.MinValue.</summary>
        public double ConvertToDouble(DateTime date) { return date.Ticks / (double)TimeSpan.TicksPerDay; }
    }

    public class VerticalAxis : FrameworkElement { }
}

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    public interface IViewportRestriction
    {
        Rect Apply(Rect oldVisible, Rect newVisible, Viewport2D viewport);
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    /// <summary>Fixed-capacity ring buffer: Add past capacity drops the oldest; indexed from oldest to newest.</summary>
    public class RingArray<T> : IEnumerable<T>
    {
        private readonly T[] m_items;
        private int m_start;

        public RingArray(int capacity) { m_items = new T[capacity]; }

        public int Count { get; private set; }

        public void Add(T item)
        {
            if (Count < m_items.Length)
                m_items[(m_start + Count++) % m_items.Length] = item;
            else
            {
                m_items[m_start] = item;
                m_start = (m_start + 1) % m_items.Length;
            }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                return m_items[(m_start + index) % m_items.Length];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
