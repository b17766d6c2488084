using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the groups of annotations, which label the steps of a scale.
    /// </summary>
    public abstract class AnnotationGroup : Control
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationGroup"/> class.
        /// </summary>
        protected AnnotationGroup()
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
            typeof(AnnotationGroup),
            new PropertyMetadata(0.0, OnOffsetChanged));

        /// <summary>
        /// Gets or sets the distance of the annotations from their scale, as expressed by the <see cref="MappingMode"/>.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AnnotationGroup source = (AnnotationGroup)o;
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
            typeof(AnnotationMappingMode),
            typeof(AnnotationGroup),
            new PropertyMetadata(AnnotationMappingMode.RelativeToScale, OnMappingModeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether the measures of the annotations are in device-independent units or relative to their scale.
        /// </summary>
        public AnnotationMappingMode MappingMode
        {
            get { return (AnnotationMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AnnotationGroup source = (AnnotationGroup)o;
            source.OnMappingModeChanged((AnnotationMappingMode)e.OldValue, (AnnotationMappingMode)e.NewValue);
        }

        private void OnMappingModeChanged(AnnotationMappingMode oldValue, AnnotationMappingMode newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the AnnotationTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationTemplateProperty = DependencyProperty.Register(
            "AnnotationTemplate",
            typeof(DataTemplate),
            typeof(AnnotationGroup),
            new PropertyMetadata(null, OnAnnotationTemplateChanged));

        /// <summary>
        /// Gets or sets the template of an annotation, whose data context is an <see cref="AnnotationContext"/>.
        /// </summary>
        public DataTemplate AnnotationTemplate
        {
            get { return (DataTemplate)GetValue(AnnotationTemplateProperty); }
            set { SetValue(AnnotationTemplateProperty, value); }
        }

        private static void OnAnnotationTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AnnotationGroup source = (AnnotationGroup)o;
            source.OnAnnotationTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        private void OnAnnotationTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(AnnotationOrientation),
            typeof(AnnotationGroup),
            new PropertyMetadata(AnnotationOrientation.Horizontal, OnOrientationChanged));

        /// <summary>
        /// Gets or sets how the annotations are turned relative to their scale.
        /// </summary>
        public AnnotationOrientation Orientation
        {
            get { return (AnnotationOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AnnotationGroup source = (AnnotationGroup)o;
            source.OnOrientationChanged((AnnotationOrientation)e.OldValue, (AnnotationOrientation)e.NewValue);
        }

        private void OnOrientationChanged(AnnotationOrientation oldValue, AnnotationOrientation newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(AnnotationGroup),
            new PropertyMetadata(null, OnColorStopsChanged));

        /// <summary>
        /// Gets or sets the color stops that paint the annotations whose Foreground is transparent.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AnnotationGroup source = (AnnotationGroup)o;
            source.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            UpdateVisual();
        }

        #endregion Public members

        #region Protected members

        /// <summary>
        /// Gets a value as the text of an annotation.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value as text in the current culture.</returns>
        protected string GetValueString(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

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
