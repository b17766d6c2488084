using System;
using System.Collections.Generic;
using System.Windows;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the scales, which map the values of a gauge to
    /// places in its layout.
    /// </summary>
    public abstract class Scale : DependencyObject
    {
        #region Public members

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(double),
            typeof(Scale),
            new PropertyMetadata(0.0, OnMinimumChanged));

        /// <summary>
        /// Gets or sets the lowest value of the scale.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale source = (Scale)o;
            source.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMinimumChanged(double oldValue, double newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(double),
            typeof(Scale),
            new PropertyMetadata(100.0, OnMaximumChanged));

        /// <summary>
        /// Gets or sets the highest value of the scale.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale source = (Scale)o;
            source.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMaximumChanged(double oldValue, double newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Identifies the CenterPoint dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register(
            "CenterPoint",
            typeof(Point),
            typeof(Scale),
            new PropertyMetadata(new Point(0.5, 0.5), OnCenterPointChanged));

        /// <summary>
        /// Gets or sets the center of the scale: a ratio of the width and height of the element
        /// that is laid out, or a point in device-independent units when the
        /// <see cref="MappingMode"/> is Absolute.
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        private static void OnCenterPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale source = (Scale)o;
            source.OnCenterPointChanged((Point)e.OldValue, (Point)e.NewValue);
        }

        private void OnCenterPointChanged(Point oldValue, Point newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Identifies the IsLogarithmic dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLogarithmicProperty = DependencyProperty.Register(
            "IsLogarithmic",
            typeof(bool),
            typeof(Scale),
            new PropertyMetadata(false, OnIsLogarithmicChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether values are mapped by their logarithm in
        /// <see cref="LogBase"/>.
        /// </summary>
        public bool IsLogarithmic
        {
            get { return (bool)GetValue(IsLogarithmicProperty); }
            set { SetValue(IsLogarithmicProperty, value); }
        }

        private static void OnIsLogarithmicChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale source = (Scale)o;
            source.OnIsLogarithmicChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnIsLogarithmicChanged(bool oldValue, bool newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Identifies the LogBase dependency property.
        /// </summary>
        public static readonly DependencyProperty LogBaseProperty = DependencyProperty.Register(
            "LogBase",
            typeof(double),
            typeof(Scale),
            new PropertyMetadata(10.0, OnLogBaseChanged));

        /// <summary>
        /// Gets or sets the base of the logarithm of a logarithmic scale.
        /// </summary>
        public double LogBase
        {
            get { return (double)GetValue(LogBaseProperty); }
            set { SetValue(LogBaseProperty, value); }
        }

        private static void OnLogBaseChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale source = (Scale)o;
            source.OnLogBaseChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnLogBaseChanged(double oldValue, double newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Identifies the MappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty MappingModeProperty = DependencyProperty.Register(
            "MappingMode",
            typeof(ScaleMappingMode),
            typeof(Scale),
            new PropertyMetadata(ScaleMappingMode.RelativeToBounds, OnMappingModeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether the measures of the scale are in
        /// device-independent units or relative to the bounds of the element that is laid out.
        /// </summary>
        public ScaleMappingMode MappingMode
        {
            get { return (ScaleMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale source = (Scale)o;
            source.OnMappingModeChanged((ScaleMappingMode)e.OldValue, (ScaleMappingMode)e.NewValue);
        }

        private void OnMappingModeChanged(ScaleMappingMode oldValue, ScaleMappingMode newValue)
        {
            OnScaleChanged();
        }

        /// <summary>
        /// Occurs when a property of the scale changes.
        /// </summary>
        public event EventHandler ScaleChanged;

        /// <summary>
        /// Gets where a value lies on the scale, from 0 at the <see cref="Minimum"/> to 1 at the
        /// <see cref="Maximum"/>; on a logarithmic scale, where its logarithm lies.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The ratio of the value; 0 if the scale has no range.</returns>
        public double GetValueRatio(double value)
        {
            double minimum = Minimum;
            double maximum = Maximum;
            if (maximum == minimum)
            {
                return 0;
            }

            if (IsLogarithmic)
            {
                double logBase = LogBase;
                double logMinimum = Math.Log(minimum, logBase);
                return (Math.Log(value, logBase) - logMinimum) / (Math.Log(maximum, logBase) - logMinimum);
            }

            return (value - minimum) / (maximum - minimum);
        }

        /// <summary>
        /// Gets a value held within the <see cref="Minimum"/> and the <see cref="Maximum"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value, or the end of the scale that it passes.</returns>
        public double GetBoundedValue(double value)
        {
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }

        /// <summary>
        /// Gets the center of the scale relative to an element, as expressed by the
        /// <see cref="MappingMode"/>.
        /// </summary>
        /// <param name="relativeTo">The element whose ActualWidth and ActualHeight the
        /// <see cref="CenterPoint"/> is a ratio of.</param>
        /// <returns>The center of the scale in device-independent units.</returns>
        public Point GetActualCenterPoint(FrameworkElement relativeTo)
        {
            if (relativeTo == null)
            {
                throw new ArgumentNullException("relativeTo");
            }

            Point centerPoint = CenterPoint;
            if (MappingMode == ScaleMappingMode.Absolute)
            {
                return centerPoint;
            }

            return new Point(centerPoint.X * relativeTo.ActualWidth, centerPoint.Y * relativeTo.ActualHeight);
        }

        /// <summary>
        /// Gets the round step size of the whole scale for an element.
        /// </summary>
        /// <param name="relativeTo">The element that the steps are laid out in.</param>
        /// <returns>The step size; 0 if there is no step yet.</returns>
        public double GetStepSize(FrameworkElement relativeTo)
        {
            return GetStepSize(relativeTo, Minimum, Maximum, 1);
        }

        /// <summary>
        /// Gets the round step size (1, 2 or 5 times a power of ten) of a range of values for
        /// at most as many steps as the element has room for.
        /// </summary>
        /// <param name="relativeTo">The element that the steps are laid out in.</param>
        /// <param name="minimum">The lowest value of the range.</param>
        /// <param name="maximum">The highest value of the range.</param>
        /// <param name="scaleFactor">The divisor applied to the step count.</param>
        /// <returns>The step size; 0 if there is no element, it has no room for a step yet, or
        /// the range is empty.</returns>
        public double GetStepSize(FrameworkElement relativeTo, double minimum, double maximum, double scaleFactor)
        {
            if (relativeTo == null)
            {
                return 0;
            }

            return GetRoundStepSize(maximum - minimum, GetMaximumStepCount(relativeTo, scaleFactor));
        }

        /// <summary>
        /// Gets the values at which the steps of the scale stand: the <see cref="Minimum"/>,
        /// each multiple of the step size within the scale (each power of <see cref="LogBase"/>
        /// on a logarithmic scale), the <see cref="Maximum"/>, and the value of each color stop
        /// of the element within the scale.
        /// </summary>
        /// <param name="relativeTo">The element that the steps are laid out in; its color stops
        /// are used where it is an <see cref="IColorStopComponent"/>.</param>
        /// <param name="stepSize">The step size; 0 gives no steps.</param>
        /// <returns>The values, sorted and without repeats.</returns>
        public IEnumerable<double> GetSteps(FrameworkElement relativeTo, double stepSize)
        {
            SortedSet<double> steps = new SortedSet<double>();
            if (stepSize == 0)
            {
                return steps;
            }

            double minimum = Minimum;
            double maximum = Maximum;
            steps.Add(minimum);
            steps.Add(maximum);

            if (IsLogarithmic)
            {
                double logBase = LogBase;
                double first = Math.Ceiling(Math.Round(Math.Log(minimum, logBase), 9));
                double last = Math.Floor(Math.Round(Math.Log(maximum, logBase), 9));
                for (double power = first; !double.IsInfinity(first) && power <= last; power++)
                {
                    steps.Add(Math.Pow(logBase, power));
                }
            }
            else
            {
                for (double index = Math.Ceiling(minimum / stepSize); index * stepSize <= maximum; index++)
                {
                    steps.Add(GetStepValue(index, stepSize));
                }
            }

            IColorStopComponent component = relativeTo as IColorStopComponent;
            ColorStopCollection colorStops = component != null ? component.ColorStops : null;
            if (colorStops != null)
            {
                foreach (ColorStop stop in colorStops)
                {
                    double value = colorStops.GetValue(stop, minimum, maximum);
                    if (value >= minimum && value <= maximum)
                    {
                        steps.Add(value);
                    }
                }
            }

            return steps;
        }

        #endregion Public members

        #region Protected members

        /// <summary>
        /// Raises the <see cref="ScaleChanged"/> event.
        /// </summary>
        protected void OnScaleChanged()
        {
            EventHandler handler = ScaleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the largest number of steps for which an element has room.
        /// </summary>
        /// <param name="relativeTo">The element that the steps are laid out in.</param>
        /// <param name="scaleFactor">The divisor applied to the step count.</param>
        /// <returns>The number of steps.</returns>
        protected abstract int GetMaximumStepCount(FrameworkElement relativeTo, double scaleFactor);

        #endregion Protected members

        #region Internal members

        /// <summary>
        /// Gets the round step size (1, 2 or 5 times a power of ten) that divides a range into
        /// at most a number of steps.
        /// </summary>
        /// <param name="range">The size of the range.</param>
        /// <param name="count">The largest number of steps.</param>
        /// <returns>The step size; 0 if the range or the count is 0.</returns>
        internal static double GetRoundStepSize(double range, int count)
        {
            if (range == 0 || count <= 0)
            {
                return 0;
            }

            double roughStep = Math.Abs(range) / count;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(roughStep)));
            foreach (double multiple in new double[] { 1, 2, 5 })
            {
                if (multiple * magnitude >= roughStep)
                {
                    return multiple * magnitude;
                }
            }
            return 10 * magnitude;
        }

        /// <summary>
        /// Gets a multiple of a step size, rounded to the step's precision so that no error of
        /// binary fractions shows (0.3 and not 0.30000000000000004).
        /// </summary>
        /// <param name="index">The number of steps.</param>
        /// <param name="stepSize">The step size.</param>
        /// <returns>The value of the multiple.</returns>
        internal static double GetStepValue(double index, double stepSize)
        {
            int decimals = Math.Min(15, Math.Max(0, 1 - (int)Math.Floor(Math.Log10(Math.Abs(stepSize)))));
            return Math.Round(index * stepSize, decimals);
        }

        #endregion Internal members
    }
}
