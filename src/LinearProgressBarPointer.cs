using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A pointer on a LinearGauge's LinearScale that displays as a
    /// progress bar.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class LinearProgressBarPointer : LinearPointer
    {
        private bool templateApplied = false;

        private Grid layoutRoot;
        private Canvas pointerContainer;

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(LinearProgressBarPointer), new PropertyMetadata(0d, new PropertyChangedCallback(OnSizeChanged)));

        /// <summary>
        /// Overriding the default style key makes the control pick up its own theme template, which
        /// must supply the "LayoutRoot" grid that OnApplyTemplate casts and adds to.
        /// </summary>
        static LinearProgressBarPointer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearProgressBarPointer), new FrameworkPropertyMetadata(typeof(LinearProgressBarPointer)));
        }

        /// <summary>
        /// Initializes a new instance of the LinearProgressBarPointer class.
        /// </summary>
        public LinearProgressBarPointer()
        {
        }

        /// <summary>
        /// Gets and sets the height or width of the progress bar before
        /// mapping.
        /// </summary>
        /// <remarks>
        /// This property is used with the MappingMode to support two types
        /// of progress sizes: absolute and relative to the scale.
        /// 
        /// In Absolute mode, Size is the actual height or width (in device-
        /// independent pixels).
        /// 
        /// In RelativeToScale mode, Size is ratio of the height or width of the scale
        /// (Scale.Size) this pointer moves along. For example, a Size of 0.5
        /// indicates 50% of the scale's height or width.
        /// 
        /// To get the actual size of a progress bar, use the ActualSize property.
        /// </remarks>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearProgressBarPointer pointer = (LinearProgressBarPointer)o;
            pointer.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Any change to Size redraws the bar, because segment thickness in RelativeToScale mode is
        /// derived from it.
        /// </summary>
        private void OnSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets the actual height or width of the bar before offset.
        /// </summary>
        /// <remarks>
        /// To get the actual height of the range, use the ActualHeight
        /// property, which is inherited from FrameworkElement.
        /// 
        /// To get the actual size of the range, use the ActualSize property.
        /// 
        /// To get the actual offset of the range, use the ActualOffset
        /// property.
        /// </remarks>
        public double ActualSize
        {
            // In Absolute mode Size is returned as is. Otherwise it is a ratio of the scale's
            // cross dimension, so 0.5 on a scale 40 units thick gives 20. With no scale the result
            // is 0.
            get
            {
                if (MappingMode == PointerMappingMode.Absolute)
                {
                    return Size;
                }
                else
                {
                    LinearScale scale = Scale;
                    if (scale == null) return 0;

                    return scale.GetActualHeight(this) * Size;
                }
            }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            // Cleared before the base call so that an UpdateVisual running while the template is
            // swapped takes the early exit instead of using containers that are not yet in place.
            templateApplied = false;

            // Unloaded the template if present
            base.OnApplyTemplate();

            // Cache new template values
            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");

            // Create new visual elements
            pointerContainer = new Canvas();

            // Add elements to template
            layoutRoot.Children.Add(pointerContainer);

            // Set only after the container is in the layout root, because UpdateVisual then
            // creates segments inside it.
            templateApplied = true;
            UpdateVisual();
        }

        /// <inheritdoc />
        protected override void UpdateVisual()
        {
            base.UpdateVisual();
            LinearScale scale = Scale;

            // Cancel if template is not applied or TickBar cannot be added to
            // the template.  Also cancel if there is no or invalid Scale.
            if (!templateApplied || scale == null)
            {
                TrimBarSegments(0);
                return;
            }

            // Each segment covers a fifth of a scale step. A step of 10 on a 0–100 scale gives
            // segments of 2 value units, which makes 50 segments. A zero step is caught below,
            // before it becomes a divisor.
            double stepSize = scale.GetStepSize(this) / 5;

            // If there is no current step size, aka no bar can be shown,
            // cancel.
            if (stepSize == 0)
            {
                TrimBarSegments(0);
                return;
            }

            bool horizontal = scale.Orientation == Orientation.Horizontal;
            bool reversed = scale.IsReversed;
            // Fixed gap, in device-independent pixels, left between neighbouring segments.
            double paddingSize = 2;

            double minimum = scale.Minimum;
            double maximum = scale.Maximum;


            double boundedValue = scale.GetBoundedValue(ActualValue);
            double valueRatio = scale.GetValueRatio(boundedValue);

            double offset = ActualOffset;
            Size relativeSize = scale.GetActualSize(this);
            // BottomOrRight and TopOrLeft move the bar by half the scale's cross dimension. That
            // is its Height when horizontal and its Width when vertical. Other alignments keep
            // ActualOffset unchanged.
            switch (Alignment)
            {
                case LinearPointerAlignment.BottomOrRight:
                    offset += (horizontal ? relativeSize.Height : relativeSize.Width) / 2;
                    break;

                case LinearPointerAlignment.TopOrLeft:
                    offset -= (horizontal ? relativeSize.Height : relativeSize.Width) / 2;
                    break;
            }

            // A partial last step still counts as a whole segment: a 0–99 range with step 2 gives
            // Ceiling(49.5) = 50.
            int barCount = (int)Math.Ceiling((maximum - minimum) / stepSize);
            // Any nonzero ratio lights at least one segment, and a ratio of 1 lights all of them.
            // With 50 segments, a ratio of 0.5 gives Floor(0.5 * 49) + 1 = 25.
            int filledBarCount = valueRatio == 0 ? 0 : (int)Math.Floor(valueRatio * (barCount - 1)) + 1;

            // n segments and n - 1 gaps together fill the scale length. For a width of 500, n = 50
            // and a gap of 2, each segment is 502 / 50 - 2 = 8.04, and 50 * 8.04 + 49 * 2 = 500.
            double rectangleWidth = horizontal ?
                (relativeSize.Width + paddingSize) / barCount - paddingSize :
                relativeSize.Width;
            double rectangleHeight = horizontal ?
                relativeSize.Height :
                (relativeSize.Height + paddingSize) / barCount - paddingSize;

            // This is the signed distance from one segment to the next. It matches the direction
            // used by LinearScale.GetPoint: rightwards, or leftwards when reversed, on a
            // horizontal scale, and upwards (negative Y), or downwards when reversed, on a
            // vertical one.
            Point thicknessShift = horizontal ?
                new Point((rectangleWidth + paddingSize) * (reversed ? -1 : 1), 0) :
                new Point(0, (rectangleHeight + paddingSize) * (!reversed ? -1 : 1));

            Point startCenter = scale.GetPoint(this, minimum);
            Rectangle rectangle;
            for (int i = 0; i < filledBarCount; i++)
            {
                rectangle = GetOrCreateBarSegment(i);

                double factor = i;
                double thicknessShiftXByFactor = thicknessShift.X * factor;
                double thicknessShiftYByFactor = thicknessShift.Y * factor;

                if (horizontal)
                {
                    // The size is taken from the rounded positions of both edges rather than
                    // rounding the size itself, so rounding errors do not build up along the bar.
                    // With a pitch of 10.4, the widths come out as 10 - 0 - 2 = 8 and then 21 - 10
                    // - 2 = 9.
                    rectangle.Width = Math.Abs(Math.Round(thicknessShift.X * (factor + 1)) - Math.Round(thicknessShiftXByFactor)) - paddingSize;
                    rectangle.Height = relativeSize.Height;
                }
                else
                {
                    rectangle.Width = relativeSize.Width;
                    rectangle.Height = Math.Abs(Math.Round(thicknessShift.Y * (factor + 1)) - Math.Round(thicknessShiftYByFactor)) - paddingSize;
                }

                Point pivot = rectangle.GetPivot();
                // Along the scale, a segment that grows towards lower coordinates is moved back by
                // its own length so that it extends away from its anchor. Across the scale, the
                // pivot coordinate is subtracted and the alignment offset is added.
                rectangle.RenderTransform = new TranslateTransform()
                {
                    X = Math.Round(horizontal ? (!reversed ? 0 : -1 * rectangle.Width) : -1 * pivot.X + offset),
                    Y = Math.Round(!horizontal ? (reversed ? 0 : -1 * rectangle.Height) : -1 * pivot.Y + offset),
                };
                // The anchor is the point of the scale minimum plus i pitches, rounded to whole
                // pixels so that segment edges stay sharp.
                rectangle.SetValue(Canvas.LeftProperty, Math.Round(startCenter.X + thicknessShiftXByFactor));
                rectangle.SetValue(Canvas.TopProperty, Math.Round(startCenter.Y + thicknessShiftYByFactor));
            }

            // Removes segments left over from a larger previous value.
            TrimBarSegments(filledBarCount);
        }

        /// <summary>
        /// Reuses existing rectangles and appends new ones until the index exists. Returns null
        /// when there is no container yet. Each new fill is bound one-way to Brush on Context, so
        /// colour changes need no redraw.
        /// </summary>
        Rectangle GetOrCreateBarSegment(int index)
        {
            if (pointerContainer != null)
            {
                UIElementCollection children = pointerContainer.Children;

                while (children.Count <= index)
                {
                    Binding brushBinding = new Binding()
                    {
                        Path = new PropertyPath("Brush"),
                        Source = Context,
                        Mode = BindingMode.OneWay
                    };

                    Rectangle rectangle = new Rectangle();
                    rectangle.SetBinding(Rectangle.FillProperty, brushBinding);

                    children.Add(rectangle);
                }

                return (Rectangle)children[index];
            }

            return null;
        }

        /// <summary>
        /// Removes children from the end until at most index remain: 0 clears them all, and a
        /// larger index leaves the collection unchanged.
        /// </summary>
        void TrimBarSegments(int index)
        {
            if (pointerContainer != null)
            {
                UIElementCollection children = pointerContainer.Children;

                while (children.Count > index)
                {
                    children.RemoveAt(children.Count - 1);
                }
            }
        }
    }
}
