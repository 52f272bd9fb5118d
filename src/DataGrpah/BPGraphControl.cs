using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace BPA.DataGrpah
{
    /// <summary>
    /// The chart on the chart tab, drawn with plain WPF shapes on a Canvas. It plots SYS, DIA and
    /// pulse of every FinancialData in ItemsSource against its Date. When the DataContext is a
    /// BPGraphViewModel, the X axis runs from the start of HorizontalAxis_Origin's day to the end
    /// of HorizontalAxis_End's day and Sys_Threshold / Dia_Threshold are drawn as dashed lines.
    /// It draws again when ItemsSource (or its contents), the view model's properties or its size
    /// change; with no data it shows the empty axes, grid, thresholds and legend.
    /// </summary>
    public class BPGraphControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(IEnumerable),
                typeof(BPGraphControl),
                new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// The readings to draw. Items that are not FinancialData are ignored; null draws no series.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        // Space around the plot area for the Y labels (left), legend (top) and date labels (bottom).
        private const double LeftMargin = 48;
        private const double RightMargin = 16;
        private const double TopMargin = 32;
        private const double BottomMargin = 36;
        private const double DateLabelWidth = 90;
        private const double FontSizeSmall = 11;

        private static readonly Brush SysBrush = Brushes.Crimson;
        private static readonly Brush DiaBrush = Brushes.RoyalBlue;
        private static readonly Brush PulseBrush = Brushes.ForestGreen;
        private static readonly Brush AxisBrush = Brushes.Black;
        private static readonly Brush GridBrush = Brushes.Gainsboro;
        private static readonly Brush LabelBrush = Brushes.DimGray;

        private readonly Canvas canvas;
        private BPGraphViewModel viewModel;
        private INotifyCollectionChanged observedCollection;
        private bool redrawPending;

        public BPGraphControl()
        {
            canvas = new Canvas();
            canvas.Background = Brushes.White;
            canvas.ClipToBounds = true;
            canvas.SnapsToDevicePixels = true;
            Content = canvas;

            canvas.SizeChanged += OnCanvasSizeChanged;
            DataContextChanged += OnDataContextChanged;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BPGraphControl control = (BPGraphControl)d;

            if (control.observedCollection != null)
            {
                control.observedCollection.CollectionChanged -= control.OnItemsCollectionChanged;
                control.observedCollection = null;
            }

            INotifyCollectionChanged newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += control.OnItemsCollectionChanged;
                control.observedCollection = newCollection;
            }

            control.ScheduleRedraw();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ScheduleRedraw();
        }

        /// <summary>
        /// Follows the view model Window1 sets as DataContext, so that changes to the axis range
        /// and the thresholds redraw the chart.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            viewModel = e.NewValue as BPGraphViewModel;

            if (viewModel != null)
            {
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }

            ScheduleRedraw();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ScheduleRedraw();
        }

        private void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScheduleRedraw();
        }

        /// <summary>
        /// Window1 sets Data, HorizontalAxis_Origin and HorizontalAxis_End one after another;
        /// queuing a single redraw draws once with all of them in place.
        /// </summary>
        private void ScheduleRedraw()
        {
            if (redrawPending)
            {
                return;
            }

            redrawPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                redrawPending = false;
                Redraw();
            }));
        }

        private void Redraw()
        {
            canvas.Children.Clear();

            double width = canvas.ActualWidth;
            double height = canvas.ActualHeight;
            double plotLeft = LeftMargin;
            double plotTop = TopMargin;
            double plotRight = width - RightMargin;
            double plotBottom = height - BottomMargin;
            double plotWidth = plotRight - plotLeft;
            double plotHeight = plotBottom - plotTop;

            // Not laid out yet (e.g. the tab is not shown); SizeChanged draws it later.
            if (plotWidth < 20 || plotHeight < 20)
            {
                return;
            }

            List<FinancialData> readings = new List<FinancialData>();
            if (ItemsSource != null)
            {
                readings = ItemsSource.OfType<FinancialData>().OrderBy(r => r.Date).ToList();
            }

            int sysThreshold = viewModel != null ? viewModel.Sys_Threshold : 0;
            int diaThreshold = viewModel != null ? viewModel.Dia_Threshold : 0;

            // X range: whole days, from the start of the origin day to the end of the end day.
            DateTime start;
            DateTime end;
            if (viewModel != null)
            {
                start = viewModel.HorizontalAxis_Origin.Date;
                end = viewModel.HorizontalAxis_End.Date.AddDays(1);
            }
            else if (readings.Count > 0)
            {
                start = readings[0].Date.Date;
                end = readings[readings.Count - 1].Date.Date.AddDays(1);
            }
            else
            {
                start = DateTime.Today;
                end = start.AddDays(1);
            }

            if (end <= start)
            {
                end = start.AddDays(1);
            }

            // Window1 takes the range from the first and last reading, so every reading lies in
            // it; should one not, the range widens to whole days around it rather than losing it.
            if (readings.Count > 0)
            {
                if (readings[0].Date < start)
                {
                    start = readings[0].Date.Date;
                }

                if (readings[readings.Count - 1].Date >= end)
                {
                    end = readings[readings.Count - 1].Date.Date.AddDays(1);
                }
            }

            // Y range: at least 40-200 (mmHg and bpm share the axis), widened in steps of 20 to
            // take in every value and both thresholds.
            double low = 40;
            double high = 200;
            foreach (FinancialData r in readings)
            {
                low = Math.Min(low, Math.Min(r.Sys, Math.Min(r.Dia, r.Pulse)));
                high = Math.Max(high, Math.Max(r.Sys, Math.Max(r.Dia, r.Pulse)));
            }

            if (sysThreshold > 0)
            {
                low = Math.Min(low, sysThreshold);
                high = Math.Max(high, sysThreshold);
            }

            if (diaThreshold > 0)
            {
                low = Math.Min(low, diaThreshold);
                high = Math.Max(high, diaThreshold);
            }

            double yMin = Math.Max(0, Math.Floor(low / 20) * 20);
            double yMax = Math.Ceiling(high / 20) * 20;
            if (yMax <= yMin)
            {
                yMax = yMin + 20;
            }

            double yStep = (yMax - yMin) > 240 ? 40 : 20;

            double totalSeconds = (end - start).TotalSeconds;
            Func<DateTime, double> toX = t => plotLeft + (t - start).TotalSeconds / totalSeconds * plotWidth;
            Func<double, double> toY = v => plotBottom - (v - yMin) / (yMax - yMin) * plotHeight;

            // Horizontal grid lines and Y labels.
            for (double v = yMin; v <= yMax + 0.001; v += yStep)
            {
                double y = toY(v);
                AddLine(plotLeft, y, plotRight, y, GridBrush, 1, null);
                AddText(v.ToString(CultureInfo.InvariantCulture), 0, y - 8, LeftMargin - 6,
                    TextAlignment.Right, LabelBrush, FontSizeSmall);
            }

            // Day boundaries and date labels (each label centred under its day).
            int totalDays = (int)Math.Round((end - start).TotalDays);
            double dayWidth = plotWidth / totalDays;
            if (dayWidth >= 12)
            {
                for (int d = 1; d < totalDays; d++)
                {
                    double x = toX(start.AddDays(d));
                    AddLine(x, plotTop, x, plotBottom, GridBrush, 1, null);
                }
            }

            List<int> labelDays = new List<int>();
            int maxLabels = Math.Max(1, (int)(plotWidth / DateLabelWidth));
            int labelStep = Math.Max(1, (int)Math.Ceiling(totalDays / (double)maxLabels));
            for (int d = 0; d < totalDays; d += labelStep)
            {
                labelDays.Add(d);
            }

            int lastDay = totalDays - 1;
            if (labelDays[labelDays.Count - 1] != lastDay)
            {
                int previous = labelDays[labelDays.Count - 1];
                if (previous != 0 && (lastDay - previous) * dayWidth < DateLabelWidth)
                {
                    labelDays.RemoveAt(labelDays.Count - 1);
                }

                labelDays.Add(lastDay);
            }

            foreach (int d in labelDays)
            {
                DateTime day = start.AddDays(d);
                double centre = toX(day.AddHours(12));
                double left = Math.Max(0, Math.Min(width - DateLabelWidth, centre - DateLabelWidth / 2));
                AddLine(toX(day), plotBottom, toX(day), plotBottom + 4, AxisBrush, 1, null);
                AddText(day.ToString("d", CultureInfo.CurrentCulture), left, plotBottom + 6,
                    DateLabelWidth, TextAlignment.Center, LabelBrush, FontSizeSmall);
            }

            // Axes.
            AddLine(plotLeft, plotTop, plotLeft, plotBottom, AxisBrush, 1, null);
            AddLine(plotLeft, plotBottom, plotRight, plotBottom, AxisBrush, 1, null);

            // Threshold lines.
            DoubleCollection dash = new DoubleCollection(new double[] { 6, 3 });
            if (sysThreshold > 0)
            {
                double y = toY(sysThreshold);
                AddLine(plotLeft, y, plotRight, y, SysBrush, 1.5, dash);
                AddText("SYS " + sysThreshold.ToString(CultureInfo.InvariantCulture), plotRight - 80, y - 16,
                    80, TextAlignment.Right, SysBrush, 10);
            }

            if (diaThreshold > 0)
            {
                double y = toY(diaThreshold);
                AddLine(plotLeft, y, plotRight, y, DiaBrush, 1.5, dash);
                AddText("DIA " + diaThreshold.ToString(CultureInfo.InvariantCulture), plotRight - 80, y - 16,
                    80, TextAlignment.Right, DiaBrush, 10);
            }

            // The three series: one polyline and one marker per reading each.
            DrawSeries(readings, "SYS", SysBrush, r => r.Sys, toX, toY);
            DrawSeries(readings, "DIA", DiaBrush, r => r.Dia, toX, toY);
            DrawSeries(readings, "Pulse", PulseBrush, r => r.Pulse, toX, toY);

            // Unit and legend above the plot.
            AddText("mmHg / bpm", 4, 4, 80, TextAlignment.Left, LabelBrush, FontSizeSmall);
            double legendX = plotLeft + 80;
            AddLegendItem(ref legendX, "SYS", SysBrush);
            AddLegendItem(ref legendX, "DIA", DiaBrush);
            AddLegendItem(ref legendX, "Pulse", PulseBrush);
        }

        private void DrawSeries(List<FinancialData> readings, string name, Brush brush,
            Func<FinancialData, int> value, Func<DateTime, double> toX, Func<double, double> toY)
        {
            if (readings.Count == 0)
            {
                return;
            }

            PointCollection points = new PointCollection(readings.Count);
            foreach (FinancialData r in readings)
            {
                points.Add(new Point(toX(r.Date), toY(value(r))));
            }

            Polyline line = new Polyline();
            line.Points = points;
            line.Stroke = brush;
            line.StrokeThickness = 1.5;
            line.StrokeLineJoin = PenLineJoin.Round;
            canvas.Children.Add(line);

            for (int i = 0; i < readings.Count; i++)
            {
                Ellipse marker = new Ellipse();
                marker.Width = 6;
                marker.Height = 6;
                marker.Fill = brush;
                marker.ToolTip = readings[i].DateString + "\n" + name + " " + value(readings[i]).ToString(CultureInfo.InvariantCulture);
                Canvas.SetLeft(marker, points[i].X - 3);
                Canvas.SetTop(marker, points[i].Y - 3);
                canvas.Children.Add(marker);
            }
        }

        private void AddLegendItem(ref double x, string name, Brush brush)
        {
            AddLine(x, 12, x + 20, 12, brush, 2, null);

            Ellipse marker = new Ellipse();
            marker.Width = 6;
            marker.Height = 6;
            marker.Fill = brush;
            Canvas.SetLeft(marker, x + 7);
            Canvas.SetTop(marker, 9);
            canvas.Children.Add(marker);

            AddText(name, x + 24, 4, 44, TextAlignment.Left, brush, FontSizeSmall);
            x += 72;
        }

        private void AddLine(double x1, double y1, double x2, double y2, Brush brush, double thickness,
            DoubleCollection dash)
        {
            Line line = new Line();
            line.X1 = x1;
            line.Y1 = y1;
            line.X2 = x2;
            line.Y2 = y2;
            line.Stroke = brush;
            line.StrokeThickness = thickness;
            if (dash != null)
            {
                line.StrokeDashArray = dash;
            }

            canvas.Children.Add(line);
        }

        private void AddText(string text, double left, double top, double width, TextAlignment alignment,
            Brush brush, double fontSize)
        {
            TextBlock block = new TextBlock();
            block.Text = text;
            block.Width = width;
            block.TextAlignment = alignment;
            block.Foreground = brush;
            block.FontSize = fontSize;
            Canvas.SetLeft(block, left);
            Canvas.SetTop(block, top);
            canvas.Children.Add(block);
        }
    }
}
