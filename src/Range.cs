using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the ranges, which paint a band along a scale in the colors of their color stops.
    /// </summary>
    public abstract class Range : Control
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> class.
        /// </summary>
        protected Range()
        {
            SizeChanged += (s, e) => UpdateVisual();
        }

        #endregion Constructors

        #region Public members

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(double.NaN, OnMinimumChanged));

        /// <summary>
        /// Gets or sets the lowest value of the range; NaN for the minimum of its scale.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMinimumChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(double.NaN, OnMaximumChanged));

        /// <summary>
        /// Gets or sets the highest value of the range; NaN for the maximum of its scale.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMaximumChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the StartSize dependency property.
        /// </summary>
        public static readonly DependencyProperty StartSizeProperty = DependencyProperty.Register(
            "StartSize",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(0.0, OnStartSizeChanged));

        /// <summary>
        /// Gets or sets the width of the range at its minimum, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double StartSize
        {
            get { return (double)GetValue(StartSizeProperty); }
            set { SetValue(StartSizeProperty, value); }
        }

        private static void OnStartSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnStartSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnStartSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the EndSize dependency property.
        /// </summary>
        public static readonly DependencyProperty EndSizeProperty = DependencyProperty.Register(
            "EndSize",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(0.0, OnEndSizeChanged));

        /// <summary>
        /// Gets or sets the width of the range at its maximum, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double EndSize
        {
            get { return (double)GetValue(EndSizeProperty); }
            set { SetValue(EndSizeProperty, value); }
        }

        private static void OnEndSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnEndSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnEndSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(0.0, OnOffsetChanged));

        /// <summary>
        /// Gets or sets the distance of the range from its scale, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnOffsetChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
            "Spacing",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(0.0, OnSpacingChanged));

        /// <summary>
        /// Gets or sets the gap between the segments of the range, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        private static void OnSpacingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnSpacingChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnSpacingChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the MappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty MappingModeProperty = DependencyProperty.Register(
            "MappingMode",
            typeof(RangeMappingMode),
            typeof(Range),
            new PropertyMetadata(RangeMappingMode.RelativeToScale, OnMappingModeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether the measures of the range are in device-independent units or relative to its scale.
        /// </summary>
        public RangeMappingMode MappingMode
        {
            get { return (RangeMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnMappingModeChanged((RangeMappingMode)e.OldValue, (RangeMappingMode)e.NewValue);
        }

        private void OnMappingModeChanged(RangeMappingMode oldValue, RangeMappingMode newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(Range),
            new PropertyMetadata(null, OnColorStopsChanged));

        /// <summary>
        /// Gets or sets the color stops that paint the range.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range source = (Range)o;
            source.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            UpdateVisual();
        }

        #endregion Public members

        #region Protected members

        /// <summary>
        /// Draws the range anew after a change to one of its properties, its size or its scale.
        /// </summary>
        protected abstract void UpdateVisual();

        #endregion Protected members
    }
}
