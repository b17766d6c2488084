using System;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A Scale that displays graphically on a LinearGauge in a linear
    /// orientation.
    /// </summary>
    public class LinearScale : Scale
    {
        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LinearScale), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(OnOrientationChanged)));

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(Size), typeof(LinearScale), new PropertyMetadata(Size.Empty, new PropertyChangedCallback(OnSizeChanged)));

        /// <summary>
        /// Identifies the IsReversed dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReversedProperty = DependencyProperty.Register("IsReversed", typeof(bool), typeof(LinearScale), new PropertyMetadata(false, new PropertyChangedCallback(OnIsReversedChanged)));

        /// <summary>
        /// Initializes a new instance of the LinearScale class.
        /// </summary>
        public LinearScale()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the orientation of the LinearScale.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearScale scale = (LinearScale)o;
            scale.OnOrientationChanged((Orientation)e.OldValue, (Orientation)e.NewValue);
        }

        /// <summary>
        /// Orientation, Size and IsReversed all go through OnScaleChanged, so a change to any of
        /// them is handled in the same way.
        /// </summary>
        private void OnOrientationChanged(Orientation oldValue, Orientation newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Gets or sets the width and height of the LinearScale: ratios of the
        /// width and height of the element that is laid out, or a size in
        /// device-independent units when the MappingMode is Absolute.
        /// 
        /// The pointers, ranges, tick marks and annotations whose mapping mode
        /// is RelativeToScale take their measures as ratios of this size.
        /// </summary>
        public Size Size
        {
            get
            {
                return (Size)GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
            }
        }

        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearScale scale = (LinearScale)o;
            scale.OnSizeChanged((Size)e.OldValue, (Size)e.NewValue);
        }

        private void OnSizeChanged(Size oldValue, Size newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Gets or sets a value indicating whether ticks and labels are ordered
        /// backwards.
        /// </summary>
        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }

        private static void OnIsReversedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearScale scale = (LinearScale)o;
            scale.OnIsReversedChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnIsReversedChanged(bool oldValue, bool newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Gets the actual width and height, with respect to the specified
        /// relativeTo object, the Scale will rendered at.
        /// </summary>
        /// <param name="relativeTo">The framework element to use for determining
        /// ratio based measures.</param>
        /// <returns>
        /// The  width and height that the scale will actually be rendered at.
        /// </returns>
        public Size GetActualSize(FrameworkElement relativeTo)
        {
            // Precondition checks
            if (relativeTo == null) throw new ArgumentNullException("relativeTo");

            // Callers pass the element being drawn, so relative sizes scale with that element's
            // own ActualWidth and ActualHeight. A Size of (0.8, 0.1) on a 500×200 element gives
            // 400×20.
            Size scaleSize = Size;

            // Mapping mode checking
            if (MappingMode == ScaleMappingMode.Absolute)
            {
                return new Size(scaleSize.Width, scaleSize.Height);
            }
            else
            {
                return new Size(scaleSize.Width * relativeTo.ActualWidth, scaleSize.Height * relativeTo.ActualHeight);
            }
        }

        /// <summary>
        /// Gets the actual length of the LinearScale, with respect to the specified
        /// relativeTo object and the Orientation, the Scale will rendered at.
        /// </summary>
        /// <param name="relativeTo">The framework element to use for determining
        /// ratio based measures.</param>
        /// <returns>
        /// The length that the scale will actually be rendered at.
        /// </returns>
        public double GetActualLength(FrameworkElement relativeTo)
        {
            // Precondition checks
            if (relativeTo == null) throw new ArgumentNullException("relativeTo");

            // "Length" is the dimension along the orientation: the width when horizontal, the
            // height when vertical.
            Size scaleSize = GetActualSize(relativeTo);

            // Orientation checking
            if (Orientation == Orientation.Horizontal)
            {
                return scaleSize.Width;
            }
            else
            {
                return scaleSize.Height;
            }
        }

        /// <summary>
        /// Gets the actual height of the LinearScale, with respect to the specified
        /// relativeTo object and the Orientation, the Scale will rendered at.
        /// </summary>
        /// <param name="relativeTo">The framework element to use for determining
        /// ratio based measures.</param>
        /// <returns>
        /// The height that the scale will actually be rendered at.
        /// </returns>
        public double GetActualHeight(FrameworkElement relativeTo)
        {
            // Precondition checks
            if (relativeTo == null) throw new ArgumentNullException("relativeTo");

            // "Height" is always the cross dimension, so a vertical scale returns its width.
            // Pointer and range thickness is derived from this.
            Size scaleSize = GetActualSize(relativeTo);

            // Orientation checking
            if (Orientation == Orientation.Horizontal)
            {
                return scaleSize.Height;
            }
            else
            {
                return scaleSize.Width;
            }
        }

        /// <summary>
        /// Gets the point on the LinearScale that is respecitve to the
        /// specified offset, orientation, and IsReversed property.
        /// </summary>
        /// <param name="relativeTo">The framework element to use for
        /// determining ratio based measures.</param>
        /// <param name="value">The value used to calculate the output
        /// point.</param>
        /// <returns>
        /// A point, relative to relativeTo, that is the GetActualSize/2 shifted
        /// by the GetValueRatio * GetActualLength the Orientation direction and
        /// IsReversed.
        /// 
        /// This is used when positioning things such as tick marks and ranges.
        /// </returns>
        public Point GetPoint(FrameworkElement relativeTo, double value)
        {
            Point center = GetActualCenterPoint(relativeTo);
            double length = GetActualLength(relativeTo);

            // A scale with zero length maps every value onto the centre point.
            if (length == 0)
            {
                return center;
            }

            bool horizontal = Orientation == Orientation.Horizontal;
            bool reversed = IsReversed;

            double ratio = GetValueRatio(value);

            // Screen Y grows downwards, so an unreversed vertical scale uses -1 to put higher
            // values higher up. A reversed horizontal scale uses -1 to grow leftwards.
            double sign = reversed && horizontal
                || !reversed && !horizontal ? -1 : 1;
            // The centre corresponds to a ratio of 0.5. With a length of 400, ratio 0 shifts by
            // -200 and ratio 1 by +200 before the sign is applied.
            double shift = sign * length * (ratio - .5);

            return new Point()
            {
                X = horizontal ? center.X + shift : center.X,
                Y = !horizontal ? center.Y + shift : center.Y
            };
        }

        /// <inheritdoc />
        protected override int GetMaximumStepCount(FrameworkElement relativeTo, double scaleFactor)
        {
            // Allows one step per 100 * scaleFactor pixels of length, so a length of 400 with a
            // factor of 1 gives 4. A length below 50 with a factor of 1 rounds to 0.
            return (int)Math.Round(GetActualLength(relativeTo) / (100 * scaleFactor));
        }

        //////////////////////////////////////////////////////////////////
        //  PRIVATE CODE
        //////////////////////////////////////////////////////////////////

        internal LinearScale Clone()
        {
            // Only these properties are copied, and they are copied as current values, so bindings
            // on the source are not carried over.
            return new LinearScale()
            {
                CenterPoint = CenterPoint,
                IsLogarithmic = IsLogarithmic,
                LogBase = LogBase,
                MappingMode = MappingMode,
                Maximum = Maximum,
                Minimum = Minimum,
                Size = Size,
                IsReversed = IsReversed,
                Orientation = Orientation,
            };
        }
    }
}
