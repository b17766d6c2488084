/*
 * Builds the tick marks of a linear gauge scale from data templates and places them on two
 * canvases added to the template's LayoutRoot grid. Changes to Scale, the scale's ScaleChanged
 * event, Alignment and template application all lead to UpdateVisual. UpdateVisual walks the
 * scale's major steps and reuses or creates tick elements by index. It gives each tick a
 * TickMarkContext coloured from ColorStops and positions it through PlotTickMark, then removes any
 * elements left over from the previous layout. Nothing is drawn until OnApplyTemplate has created
 * the canvases.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComponentArt.Win.DataVisualization.Gauges.Primitives;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class LinearTickMarkGroup : TickMarkGroup, IColorStopComponent
    {
        /// <summary>
        /// One shared placeholder context given to each newly loaded tick until UpdateVisual
        /// assigns its real context.
        /// </summary>
        private static readonly object EmptyDataContext = new TickMarkContext();
        /// <summary>
        /// Guards UpdateVisual: the canvases exist only after OnApplyTemplate, so property changes
        /// made earlier are ignored and OnApplyTemplate redraws afterwards.
        /// </summary>
        private bool templateApplied;
        private Grid layoutRoot;
        private Canvas majorTickmarkContainer;
        private Canvas minorTickmarkContainer;

        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(LinearScale),
            typeof(LinearTickMarkGroup),
            new PropertyMetadata(null, OnScaleChanged));

        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment",
            typeof(LinearTickMarkAlignment),
            typeof(LinearTickMarkGroup),
            new PropertyMetadata(LinearTickMarkAlignment.BottomOrRight, OnAlignmentChanged));

        static LinearTickMarkGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearTickMarkGroup), new FrameworkPropertyMetadata(typeof(LinearTickMarkGroup)));
        }

        public LinearTickMarkGroup()
        {
        }

        public LinearScale Scale
        {
            get { return (LinearScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearTickMarkGroup source = (LinearTickMarkGroup)o;
            source.OnScaleChanged((LinearScale)e.OldValue, (LinearScale)e.NewValue);
        }

        /// <summary>
        /// Moves the ScaleChanged subscription from the old scale to the new one, so only the
        /// current scale triggers redraws.
        /// </summary>
        private void OnScaleChanged(LinearScale oldValue, LinearScale newValue)
        {
            if (oldValue != null)
            {
                oldValue.ScaleChanged -= OnScaleChanged;
            }
            if (newValue != null)
            {
                newValue.ScaleChanged += OnScaleChanged;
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

        public LinearTickMarkAlignment Alignment
        {
            get { return (LinearTickMarkAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearTickMarkGroup source = (LinearTickMarkGroup)o;
            source.OnAlignmentChanged((LinearTickMarkAlignment)e.OldValue, (LinearTickMarkAlignment)e.NewValue);
        }

        private void OnAlignmentChanged(LinearTickMarkAlignment oldValue, LinearTickMarkAlignment newValue)
        {
            UpdateVisual();
        }

        public double ActualOffset
        {
            get { return GetActualValue(this.Offset); }
        }

        public double ActualSize
        {
            get { return GetActualValue(this.Size); }
        }

        public double ActualMinorSize
        {
            get { return GetActualValue(this.MinorSize); }
        }

        /// <summary>
        /// Relative Spacing is a fraction of the scale's actual length, for example 0.01 of 400
        /// gives 4; without a scale it is 0.
        /// </summary>
        public double ActualSpacing
        {
            get
            {
                if (this.MappingMode == TickMarkMappingMode.Absolute)
                {
                    return this.Spacing;
                }
                else
                {
                    LinearScale scale = this.Scale;
                    return scale == null
                        ? 0
                        : scale.GetActualLength(this) * this.Spacing;
                }
            }
        }

        /// <summary>
        /// New canvases are created each time the template is applied. The minor canvas is added
        /// first so that major ticks render above minor ones in the grid.
        /// </summary>
        public override void OnApplyTemplate()
        {
            templateApplied = false;

            base.OnApplyTemplate();

            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");

            minorTickmarkContainer = new Canvas();
            layoutRoot.Children.Add(minorTickmarkContainer);

            majorTickmarkContainer = new Canvas();
            layoutRoot.Children.Add(majorTickmarkContainer);

            templateApplied = true;
            UpdateVisual();
        }

        protected override void UpdateVisual()
        {
            if (!templateApplied)
            {
                return;
            }

            LinearScale scale = Scale;
            // Without a scale or a major template no tick can be placed, so all existing ticks are
            // removed.
            if (scale == null || MajorTickMarkTemplate == null)
            {
                TrimMajorTickMarks(0);
                TrimMinorTickMarks(0);
                return;
            }

            base.UpdateVisual();

            double stepSize = scale.GetStepSize(this);
            double minorStepSize = GetMinorStepSize(stepSize);
            IEnumerable<double> steps = scale.GetSteps(this, stepSize);

            ColorStopCollection colorStops = ColorStops;
            double spacing = ActualSpacing;
            double size = ActualSize;
            bool minor = EnableMinorTickMarks;

            bool isReversed = scale.IsReversed;
            bool isHorizontal = scale.Orientation == Orientation.Horizontal;
            // The sign is -1 for a reversed horizontal scale and for a non-reversed vertical one,
            // and 1 otherwise. It flips which side of a step gets the negative sample offset.
            int sign = (isReversed && isHorizontal || !isReversed && !isHorizontal) ? -1 : 1;

            // Value distance used for colour sampling on each side of a step: the scale range
            // divided by the tick size. For example, a range of 0..100 with size 10 gives 10. A
            // size of 0 falls back to 1e-7 of the range.
            double fudgeFactor = ((size == 0) ? 1.0E-7 : (1.0/size)) * (scale.Maximum - scale.Minimum);

            int majorCounter = 0;
            int minorCounter = 0;

            double previousMajorValue = double.NaN;
            foreach (double value in steps)
            {
                double[] values = new double[] { value };

                // With solid colour transitions, a colour boundary that falls exactly on a major
                // step makes the colours just below and just above the step differ. The step then
                // gets two ticks, each coloured from its own side, and PlotTickMark pushes them
                // apart by spacing. This only happens when spacing is non-zero.
                if (colorStops != null && colorStops.Transition == ColorStopTransition.Solid && spacing != 0)
                {

                    Color leftSample;
                    Color rightSample;

                    if (colorStops.MappingMode == ColorStopMappingMode.Absolute)
                    {
                        leftSample = colorStops.GetColor(value - fudgeFactor * sign);
                        rightSample = colorStops.GetColor(value + fudgeFactor * sign);
                    }
                    else
                    {
                        leftSample = colorStops.GetColor(scale.GetValueRatio(value - fudgeFactor * sign));
                        rightSample = colorStops.GetColor(scale.GetValueRatio(value + fudgeFactor * sign));
                    }

                    if (leftSample != rightSample)
                    {
                        values = new double[] { value - fudgeFactor * sign, value + fudgeFactor * sign };
                    }
                }

                for (int i = 0; i < values.Length; i++)
                {
                    FrameworkElement tickmark = GetOrCreateMajorTickMark(majorCounter++);
                    // The context value and the plotted position stay at the real step; only the
                    // colours use the shifted sample.
                    tickmark.DataContext = new TickMarkContext { Value = value, Stroke = GetStroke(values[i]), Fill = GetFill(values[i]) };
                    PlotTickMark(value, values, i, tickmark, true);
                }

                // Minor ticks fill the gap between the previous major step and this one, so none
                // are drawn before the first major step.
                if (minor && !double.IsNaN(previousMajorValue))
                {
                    // Start at the first multiple of minorStepSize above the previous major step,
                    // skipping it if it lies within half a step of that major. With minor 4: from
                    // 20 the first minor is 24; from 23, 24 is too close, so the first minor is
                    // 28. The loop then stops half a step short of the current major, so from 0 to
                    // 20 the minors are 4, 8, 12 and 16.
                    double step = Math.Floor((previousMajorValue + minorStepSize) / minorStepSize) * minorStepSize;
                    if (step - previousMajorValue < minorStepSize / 2)
                    {
                        step += minorStepSize;
                    }

                    while (step < value - minorStepSize / 2)
                    {
                        FrameworkElement tickmark = GetOrCreateMinorTickMark(minorCounter++);
                        tickmark.DataContext = new TickMarkContext { Value = step, Stroke = GetStroke(step), Fill = GetFill(step) };
                        PlotTickMark(step, new[] { step }, 0, tickmark, false);
                        step += minorStepSize;
                    }
                }

                previousMajorValue = value;
            }

            // The counters hold how many elements this pass used; surplus ones from a longer
            // earlier layout are dropped.
            TrimMajorTickMarks(majorCounter);
            TrimMinorTickMarks(minorCounter);
        }

        /// <summary>
        /// Transforms apply in order: scale, then rotate, then translate. Scaling about the tick's
        /// centre pivot makes its width (pivot.X * 2) equal the size; a template width of 4 with
        /// size 12 gives 3. No stretch keeps the template size, Uniform scales both axes, and any
        /// other stretch scales X only. On horizontal scales the tick is rotated 90 degrees so its
        /// X axis runs across the scale. The translation puts the pivot on the scale point set
        /// through Canvas.Left and Canvas.Top, then moves it across the scale by the offset.
        /// </summary>
        private void PlotTickMark(double value, double[] values, int i, FrameworkElement tickmark, bool isMajor)
        {
            LinearScale scale = Scale;
            
            double spacing = ActualSpacing;
            double offset = ActualOffset;
            double size = isMajor ? ActualSize : ActualMinorSize;

            Point pivot = tickmark.GetPivot();
            Point position = scale.GetPoint(this, value);
            TickMarkStretch stretch = Stretch;
            double sizeMultiplier = size / Math.Max(1D, pivot.X * 2);

            bool isHorizontal = scale.Orientation == Orientation.Horizontal;

            var scaleTransform = new ScaleTransform
            {
                CenterX = pivot.X,
                CenterY = pivot.Y,
                ScaleX = (stretch != TickMarkStretch.None) ? sizeMultiplier : 1,
                ScaleY = stretch == TickMarkStretch.Uniform ? sizeMultiplier : 1
            };

            var rotateTransform = new RotateTransform
            {
                CenterX = pivot.X,
                CenterY = pivot.Y,
                Angle = isHorizontal ? 90 : 0
            };

            // Offset tickmark so that pivot will be positioned at the proper offset
            switch (Alignment)
            {
                // Shifting by half the scaled width puts the tick's edge, not its centre, at the
                // offset; any other alignment leaves the pivot at the offset.
                case LinearTickMarkAlignment.BottomOrRight:
                    offset += pivot.X * scaleTransform.ScaleX;
                    break;
                case LinearTickMarkAlignment.TopOrLeft:
                    offset -= pivot.X * scaleTransform.ScaleX;
                    break;
            }

            var translateTransform = new TranslateTransform
            {
                X = -1 * pivot.X + (!isHorizontal ? offset : 0),
                Y = -1 * pivot.Y + (isHorizontal ? offset : 0)
            };

            var transform = new TransformGroup();
            transform.Children.Add(scaleTransform);
            transform.Children.Add(rotateTransform);
            transform.Children.Add(translateTransform);

            // For a split tick, the first of the pair moves back along the scale by spacing and
            // the second moves forward.
            if (values.Length == 2)
            {
                var spacingOffset = new TranslateTransform
                {
                    X = isHorizontal ? spacing * (i == 0 ? -1 : 1) : 0,
                    Y = !isHorizontal ? spacing * (i == 0 ? -1 : 1) : 0,
                };

                transform.Children.Add(spacingOffset);
            }

            tickmark.RenderTransform = transform;
            tickmark.SetValue(Canvas.LeftProperty, position.X);
            tickmark.SetValue(Canvas.TopProperty, position.Y);
        }

        /// <summary>
        /// Steps that are multiples of 10 are split into five parts and all others into halves: 20
        /// gives 4 and 25 gives 12.5.
        /// </summary>
        private double GetMinorStepSize(double stepSize)
        {
            return (stepSize % 10 == 0) ? stepSize / 5.0 : stepSize / 2.0;
        }

        /// <summary>
        /// Without colour stops the control's Background is used. Otherwise the alpha is cut to
        /// 66%, truncated, so 255 becomes 168. The relative mode needs Scale, which UpdateVisual
        /// has already checked.
        /// </summary>
        private Brush GetFill(double value)
        {
            ColorStopCollection colorStops = ColorStops;
            if (colorStops == null || colorStops.Count == 0)
            {
                return Background;
            }

            Color color = colorStops.GetColor(colorStops.MappingMode == ColorStopMappingMode.Absolute ? value : Scale.GetValueRatio(value));
            color.A = (byte)(color.A * 0.66);
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Like GetFill, but keeps the stop colour's full alpha and falls back to Foreground.
        /// </summary>
        private Brush GetStroke(double value)
        {
            ColorStopCollection colorStops = ColorStops;
            if (colorStops == null || colorStops.Count == 0)
            {
                return Foreground;
            }

            return new SolidColorBrush(colorStops.GetColor(colorStops.MappingMode == ColorStopMappingMode.Absolute ? value : Scale.GetValueRatio(value)));
        }

        private static Point GetPivot(FrameworkElement tickmark)
        {
            return !double.IsNaN(tickmark.Width) && !double.IsNaN(tickmark.Height)
                ? new Point(tickmark.Width / 2D, tickmark.Height / 2D)
                : new Point(tickmark.ActualWidth / 2D, tickmark.ActualHeight / 2D);
        }

        /// <summary>
        /// Loads templates until the collection reaches the index, so earlier elements are reused
        /// and indices are filled in order.
        /// </summary>
        private FrameworkElement GetOrCreateTickMark(int index, UIElementCollection tickmarks, DataTemplate template)
        {
            while (tickmarks.Count < index + 1)
            {
                FrameworkElement tickmark = template.LoadContent() as FrameworkElement;
                tickmark.DataContext = EmptyDataContext;
                tickmarks.Add(tickmark);
            }
            return (FrameworkElement)tickmarks[index];
        }

        private FrameworkElement GetOrCreateMajorTickMark(int index)
        {
            return GetOrCreateTickMark(index, majorTickmarkContainer.Children, MajorTickMarkTemplate);
        }

        private FrameworkElement GetOrCreateMinorTickMark(int index)
        {
            return GetOrCreateTickMark(index, minorTickmarkContainer.Children, MinorTickMarkTemplate);
        }

        /// <summary>
        /// Removes from the end until only the first index elements remain; an index of 0 clears
        /// the container.
        /// </summary>
        private void TrimTickMarks(int index, UIElementCollection tickmarks)
        {
            while (tickmarks.Count > index)
            {
                tickmarks.RemoveAt(tickmarks.Count - 1);
            }
        }

        private void TrimMajorTickMarks(int index)
        {
            TrimTickMarks(index, majorTickmarkContainer.Children);
        }

        private void TrimMinorTickMarks(int index)
        {
            TrimTickMarks(index, minorTickmarkContainer.Children);
        }

        /// <summary>
        /// A relative value is multiplied by the scale's actual height for this group, for example
        /// 0.1 of 50 gives 5; without a scale it is 0.
        /// </summary>
        private double GetActualValue(double value)
        {
            if (MappingMode == TickMarkMappingMode.Absolute)
            {
                return value;
            }

            LinearScale scale = Scale;
            if (scale == null)
            {
                return 0;
            }

            return scale.GetActualHeight(this) * value;
        }
    }
}
