using System;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the gauges, which hold the value, the range and the
    /// color stops that their parts show.
    /// </summary>
    public abstract class Gauge : Control, IGauge
    {
        private static readonly Uri ThemeUri = new Uri("/ComponentArt.Win.DataVisualization.Gauges;component/Themes/Gauges.xaml", UriKind.Relative);

        #region Public members

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(Gauge),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the value that the gauge's pointers show.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(double),
            typeof(Gauge),
            new PropertyMetadata(0.0, OnMinimumChanged));

        /// <summary>
        /// Gets or sets the lowest value of the gauge.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge source = (Gauge)o;
            source.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMinimumChanged(double oldValue, double newValue)
        {
            RebuildActualsAndColorStops();
        }

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(double),
            typeof(Gauge),
            new PropertyMetadata(100.0, OnMaximumChanged));

        /// <summary>
        /// Gets or sets the highest value of the gauge.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge source = (Gauge)o;
            source.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMaximumChanged(double oldValue, double newValue)
        {
            RebuildActualsAndColorStops();
        }

        private static readonly DependencyPropertyKey ActualMinimumPropertyKey = DependencyProperty.RegisterReadOnly(
            "ActualMinimum",
            typeof(double),
            typeof(Gauge),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the ActualMinimum dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualMinimumProperty = ActualMinimumPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the lowest value of the gauge's scale: the <see cref="Minimum"/> moved down to a
        /// whole step.
        /// </summary>
        public double ActualMinimum
        {
            get { return (double)GetValue(ActualMinimumProperty); }
        }

        private static readonly DependencyPropertyKey ActualMaximumPropertyKey = DependencyProperty.RegisterReadOnly(
            "ActualMaximum",
            typeof(double),
            typeof(Gauge),
            new PropertyMetadata(100.0));

        /// <summary>
        /// Identifies the ActualMaximum dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualMaximumProperty = ActualMaximumPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the highest value of the gauge's scale: the <see cref="Maximum"/> moved up to a
        /// whole step.
        /// </summary>
        public double ActualMaximum
        {
            get { return (double)GetValue(ActualMaximumProperty); }
        }

        /// <summary>
        /// Identifies the EnableAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register(
            "EnableAnimation",
            typeof(bool),
            typeof(Gauge),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that determines whether the pointers move to a new value by animation.
        /// </summary>
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        /// <summary>
        /// Identifies the EnableAnimationOnLoad dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationOnLoadProperty = DependencyProperty.Register(
            "EnableAnimationOnLoad",
            typeof(bool),
            typeof(Gauge),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that determines whether the pointers move from the low end of the
        /// scale to their value by animation when they are loaded.
        /// </summary>
        public bool EnableAnimationOnLoad
        {
            get { return (bool)GetValue(EnableAnimationOnLoadProperty); }
            set { SetValue(EnableAnimationOnLoadProperty, value); }
        }

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(Gauge),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color stops that the gauge's parts are painted with, unless a part has its own.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        /// <summary>
        /// Called when the gauge's theme is updated: puts the theme's resources into the gauge's
        /// <see cref="FrameworkElement.Resources"/>, where the gauge's style and the overrides of
        /// this method find the scale and the parts that fit the gauge's type or orientation.
        /// </summary>
        public virtual void OnThemeUpdated()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = ThemeUri });
        }

        #endregion Public members

        #region Protected members

        /// <summary>
        /// Raises the Initialized event, after the theme is put into the gauge's resources so that
        /// the gauge's style finds them.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            OnThemeUpdated();
            base.OnInitialized(e);
        }

        /// <summary>
        /// Sets the <see cref="ActualMinimum"/> and <see cref="ActualMaximum"/> to the
        /// <see cref="Minimum"/> and <see cref="Maximum"/>, on a linear scale moved outward to the nearest
        /// multiples of the default step size, and gives the gauge a default list of color stops while it has none.
        /// </summary>
        protected void RebuildActualsAndColorStops()
        {
            double minimum = Minimum;
            double maximum = Maximum;
            double stepSize = GetDefaultStepSize(minimum, maximum);
            Scale scale = (Scale)(this as LinearGaugeBase)?.Scale ?? (this as RadialGaugeBase)?.Scale;
            if (stepSize != 0 && scale?.IsLogarithmic != true)
            {
                minimum = Scale.GetStepValue(Math.Floor(Math.Round(minimum / stepSize, 9)), stepSize);
                maximum = Scale.GetStepValue(Math.Ceiling(Math.Round(maximum / stepSize, 9)), stepSize);
            }
            SetValue(ActualMinimumPropertyKey, minimum);
            SetValue(ActualMaximumPropertyKey, maximum);

            if (ColorStops == null)
            {
                SetCurrentValue(ColorStopsProperty, new ColorStopCollection { IsDefault = true });
            }
        }

        /// <summary>
        /// Gets the step size that the gauge's range is rounded to.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <returns>A round step size for about ten steps; 0 if the range is empty.</returns>
        protected virtual double GetDefaultStepSize(double minimum, double maximum)
        {
            return Scale.GetRoundStepSize(maximum - minimum, 10);
        }

        /// <summary>
        /// Brings the gauge's visual state up to date.
        /// </summary>
        protected virtual void UpdateVisual()
        {
            RebuildActualsAndColorStops();
        }

        #endregion Protected members
    }
}
