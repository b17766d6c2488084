using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the groups of tick marks, which mark the steps of a scale.
    /// </summary>
    public abstract class TickMarkGroup : Control
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TickMarkGroup"/> class.
        /// </summary>
        protected TickMarkGroup()
        {
            SizeChanged += (s, e) => UpdateVisual();
        }

        #endregion Constructors

        #region Public members

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(TickMarkGroup),
            new PropertyMetadata(0.0, OnOffsetChanged));

        /// <summary>
        /// Gets or sets the distance of the tick marks from their scale, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnOffsetChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(double),
            typeof(TickMarkGroup),
            new PropertyMetadata(0.0, OnSizeChanged));

        /// <summary>
        /// Gets or sets the length of the major tick marks, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the MinorSize dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorSizeProperty = DependencyProperty.Register(
            "MinorSize",
            typeof(double),
            typeof(TickMarkGroup),
            new PropertyMetadata(0.0, OnMinorSizeChanged));

        /// <summary>
        /// Gets or sets the length of the minor tick marks, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double MinorSize
        {
            get { return (double)GetValue(MinorSizeProperty); }
            set { SetValue(MinorSizeProperty, value); }
        }

        private static void OnMinorSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnMinorSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMinorSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
            "Spacing",
            typeof(double),
            typeof(TickMarkGroup),
            new PropertyMetadata(0.0, OnSpacingChanged));

        /// <summary>
        /// Gets or sets the gap between the two tick marks that stand where the color changes, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        private static void OnSpacingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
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
            typeof(TickMarkMappingMode),
            typeof(TickMarkGroup),
            new PropertyMetadata(TickMarkMappingMode.RelativeToScale, OnMappingModeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether the measures of the tick marks are in device-independent units or relative to their scale.
        /// </summary>
        public TickMarkMappingMode MappingMode
        {
            get { return (TickMarkMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnMappingModeChanged((TickMarkMappingMode)e.OldValue, (TickMarkMappingMode)e.NewValue);
        }

        private void OnMappingModeChanged(TickMarkMappingMode oldValue, TickMarkMappingMode newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the MajorTickMarkTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkTemplateProperty = DependencyProperty.Register(
            "MajorTickMarkTemplate",
            typeof(DataTemplate),
            typeof(TickMarkGroup),
            new PropertyMetadata(null, OnMajorTickMarkTemplateChanged));

        /// <summary>
        /// Gets or sets the template of a major tick mark, whose data context is a <see cref="TickMarkContext"/>.
        /// </summary>
        public DataTemplate MajorTickMarkTemplate
        {
            get { return (DataTemplate)GetValue(MajorTickMarkTemplateProperty); }
            set { SetValue(MajorTickMarkTemplateProperty, value); }
        }

        private static void OnMajorTickMarkTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnMajorTickMarkTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        private void OnMajorTickMarkTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the MinorTickMarkTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkTemplateProperty = DependencyProperty.Register(
            "MinorTickMarkTemplate",
            typeof(DataTemplate),
            typeof(TickMarkGroup),
            new PropertyMetadata(null, OnMinorTickMarkTemplateChanged));

        /// <summary>
        /// Gets or sets the template of a minor tick mark, whose data context is a <see cref="TickMarkContext"/>.
        /// </summary>
        public DataTemplate MinorTickMarkTemplate
        {
            get { return (DataTemplate)GetValue(MinorTickMarkTemplateProperty); }
            set { SetValue(MinorTickMarkTemplateProperty, value); }
        }

        private static void OnMinorTickMarkTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnMinorTickMarkTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        private void OnMinorTickMarkTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the EnableMinorTickMarks dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableMinorTickMarksProperty = DependencyProperty.Register(
            "EnableMinorTickMarks",
            typeof(bool),
            typeof(TickMarkGroup),
            new PropertyMetadata(false, OnEnableMinorTickMarksChanged));

        /// <summary>
        /// Gets or sets a value that determines whether minor tick marks are drawn between the major ones.
        /// </summary>
        public bool EnableMinorTickMarks
        {
            get { return (bool)GetValue(EnableMinorTickMarksProperty); }
            set { SetValue(EnableMinorTickMarksProperty, value); }
        }

        private static void OnEnableMinorTickMarksChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnEnableMinorTickMarksChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnableMinorTickMarksChanged(bool oldValue, bool newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Stretch dependency property.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            "Stretch",
            typeof(TickMarkStretch),
            typeof(TickMarkGroup),
            new PropertyMetadata(TickMarkStretch.Uniform, OnStretchChanged));

        /// <summary>
        /// Gets or sets how a tick mark is stretched to its length.
        /// </summary>
        public TickMarkStretch Stretch
        {
            get { return (TickMarkStretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        private static void OnStretchChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnStretchChanged((TickMarkStretch)e.OldValue, (TickMarkStretch)e.NewValue);
        }

        private void OnStretchChanged(TickMarkStretch oldValue, TickMarkStretch newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(TickMarkGroup),
            new PropertyMetadata(null, OnColorStopsChanged));

        /// <summary>
        /// Gets or sets the color stops that paint the tick marks.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TickMarkGroup source = (TickMarkGroup)o;
            source.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            UpdateVisual();
        }

        #endregion Public members

        #region Protected members

        /// <summary>
        /// Draws the group anew after a change to one of its properties, its size or its scale;
        /// derived groups draw their elements and call the base, which has nothing of its own to draw.
        /// </summary>
        protected virtual void UpdateVisual()
        {
        }

        #endregion Protected members
    }
}
