using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;


namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a linear pointer that is used by the pointer group.
    /// </summary>
    public abstract class LinearPointer : Pointer, ILinearPointer
    {
        /// <summary>
        /// Last range with max different from min. Both stay NaN until one is seen, which turns off
        /// rescaling on range change.
        /// </summary>
        private double oldMinimum = double.NaN;
        private double oldMaximum = double.NaN;

        #region Public members

        /// <summary>
        /// Identifies the Scale dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(LinearScale),
            typeof(LinearPointer),
            new PropertyMetadata(null, OnScaleChanged));

        /// <summary>
        /// Gets or sets a <see cref="LinearScale"/> that represents the scale that the pointer is based on.
        /// </summary>
        public LinearScale Scale
        {
            get { return (LinearScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearPointer source = (LinearPointer)o;
            source.OnScaleChanged((LinearScale)e.OldValue, (LinearScale)e.NewValue);
        }

        private void OnScaleChanged(LinearScale oldValue, LinearScale newValue)
        {
            // Detach old handler.
            if (oldValue != null)
            {
                oldValue.ScaleChanged -= OnScaleChanged;
            }

            // Attach new handler.
            if (newValue != null)
            {
                newValue.ScaleChanged += OnScaleChanged;
            }

            OnScaleChanged();
        }

        /// <summary>
        /// Called when the scale changed.
        /// </summary>
        /// <param name="sender">The object triggering the "ScaleChanged" event.</param>
        /// <param name="e">EventArgs.</param>
        void OnScaleChanged(object sender, System.EventArgs e)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Called when the scale changed.
        /// </summary>
        protected virtual void OnScaleChanged()
        {
            LinearScale scale = Scale;

            if (scale != null)
            {
                double min = scale.Minimum;
                double max = scale.Maximum;

                // When an animated pointer's range changes, the pointer keeps its relative
                // position; e.g. 25 on 0..100 becomes 50 on 0..200. Value is passed as the target.
                if (EnableAnimation && !double.IsNaN(oldMinimum) && !double.IsNaN(oldMaximum))
                {
                    if (min != oldMinimum || max != oldMaximum)
                    {
                        // A zero-width old range is skipped because the ratio would divide by
                        // zero.
                        if (oldMaximum != oldMinimum)
                        {
                            double currentActualValue = ActualValue;

                            double ratio = (currentActualValue - oldMinimum) / (oldMaximum - oldMinimum);
                            double newActualValue = min + (max - min) * ratio;

                            SetActualValue(newActualValue, Value);
                        }
                    }
                }

                // A collapsed range is not recorded, so it never becomes the baseline for the next
                // rescale.
                if (max != min)
                {
                    oldMinimum = min;
                    oldMaximum = max;
                }

                // The brush is recomputed because relative color stops depend on the scale's
                // range.
                if (Context != null)
                {
                    Context.Brush = GetPointerBrush();
                }
            }

            // Runs even without a scale.
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Alignment dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment",
            typeof(LinearPointerAlignment),
            typeof(LinearPointer),
            new PropertyMetadata(LinearPointerAlignment.BottomOrRight, OnAlignmentChanged));

        /// <summary>
        /// Gets or sets a value that determines the alignment of the pointer.
        /// </summary>
        public LinearPointerAlignment Alignment
        {
            get { return (LinearPointerAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearPointer source = (LinearPointer)o;
            source.OnAlignmentChanged((LinearPointerAlignment)e.OldValue, (LinearPointerAlignment)e.NewValue);
        }

        /// <summary>
        /// Called when the alignment changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnAlignmentChanged(LinearPointerAlignment oldValue, LinearPointerAlignment newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets the distance from the scale axis to the pointer, independent of <see cref="MappingMode"/>.
        /// Returns <see cref="Offset"/> if the mapping mode is absolute.
        /// </summary>
        public double ActualOffset
        {
            get
            {
                if (MappingMode == PointerMappingMode.Absolute)
                {
                    return Offset;
                }

                LinearScale scale = Scale;

                if (scale == null)
                {
                    return 0;
                }

                // In relative mode Offset is a fraction of the scale's actual height; without a
                // scale it is 0.
                return scale.GetActualHeight(this) * Offset;
            }
        }

        /// <summary>
        /// Returns a System.Windows.Media.Brush that represents the 
        /// color to use when rendering the pointer.
        /// </summary>
        protected override Brush GetPointerBrush()
        {
            Brush brush = PointerBrush;

            // An explicit PointerBrush always wins over color stops.
            if (brush != null)
            {
                return brush;
            }

            double value = ActualValue;
            Scale scale = Scale;
            ColorStopCollection colorStops = ColorStops;

            if (scale == null || colorStops == null || colorStops.Count == 0)
            {
                // Transparent when there is no scale or no color stops to pick from.
                return new SolidColorBrush(Colors.Transparent);
            }

            return new SolidColorBrush
            {
                Color = colorStops.GetColor((colorStops.MappingMode == ColorStopMappingMode.Relative) ? scale.GetValueRatio(value) : value)
            };
        }

        #endregion Public members
    }
}
