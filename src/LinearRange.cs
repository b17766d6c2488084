using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A control that features colored ranges that can scaled to fill the
    /// space, with respect to the control size, between two arbitrary or fixed
    /// value markers along a LinearScale.
    /// </summary>
    public class LinearRange : Range, IColorStopComponent
    {
        /// <summary>
        /// Identifies the Scale dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(LinearScale), typeof(LinearRange), new PropertyMetadata(null, new PropertyChangedCallback(OnScaleChanged)));

        /// <summary>
        /// Identifies the Alignment dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register("Alignment", typeof(LinearRangeAlignment), typeof(LinearRange), new PropertyMetadata(LinearRangeAlignment.BottomOrRight, new PropertyChangedCallback(OnAlignmentChanged)));

        private static readonly Point UnsetPoint = new Point(double.NaN, double.NaN);

        private bool templateApplied = false;
        private Grid layoutRoot;
        private Canvas rangeContainer;
        private Canvas tempContainer;

        static LinearRange()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearRange), new FrameworkPropertyMetadata(typeof(LinearRange)));
        }

        /// <summary>
        /// Initializes a new instance of the LinearRange class.
        /// </summary>
        public LinearRange()
        {
        }

        /// <summary>
        /// Gets the Scale this LinearRange displays along.
        /// </summary>
        public LinearScale Scale
        {
            get { return (LinearScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearRange range = (LinearRange)o;
            range.OnScaleChanged((LinearScale)e.OldValue, (LinearScale)e.NewValue);
        }

        /// <summary>
        /// Moving the handler from the old scale to the new one means only the current scale
        /// triggers redraws, and the old scale keeps no handler pointing at this range. The range
        /// is redrawn at once for the new scale.
        /// </summary>
        private void OnScaleChanged(LinearScale oldValue, LinearScale newValue)
        {
            if (oldValue != null)
            {
                oldValue.ScaleChanged -= new EventHandler(OnScaleChanged);
            }
            if (newValue != null)
            {
                newValue.ScaleChanged += new EventHandler(OnScaleChanged);
            }
            OnScaleChanged();
        }

        private void OnScaleChanged(object sender, EventArgs e)
        {
            OnScaleChanged();
        }

        private void OnScaleChanged()
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets or sets a value that describes the position of the range
        /// adjacent to Offset value.
        /// </summary>
        public LinearRangeAlignment Alignment
        {
            get { return (LinearRangeAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearRange range = (LinearRange)o;
            range.OnAlignmentChanged((LinearRangeAlignment)e.OldValue, (LinearRangeAlignment)e.NewValue);
        }

        private void OnAlignmentChanged(LinearRangeAlignment oldValue, LinearRangeAlignment newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets the actual minimum value the range displays along its Scale,
        /// with respect to the Minimum and Scale.Minimum property values.
        /// 
        /// If Minimum is NaN, ActualMinimum will be Scale.Minimum.
        /// If Minimum is valid, ActualMinimum equals Minimum.
        /// </summary>
        /// <remarks>
        /// Read-only.
        /// </remarks>
        public double ActualMinimum
        {
            get
            {
                LinearScale scale = Scale;
                double minimum = Minimum;

                // NaN means "follow the scale". Without a scale, NaN is passed through unchanged.
                if (scale != null && double.IsNaN(minimum))
                {
                    return scale.Minimum;
                }
                else
                {
                    return minimum;
                }
            }
        }

        /// <summary>
        /// Gets the actual maximum value the range displays along its Scale,
        /// with respect to the Maximum and Scale.Maximum property values.
        /// 
        /// If Maximum is NaN, ActualMaximum will be Scale.Maximum.
        /// If Maximum is valid, ActualMaximum equals Maximum.
        /// </summary>
        /// <remarks>
        /// Read-only.
        /// </remarks>
        public double ActualMaximum
        {
            get
            {
                LinearScale scale = Scale;
                double maximum = Maximum;

                if (scale != null && double.IsNaN(maximum))
                {
                    return scale.Maximum;
                }
                else
                {
                    return maximum;
                }
            }
        }

        /// <summary>
        /// Gets the actual size beginning from the Scale, before offset. The
        /// start size will be at the minimum value while the end size will be
        /// at the maximum while both will be perpendicular to the orientation
        /// of the LinearScale.
        /// </summary>
        /// <remarks>
        /// To get the actual height of the range, use the ActualHeight
        /// property, which is inherited from FrameworkElement.
        /// 
        /// To get the actual beginning size of the range, use the
        /// ActualStartSize property.
        /// 
        /// To get the actual ending size of the range, use the ActualEndSize
        /// property.
        /// 
        /// To get the actual offset of the range, use the ActualOffset
        /// property.
        /// </remarks>
        public double ActualStartSize
        {
            get
            {
                return GetActualHeight(StartSize);
            }
        }

        /// <summary>
        /// Gets the actual size ending from the Scale, before offset. The start
        /// size will be at the minimum value while the end size will be at the
        /// maximum while both will be perpendicular to the orientation of the
        /// LinearScale.
        /// </summary>
        /// <remarks>
        /// To get the actual height of the range, use the ActualHeight
        /// property, which is inherited from FrameworkElement.
        /// 
        /// To get the actual beginning size of the range, use the
        /// ActualStartSize property.
        /// 
        /// To get the actual ending size of the range, use the ActualEndSize
        /// property.
        /// 
        /// To get the actual offset of the range, use the ActualOffset
        /// property.
        /// </remarks>
        public double ActualEndSize
        {
            get
            {
                return GetActualHeight(EndSize);
            }
        }

        /// <summary>
        /// Gets the actual offset from the Scale, which is the distance
        /// perpendicular to Orientation the start and end sizes will be from
        /// the Scale.
        /// </summary>
        /// <remarks>
        /// To get the actual height of the range, use the ActualHeight
        /// property, which is inherited from FrameworkElement.
        /// 
        /// To get the actual beginning size of the range, use the
        /// ActualStartSize property.
        /// 
        /// To get the actual ending size of the range, use the ActualEndSize
        /// property.
        /// 
        /// To get the actual offset of the range, use the ActualOffset
        /// property.
        /// </remarks>
        public double ActualOffset
        {
            get
            {
                return GetActualHeight(Offset);
            }
        }

        /// <summary>
        /// Gets the actual spacing between each range size along the Scale.
        /// </summary>
        public double ActualSpacing
        {
            get
            {
                // Spacing is measured along the scale, so in RelativeToScale mode it is a ratio of
                // the scale length, not of its thickness: 0.01 on a 400-long scale gives 4.
                if (MappingMode == RangeMappingMode.Absolute)
                {
                    return Spacing;
                }
                else
                {
                    LinearScale scale = Scale;
                    if (scale == null) return 0;
                    return scale.GetActualLength(this) * Spacing;
                }
            }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            templateApplied = false;

            // Unloaded the template if present
            base.OnApplyTemplate();

            // Cache new template values
            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
            rangeContainer = new Canvas();
            layoutRoot.Children.Add(rangeContainer);
            tempContainer = new Canvas();
            layoutRoot.Children.Add(tempContainer);

            templateApplied = true;
            UpdateVisual();
        }

        /// <inheritdoc />
        protected override void UpdateVisual()
        {
            // Nothing can be drawn until OnApplyTemplate has created rangeContainer.
            if (!templateApplied) return;

            LinearScale scale = Scale;
            ColorStopCollection colorStops = ColorStops;

            double actualWidth = ActualWidth;
            double actualHeight = ActualHeight;

            // Cancel if there is no scale, if colors are invalid, or if the
            // control has no size.
            if (scale == null || colorStops == null || colorStops.Count == 0 || actualWidth == 0 || actualHeight == 0)
            {
                TrimRangeSegments(0);
                return;
            }

            // A gradient needs at least two stops. A single stop falls through to the solid-band
            // path and draws one band.
            bool isContinuousGradient = colorStops.Transition == ColorStopTransition.Gradient && colorStops.Count > 1;

            ColorStop[] sortedStops;
            int count;

            if (isContinuousGradient)
            {
                // Only one path is drawn here and the stop array is never indexed, so it is left
                // empty.
                sortedStops = new ColorStop[0];
                count = 1;
            }
            else
            {
                // Each band runs from its own stop to the next stop, so stops must be in ascending
                // offset order.
                sortedStops = colorStops.ToSortedArray();
                count = sortedStops.Length;
            }

            // Get fixed variables
            double actualMinimum = ActualMinimum;
            double actualMaximum = ActualMaximum;
            double scaleMinimum = scale.Minimum;
            double scaleMaximum = scale.Maximum;
            double scaleRange = scaleMaximum - scaleMinimum;
            bool horizontal = scale.Orientation == Orientation.Horizontal;
            bool reversed = scale.IsReversed;
            LinearRangeAlignment alignment = Alignment;

            tempContainer.Children.Clear();

            double startSize = ActualStartSize;
            double endSize = ActualEndSize;

            double actualSizeRange = endSize - startSize;
            double offset = ActualOffset;

            for (int index = 0; index < count; index++)
            {
                Brush brush = null;
                double minimumRangeValue, maximumRangeValue;

                if (isContinuousGradient)
                {
                    minimumRangeValue = actualMinimum;
                    maximumRangeValue = actualMaximum;
                }
                else
                {
                    ColorStop stop = sortedStops[index];

                    brush = new SolidColorBrush(colorStops.GetColor(stop.Offset));

                    if (colorStops.MappingMode == ColorStopMappingMode.Absolute)
                    {
                        // The first band always starts at ActualMinimum and the last always ends
                        // at ActualMaximum, whatever their stop offsets are. Inner boundaries are
                        // clamped into that range. For a range of 0–100 with stops at 20, 60 and
                        // 90, the bands are 0–60, 60–90 and 90–100.
                        minimumRangeValue = (index == 0) ? actualMinimum : Math.Min(actualMaximum, Math.Max(actualMinimum, stop.Offset));
                        maximumRangeValue = (index == count - 1) ? actualMaximum : Math.Min(actualMaximum, Math.Max(actualMinimum, sortedStops[index + 1].Offset));
                    }
                    else
                    {
                        double actualRange = actualMaximum - actualMinimum;

                        // Here offsets are fractions of the range's own span. For a range of 0–200
                        // with stops at 0 and 0.5, the bands are 0–100 and 100–200.
                        minimumRangeValue = (index == 0) ? actualMinimum : Math.Min(actualMaximum, Math.Max(actualMinimum, actualMinimum + stop.Offset * actualRange));
                        maximumRangeValue = (index == count - 1) ? actualMaximum : Math.Min(actualMaximum, Math.Max(actualMinimum, actualMinimum + sortedStops[index + 1].Offset * actualRange));
                    }
                }

                // A continuous gradient is one path, so it has no gaps.
                double spacing = isContinuousGradient ? 0 : ActualSpacing;
                double scaleLength = scale.GetActualLength(this);

                // The pixel gap is converted to value units using the whole scale, because
                // GetPoint maps values over the scale's span. Each inner edge is pulled in, so the
                // visible gap is twice the spacing. On a 0–100 scale 400 long with a spacing of 4,
                // each side loses 1 unit, which leaves an 8-pixel gap.
                if (spacing > 0 && index > 0)
                {
                    minimumRangeValue += scaleRange * (spacing / scaleLength);
                }
                if (spacing > 0 && index < count - 1)
                {
                    maximumRangeValue -= scaleRange * (spacing / scaleLength);
                }

                Point p1 = scale.GetPoint(this, minimumRangeValue);
                Point p2 = scale.GetPoint(this, maximumRangeValue);
                // Thickness is interpolated linearly from start size to end size over the range's
                // own span, so a start of 10 and an end of 30 give 20 halfway along. Equal bounds
                // use a ratio of 0 to avoid dividing by zero.
                double ratio1 = actualMaximum == actualMinimum ? 0 : (minimumRangeValue - actualMinimum) / (actualMaximum - actualMinimum);
                double ratio2 = actualMaximum == actualMinimum ? 0 : (maximumRangeValue - actualMinimum) / (actualMaximum - actualMinimum);
                double s1 = startSize + ratio1 * actualSizeRange;
                double s2 = startSize + ratio2 * actualSizeRange;

                PathFigure figure = new PathFigure();
                PathSegmentCollection segments = figure.Segments;

                double thicknessOffset1 = offset;
                double thicknessOffset2 = offset;
                // BottomOrRight leaves the band on the positive side of the offset. TopOrLeft
                // moves it back by its full thickness, and Center by half of it.
                switch (alignment)
                {
                    case LinearRangeAlignment.TopOrLeft:
                        thicknessOffset1 += -1 * s1;
                        thicknessOffset2 += -1 * s2;
                        break;

                    case LinearRangeAlignment.Center:
                        thicknessOffset1 += -.5 * s1;
                        thicknessOffset2 += -.5 * s2;
                        break;
                }

                if (scale.Orientation == Orientation.Horizontal)
                {
                    // The coordinate along the scale is truncated to whole pixels so that adjacent
                    // bands share an exact edge. The cross coordinates are left fractional.
                    segments.Add(new LineSegment() { Point = new Point((int)p1.X, p1.Y + thicknessOffset1) });
                    segments.Add(new LineSegment() { Point = new Point((int)p1.X, p1.Y + thicknessOffset1 + s1) });
                    segments.Add(new LineSegment() { Point = new Point((int)p2.X, p2.Y + thicknessOffset2 + s2) });
                    segments.Add(new LineSegment() { Point = new Point((int)p2.X, p2.Y + thicknessOffset2) });
                }
                else
                {
                    segments.Add(new LineSegment() { Point = new Point(p1.X + thicknessOffset1, (int)p1.Y) });
                    segments.Add(new LineSegment() { Point = new Point(p1.X + thicknessOffset1 + s1, (int)p1.Y) });
                    segments.Add(new LineSegment() { Point = new Point(p2.X + thicknessOffset2 + s2, (int)p2.Y) });
                    segments.Add(new LineSegment() { Point = new Point(p2.X + thicknessOffset2, (int)p2.Y) });
                }

                // Starting at the fourth point means the last segment returns to the start, so the
                // outline closes without setting IsClosed.
                figure.StartPoint = (segments[3] as LineSegment).Point;

                // Add child
                {
                    if (isContinuousGradient)
                    {
                        LinearGradientBrush gradientBrush = new LinearGradientBrush();
                        // The gradient runs in the direction the scale grows, within the path's
                        // bounding box. Horizontal runs from (0,0) to (1,0), or the other way when
                        // reversed. Vertical runs from (0,1) to (0,0), or the other way when
                        // reversed.
                        gradientBrush.StartPoint = new Point(reversed && horizontal ? 1 : 0, reversed || horizontal ? 0 : 1);
                        gradientBrush.EndPoint = new Point(!reversed && horizontal ? 1 : 0, !reversed || horizontal ? 0 : 1);
                        // Absolute stop offsets are values, so they are converted against the
                        // range's actual bounds. Relative offsets are already fractions.
                        gradientBrush.GradientStops = colorStops.MappingMode == ColorStopMappingMode.Absolute ? colorStops.ToGradientStopCollection(actualMinimum, actualMaximum) : colorStops.ToGradientStopCollection();
                        brush = gradientBrush;
                    }

                    {
                        PathGeometry geometry = new PathGeometry();
                        geometry.Figures.Add(figure);
                        // Add visual segment
                        {
                            // Paths are reused by index, so a redraw with the same number of bands
                            // creates no new elements.
                            Path path = GetOrCreateRangeSegment(index);
                            path.Data = geometry;
                            path.Fill = brush;
                        }
                    }
                }

            }

            // Remove unused elements
            TrimRangeSegments(count);
        }

        /// <summary>
        /// Relative measures across the scale use the scale's cross dimension. Without a scale the
        /// result is 0.
        /// </summary>
        private double GetActualHeight(double value)
        {
            if (MappingMode == RangeMappingMode.Absolute)
            {
                return value;
            }
            else
            {
                LinearScale scale = Scale;
                if (scale == null) return 0;

                return scale.GetActualHeight(this) * value;
            }
        }

        private double GetActualSize(double value)
        {
            double minimumSize = ActualStartSize;
            double minimumRangeValue = ActualMinimum;

            return minimumSize + (ActualEndSize - minimumSize) * (value - minimumRangeValue) / (ActualMaximum - minimumRangeValue);
        }

        /// <summary>
        /// Only reached after the templateApplied check, so rangeContainer is set. The container
        /// grows until the index exists.
        /// </summary>
        Path GetOrCreateRangeSegment(int index)
        {
            UIElementCollection children = rangeContainer.Children;

            while (children.Count < index + 1)
            {
                children.Add(new Path());
            }

            return (Path)children[index];
        }

        /// <summary>
        /// Removes paths from the end down to index. Passing 0 clears the range.
        /// </summary>
        void TrimRangeSegments(int index)
        {
            UIElementCollection children = rangeContainer.Children;

            while (children.Count > index)
            {
                children.RemoveAt(children.Count - 1);
            }
        }
    }
}
