using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the pointers, which show a value on a scale.
    /// </summary>
    public abstract class Pointer : Control, IPointer
    {
        private static readonly Duration AnimationDuration = new Duration(TimeSpan.FromSeconds(0.5));

        private static readonly DependencyProperty ActualValueProperty = DependencyProperty.Register(
            "ActualValue",
            typeof(double),
            typeof(Pointer),
            new PropertyMetadata(0.0, OnActualValueChanged));

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Pointer"/> class.
        /// </summary>
        protected Pointer()
        {
            Context = new PointerContext();
            Loaded += (s, e) => OnLoaded();
            SizeChanged += (s, e) => UpdateVisual();
        }

        #endregion Constructors

        #region Public members

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(Pointer),
            new PropertyMetadata(0.0, OnValueChanged));

        /// <summary>
        /// Gets or sets the value that the pointer shows.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnValueChanged(double oldValue, double newValue)
        {
            MoveTo(newValue, EnableAnimation && IsLoaded);
        }

        /// <summary>
        /// Gets the value that the pointer is drawn at, which follows <see cref="Value"/>.
        /// </summary>
        public double ActualValue
        {
            get { return (double)GetValue(ActualValueProperty); }
        }

        private static void OnActualValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnActualValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnActualValueChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(Pointer),
            new PropertyMetadata(0.0, OnOffsetChanged));

        /// <summary>
        /// Gets or sets the distance of the pointer from its scale, as expressed by the
        /// <see cref="MappingMode"/>.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnOffsetChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the MappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty MappingModeProperty = DependencyProperty.Register(
            "MappingMode",
            typeof(PointerMappingMode),
            typeof(Pointer),
            new PropertyMetadata(PointerMappingMode.RelativeToScale, OnMappingModeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether the measures of the pointer are in
        /// device-independent units or relative to its scale.
        /// </summary>
        public PointerMappingMode MappingMode
        {
            get { return (PointerMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnMappingModeChanged((PointerMappingMode)e.OldValue, (PointerMappingMode)e.NewValue);
        }

        private void OnMappingModeChanged(PointerMappingMode oldValue, PointerMappingMode newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(Pointer),
            new PropertyMetadata(null, OnColorStopsChanged));

        /// <summary>
        /// Gets or sets the color stops that give the pointer its color at its value.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the EnableAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register(
            "EnableAnimation",
            typeof(bool),
            typeof(Pointer),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that determines whether the pointer moves to a new value by animation.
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
            typeof(Pointer),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that determines whether the pointer moves from the low end of its
        /// scale to its value by animation when it is loaded.
        /// </summary>
        public bool EnableAnimationOnLoad
        {
            get { return (bool)GetValue(EnableAnimationOnLoadProperty); }
            set { SetValue(EnableAnimationOnLoadProperty, value); }
        }

        /// <summary>
        /// Identifies the PointerBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PointerBrushProperty = DependencyProperty.Register(
            "PointerBrush",
            typeof(Brush),
            typeof(Pointer),
            new PropertyMetadata(null, OnPointerBrushChanged));

        /// <summary>
        /// Gets or sets the brush that paints the pointer in place of the color of its color stops.
        /// </summary>
        public Brush PointerBrush
        {
            get { return (Brush)GetValue(PointerBrushProperty); }
            set { SetValue(PointerBrushProperty, value); }
        }

        private static void OnPointerBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnPointerBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnPointerBrushChanged(Brush oldValue, Brush newValue)
        {
            UpdateVisual();
        }

        #endregion Public members

        #region Protected members

        /// <summary>
        /// Gets the data context of the pointer's visuals, whose brush is kept equal to
        /// <see cref="GetPointerBrush"/>.
        /// </summary>
        protected PointerContext Context { get; private set; }

        /// <summary>
        /// Moves the pointer at once to a value, then to another value, by animation where
        /// <see cref="EnableAnimation"/> is set and the pointer is loaded.
        /// </summary>
        /// <param name="actualValue">The value that the pointer jumps to.</param>
        /// <param name="value">The value that the pointer then moves to.</param>
        protected void SetActualValue(double actualValue, double value)
        {
            MoveTo(actualValue, false);
            MoveTo(value, EnableAnimation && IsLoaded);
        }

        /// <summary>
        /// Returns the brush that paints the pointer.
        /// </summary>
        /// <returns>The brush.</returns>
        protected abstract Brush GetPointerBrush();

        /// <summary>
        /// Updates the pointer's visuals; the base brings the brush of the <see cref="Context"/>
        /// up to date.
        /// </summary>
        protected virtual void UpdateVisual()
        {
            Context.Brush = GetPointerBrush();
        }

        #endregion Protected members

        #region Private members

        private void OnLoaded()
        {
            Scale scale = (Scale)(this as LinearPointer)?.Scale ?? (this as RadialPointer)?.Scale;
            if (EnableAnimationOnLoad && scale != null)
            {
                MoveTo(scale.Minimum, false);
                MoveTo(Value, true);
            }
        }

        private void MoveTo(double value, bool animate)
        {
            if (animate)
            {
                BeginAnimation(ActualValueProperty, new DoubleAnimation(value, AnimationDuration));
            }
            else
            {
                BeginAnimation(ActualValueProperty, null);
                SetValue(ActualValueProperty, value);
            }
        }

        #endregion Private members
    }
}
