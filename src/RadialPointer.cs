/*
 * Base class for pointers on a radial scale. It follows the attached RadialScale through its
 * ScaleChanged event and, on each change, redraws the pointer and refreshes the context brush.
 * When animation is on and the scale range changes, it first moves the displayed value so it keeps
 * the same relative position in the new range. It also picks the pointer brush from PointerBrush
 * or from ColorStops.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// RadialPointer provides an abstract base class for pointers which indicate
    /// values on a radial scale.
    /// </summary>
    public abstract class RadialPointer : Pointer
    {
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(RadialScale),
            typeof(RadialPointer),
            new PropertyMetadata(null, OnScaleChanged));

        /// <summary>
        /// Last scale range with Minimum different from Maximum; both stay NaN until such a scale
        /// is seen, and while NaN no remapping happens.
        /// </summary>
        private double oldMinimum = double.NaN;
        private double oldMaximum = double.NaN;

        public RadialPointer()
            : base()
        {
        }

        public RadialScale Scale
        {
            get { return (RadialScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialPointer source = (RadialPointer)o;
            source.OnScaleChanged((RadialScale)e.OldValue, (RadialScale)e.NewValue);
        }

        /// <summary>
        /// Moves the ScaleChanged subscription from the old scale to the new one, so only the
        /// current scale can trigger updates, then refreshes at once.
        /// </summary>
        private void OnScaleChanged(RadialScale oldValue, RadialScale newValue)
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

        /// <summary>
        /// Example of the remap: old range 0..100 with ActualValue 25 gives a ratio of 0.25, so in
        /// a new range 0..200 the pointer is set to 50 and keeps its place on the dial. A new range
        /// where Minimum equals Maximum is not stored, so the next remap starts from the last
        /// usable range and the ratio never divides by zero.
        /// </summary>
        protected virtual void OnScaleChanged()
        {
            RadialScale scale = Scale;
            if (scale != null)
            {
                double newMinimum = scale.Minimum;
                double newMaximum = scale.Maximum;
                if (EnableAnimation && !(double.IsNaN(oldMinimum) || double.IsNaN(oldMaximum)))
                {
                    if (newMinimum != oldMinimum || newMaximum != oldMaximum)
                    {
                        if (oldMaximum != oldMinimum)
                        {
                            double currentActualValue = ActualValue;
                            double ratio = (currentActualValue - oldMinimum) / (oldMaximum - oldMinimum);
                            double newActualValue = newMinimum + (newMaximum - newMinimum) * ratio;
                            SetActualValue(newActualValue, Value);
                        }
                    }
                }

                if (newMaximum != newMinimum)
                {
                    oldMinimum = newMinimum;
                    oldMaximum = newMaximum;
                }

                // The brush is refreshed here because in relative colour-stop mode the colour
                // depends on the scale range.
                if (Context != null)
                {
                    Context.Brush = GetPointerBrush();
                }
            }
            UpdateVisual();
        }

        /// <summary>
        /// A relative Offset is a fraction of the scale's actual radius for this pointer, for
        /// example 0.5 with radius 100 gives 50; without a scale it is 0.
        /// </summary>
        public double ActualOffset
        {
            get
            {
                if (MappingMode == PointerMappingMode.Absolute)
                {
                    return Offset;
                }

                RadialScale scale = Scale;
                if (scale == null)
                {
                    return 0;
                }

                return scale.GetActualRadius(this) * Offset;
            }
        }

        /// <summary>
        /// Order of choice: an explicit PointerBrush wins; otherwise the colour at ActualValue from
        /// ColorStops, mapped through the scale ratio in relative mode; with no scale or no stops
        /// the pointer is transparent.
        /// </summary>
        protected override Brush GetPointerBrush()
        {
            Brush pointerBrush = PointerBrush;
            if (pointerBrush != null)
            {
                return pointerBrush;
            }

            double value = ActualValue;
            var scale = Scale;
            var colorStops = ColorStops;
            if (scale == null || colorStops == null || colorStops.Count == 0)
            {
                return new SolidColorBrush(Colors.Transparent);
            } 
            else 
            {
                return new SolidColorBrush {  Color = colorStops.GetColor(colorStops.MappingMode == ColorStopMappingMode.Relative ? scale.GetValueRatio(value) : value) };
            }
        }
    }
}
