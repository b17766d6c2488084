/*
 * Draws major and minor tick marks around a RadialScale. The template's LayoutRoot grid receives
 * two canvases, with minor ticks beneath major ones. UpdateVisual walks the scale's steps and
 * reuses or creates tick elements by running index. It gives each element a TickMarkContext
 * holding its value and ColorStops brushes, places it with PlotTickMark, then removes the elements
 * left unused. A new scale, the current scale's ScaleChanged event, or a change of alignment all
 * trigger a redraw. Offset, size and spacing are fractions of the scale radius unless MappingMode
 * is Absolute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class RadialTickMarkGroup : TickMarkGroup, IColorStopComponent
    {
        /// <summary>
        /// One shared context given to every freshly created tick mark until UpdateVisual assigns
        /// its own TickMarkContext.
        /// </summary>
        static readonly object EmptyDataContext;

        // Rendering infrastructure
        bool templateApplied = false;
        /// <summary>
        /// Set in OnApplyTemplate. UpdateVisual is gated on templateApplied because these
        /// containers are null before then.
        /// </summary>
        Grid layoutRoot;
        Canvas majorTickmarkContainer, minorTickmarkContainer;

        static RadialTickMarkGroup()
        {
            EmptyDataContext = new TickMarkContext();

            ScaleProperty = DependencyProperty.Register(
                "Scale", typeof(RadialScale), typeof(RadialTickMarkGroup),
                new PropertyMetadata(null, OnScaleChanged));

            AlignmentProperty = DependencyProperty.Register(
                "Alignment", typeof(RadialTickMarkAlignment), typeof(RadialTickMarkGroup),
                new PropertyMetadata(RadialTickMarkAlignment.Inside, OnAlignmentChanged));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RadialTickMarkGroup),
                new FrameworkPropertyMetadata(typeof(RadialTickMarkGroup)));
        }

        public static readonly DependencyProperty ScaleProperty;
        public RadialScale Scale
        {
            get { return (RadialScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }
        static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((RadialTickMarkGroup)o).OnScaleChanged(
                (RadialScale)e.OldValue, (RadialScale)e.NewValue);
        }
        /// <summary>
        /// The ScaleChanged subscription moves from the old scale to the new one, so only the
        /// current scale's changes cause redraws.
        /// </summary>
        void OnScaleChanged(RadialScale oldValue, RadialScale newValue)
        {
            if (oldValue != null) oldValue.ScaleChanged -= new EventHandler(OnScaleChanged);
            if (newValue != null) newValue.ScaleChanged += new EventHandler(OnScaleChanged);
            OnScaleChanged();
        }
        void OnScaleChanged(object sender, EventArgs e)
        {
            OnScaleChanged();
        }
        void OnScaleChanged()
        {
            UpdateVisual();
        }

        public static readonly DependencyProperty AlignmentProperty;
        public RadialTickMarkAlignment Alignment
        {
            get { return (RadialTickMarkAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }
        static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((RadialTickMarkGroup)o).OnAlignmentChanged(
                (RadialTickMarkAlignment)e.OldValue, (RadialTickMarkAlignment)e.NewValue);
        }
        void OnAlignmentChanged(RadialTickMarkAlignment oldValue, RadialTickMarkAlignment newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// In Absolute mapping these return the raw property; otherwise they return the value times
        /// the scale's actual radius, so a radius of 100 with Size 0.1 gives 10. With no scale they
        /// return 0.
        /// </summary>
        public double ActualOffset { get { return GetActualValue(Offset); } }
        public double ActualSize { get { return GetActualValue(Size); } }
        public double ActualMinorSize { get { return GetActualValue(MinorSize); } }
        public double ActualSpacing { get { return GetActualValue(Spacing); } }

        /// <summary>
        /// The template must contain a Grid named LayoutRoot, or adding the canvases throws
        /// NullReferenceException. Each template application adds two fresh canvases to the layout
        /// root it finds.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.templateApplied = false;
            base.OnApplyTemplate();

            // Create render containers, first minor, then major to make sure
            // the major tickmarks are added 'on top' of the minor ticks.
            this.layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
            this.minorTickmarkContainer = new Canvas();
            this.layoutRoot.Children.Add(minorTickmarkContainer);
            this.majorTickmarkContainer = new Canvas();
            this.layoutRoot.Children.Add(majorTickmarkContainer);

            this.templateApplied = true;
            this.UpdateVisual();
        }

        /// <summary>
        /// With no scale, no major template, or an empty range (Maximum equal to Minimum), every
        /// existing tick mark is removed and nothing is drawn.
        /// </summary>
        protected override void UpdateVisual()
        {
            if (!templateApplied)
                return;

            RadialScale scale = this.Scale;
            if (scale == null || MajorTickMarkTemplate == null)
            {
                TrimMajorTickMarks(0);
                TrimMinorTickMarks(0);
                return;
            }

            double max = scale.Maximum, min = scale.Minimum;
            if (max == min)
            {
                TrimMajorTickMarks(0);
                TrimMinorTickMarks(0);
                return;
            }

            base.UpdateVisual();

            // Calculate rendering variables
            double step = scale.GetStepSize(this);
            double minorStep = GetMinorStepSize(step);
            IEnumerable<double> scaleSteps = scale.GetSteps(this, step);

            ColorStopCollection stops = this.ColorStops;

            double spacing = this.ActualSpacing;
            bool drawMinors = this.EnableMinorTickMarks;

            bool counterclockwise = scale.SweepDirection == SweepDirection.Counterclockwise;
            double offsetDirection = counterclockwise ? -1 : 1;
            double radius = scale.GetActualRadius(this);
            // maxOffset is the value span covered by one unit of arc length: the range divided by
            // the arc length, which is the radius times RotationAngle converted by
            // ToRadians(true). For example, a range of 0 to 100 with 270 degrees (about 4.712
            // radians) and radius 100 gives 100 / 471.2, or about 0.212. A zero radius uses 1e-7
            // times the range instead.
            double maxOffset = (radius == 0d ? 1e-7 :
                1d / (Math.Abs(scale.RotationAngle.ToRadians(true)) * radius)) * (scale.Maximum - scale.Minimum);

            int majorCounter = 0, minorCounter = 0;
            double previousValue = double.NaN;
            foreach (double value in scaleSteps)
            {
                // Calculate tickmark values
                var values = new double[] { value };
                // With solid color stops and non-zero spacing, colors are sampled one maxOffset
                // before and after the step, with the direction flipped for counterclockwise
                // scales. If the two samples differ, the step lies on a color boundary and gets
                // two major ticks, each colored from its own sample point but carrying the step's
                // value.
                if (stops != null && stops.Transition == ColorStopTransition.Solid && spacing != 0d)
                {
                    Color leftSample, rightSample;
                    if (stops.MappingMode == ColorStopMappingMode.Absolute)
                    {
                        leftSample = stops.GetColor(value - maxOffset * offsetDirection);
                        rightSample = stops.GetColor(value + maxOffset * offsetDirection);
                    }
                    else
                    {
                        leftSample = stops.GetColor(scale.GetValueRatio(value - maxOffset * offsetDirection));
                        rightSample = stops.GetColor(scale.GetValueRatio(value + maxOffset * offsetDirection));
                    }
                    if (leftSample != rightSample)
                    {
                        values = new double[] { value - maxOffset * offsetDirection, value + maxOffset * offsetDirection };
                    }
                }

                // Create and position major tickmarks
                for (int i = 0; i < values.Length; i++)
                {
                    // Counters keep increasing across all steps, so tick elements are reused in
                    // the same order on every pass.
                    var tickmark = GetOrCreateMajorTickMark(majorCounter++);
                    tickmark.DataContext = new TickMarkContext()
                    {
                        Value = value,
                        Stroke = GetStroke(values[i]),
                        Fill = GetFill(values[i])
                    };
                    PlotTickMark(value, values, i, tickmark, true);
                }

                // Create minor tickmarks
                if (drawMinors && double.IsNaN(previousValue) == false)
                {
                    // Start at the first multiple of minorStep above the previous value
                    double minorTick = Math.Floor((previousValue + minorStep) / minorStep) * minorStep;

                    // Skip a minor tick that would sit too close to the previous major tick
                    if (minorTick - previousValue < minorStep / 2) minorTick += minorStep;

                    // The loop stops half a minor step short of the major value, so no minor tick
                    // lands on or beside the major tick.
                    while (minorTick < value - minorStep / 2)
                    {
                        // Position minor tickmarks
                        var tickmark = GetOrCreateMinorTickMark(minorCounter++);
                        tickmark.DataContext = new TickMarkContext()
                        {
                            Value = minorTick,
                            Stroke = GetStroke(minorTick),
                            Fill = GetFill(minorTick)
                        };
                        PlotTickMark(minorTick, new double[] { minorTick }, 0, tickmark, false);

                        minorTick += minorStep;
                    }
                }
                previousValue = value;
            }

            // Any elements beyond those used in this pass are removed from the end of each
            // container.
            TrimMajorTickMarks(majorCounter);
            TrimMinorTickMarks(minorCounter);
        }

        /// <summary>
        /// Places one tick at the scale angle of its bounded value, at the actual radius plus
        /// offset from the scale center. The tick is stretched, rotated around its own center, and
        /// shifted so that its center lands on that point.
        /// </summary>
        void PlotTickMark(double value, double[] values, int i, FrameworkElement tickmark, bool isMajor)
        {
            RadialScale scale = this.Scale;
            double spacing = ActualSpacing, offset = ActualOffset;
            double size = isMajor ? ActualSize : ActualMinorSize;

            // Determine actual value
            double boundedValue = scale.GetBoundedValue(value);

            // Angle of this tickmark
            double angle = scale.GetAngle(boundedValue).ToRadians();

            // Length of radius, where the tickmark should end
            double length = scale.GetActualRadius(this) + offset;

            Point pivot = GetPivot(tickmark);

            // Apply stretch first in order to position the tickmark accordingly
            TickMarkStretch stretch = this.Stretch;
            // The multiplier maps the element's width onto the wanted size; for example, a width
            // of 4 (pivot.X 2) and size 12 give 3. The width is floored at 1 to avoid dividing by
            // zero. None leaves the element unscaled, Uniform scales both axes, and any other
            // stretch scales only the width.
            double sizeMultiplier = size / Math.Max(1.0, pivot.X * 2);
            var tickWidthStretch = (stretch != TickMarkStretch.None) ? sizeMultiplier : 1.0;
            var tickHeightStretch = (stretch == TickMarkStretch.Uniform) ? sizeMultiplier : 1.0;

            // Outside moves the tick outward by half its stretched width and Inside moves it
            // inward, so one edge touches the radius line. Any other alignment leaves it centered
            // on that line.
            switch (Alignment)
            {
                case RadialTickMarkAlignment.Outside:
                    length += pivot.X * tickWidthStretch;
                    break;
                case RadialTickMarkAlignment.Inside:
                    length -= pivot.X * tickWidthStretch;
                    break;
            }

            // Position tickmark
            var center = scale.GetActualCenterPoint(this);
            // Y is subtracted because screen Y grows downward, while the angle follows the usual
            // counterclockwise mathematical direction.
            Point position = new Point()
            {
                X = center.X + (length * Math.Cos(angle)),
                Y = center.Y - (length * Math.Sin(angle))
            };

            // Apply transforms
            var resizeTransform = new ScaleTransform()
            {
                CenterX = pivot.X,
                CenterY = pivot.Y,
                ScaleX = tickWidthStretch,
                ScaleY = tickHeightStretch
            };

            // Screen rotations run clockwise, so the angle is negated; the modulo keeps it between
            // -360 and 360 degrees.
            var rotationAngle = -1.0 * (angle.ToDegrees()) % 360; // Invert and modulo 360

            var rotationTransform = new RotateTransform()
            {
                CenterX = pivot.X,
                CenterY = pivot.Y,
                Angle = rotationAngle
            };

            var pivotTransform = new TranslateTransform()
            {
                X = -1.0 * pivot.X,
                Y = -1.0 * pivot.Y
            };

            // Order matters: scaling and then rotating about the pivot, followed by translating by
            // minus the pivot, puts the element's center on its Canvas Left/Top point.
            var transform = new TransformGroup();
            transform.Children.Add(resizeTransform);
            transform.Children.Add(rotationTransform);
            transform.Children.Add(pivotTransform);

            // For ranges: translate tickmark a little on the circle to have it
            // cover both ends of the range description
            if (values.Length == 2)
            {
                // The first of the pair moves 90 degrees ahead along the tangent and the second
                // moves 90 degrees back, each by the spacing distance, so together they straddle
                // the color boundary.
                double adjustedAngle = angle + ((i == 0 ? 1 : -1) * (Math.PI / 2));
                var rangeTranslation = new TranslateTransform()
                {
                    X = spacing * Math.Cos(adjustedAngle),
                    Y = -1.0 * spacing * Math.Sin(adjustedAngle)
                };
                transform.Children.Add(rangeTranslation);
            }

            tickmark.RenderTransform = transform;
            tickmark.SetValue(Canvas.LeftProperty, position.X);
            tickmark.SetValue(Canvas.TopProperty, position.Y);
        }

        /// <summary>
        /// Steps that are multiples of 10 are split into five minor steps and all others into two;
        /// for example, 20 gives 4, 5 gives 2.5 and 25 gives 12.5.
        /// </summary>
        double GetMinorStepSize(double stepSize)
        {
            return stepSize % 10 == 0 ? stepSize / 5 : stepSize / 2;
        }

        /// <summary>
        /// Stop colors are looked up by raw value in Absolute mapping and by scale ratio otherwise.
        /// Alpha is scaled to 66 percent, so 255 becomes 168. Without stops, Background is used.
        /// </summary>
        Brush GetFill(double value)
        {
            var stops = ColorStops;
            if (stops != null && stops.Count > 0)
            {
                var color = stops.GetColor(stops.MappingMode == ColorStopMappingMode.Absolute ? value : Scale.GetValueRatio(value));
                color.A = (byte)(color.A * 0.66);//Opacity
                return new SolidColorBrush(color);
            }
            return this.Background;
        }

        /// <summary>
        /// Uses the same color lookup as GetFill but keeps full opacity, and falls back to
        /// Foreground when there are no stops.
        /// </summary>
        Brush GetStroke(double value)
        {
            var stops = ColorStops;
            if (stops == null || stops.Count == 0) return this.Foreground;
            else return new SolidColorBrush(stops.GetColor(stops.MappingMode == ColorStopMappingMode.Absolute ? 
                value : Scale.GetValueRatio(value)));
        }

        /// <summary>
        /// Explicit Width and Height are used only when both are set; otherwise ActualWidth and
        /// ActualHeight are used, which are 0 before the element's first layout.
        /// </summary>
        static Point GetPivot(FrameworkElement tickmark)
        {
            return double.IsNaN(tickmark.Width) == false && double.IsNaN(tickmark.Height) == false ?
                new Point(tickmark.Width / 2, tickmark.Height / 2) :
                new Point(tickmark.ActualWidth / 2, tickmark.ActualHeight / 2);
        }

        /// <summary>
        /// Adds template instances until the index exists, so elements persist between redraws. A
        /// template whose content is not a FrameworkElement yields null, and setting DataContext on
        /// null then throws.
        /// </summary>
        FrameworkElement GetOrCreateTickMark(int index, UIElementCollection tickmarks, DataTemplate template)
        {
            // Create necessary tickmarks only
            while (index + 1 > tickmarks.Count)
            {
                var tickmark = (template.LoadContent() as FrameworkElement);
                tickmark.DataContext = EmptyDataContext;
                tickmarks.Add(tickmark);
            }

            return (FrameworkElement)tickmarks[index];
        }

        FrameworkElement GetOrCreateMajorTickMark(int index)
        {
            return GetOrCreateTickMark(index, majorTickmarkContainer.Children, MajorTickMarkTemplate);
        }

        FrameworkElement GetOrCreateMinorTickMark(int index)
        {
            return GetOrCreateTickMark(index, minorTickmarkContainer.Children, MinorTickMarkTemplate);
        }

        /// <summary>
        /// Removes elements from the end until only the first index elements remain; an index of 0
        /// empties the container.
        /// </summary>
        void TrimTickMarks(int index, UIElementCollection tickmarks)
        {
            // Remove unused tickmarks
            while (tickmarks.Count > index)
                tickmarks.RemoveAt(tickmarks.Count - 1);
        }

        void TrimMajorTickMarks(int index)
        {
            TrimTickMarks(index, majorTickmarkContainer.Children);
        }

        void TrimMinorTickMarks(int index)
        {
            TrimTickMarks(index, minorTickmarkContainer.Children);
        }

        /// <summary>
        /// Relative mapping scales the value by the scale's actual radius for this group; for
        /// example, 0.05 at radius 200 gives 10.
        /// </summary>
        double GetActualValue(double value)
        {
            if (MappingMode == TickMarkMappingMode.Absolute)
                return value;

            var scale = Scale;
            if (scale == null) return 0;

            return scale.GetActualRadius(this) * value;
        }
    }
}
