using System.Windows;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the abstract base class of the templates from which a gauge creates its pointers.
    /// </summary>
    public abstract class PointerTemplate : DependencyObject, IPointerTemplate
    {
        #region Public members

        /// <summary>
        /// Identifies the MappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty MappingModeProperty = DependencyProperty.Register(
            "MappingMode",
            typeof(PointerMappingMode),
            typeof(PointerTemplate),
            new PropertyMetadata(PointerMappingMode.RelativeToScale));

        /// <summary>
        /// Gets or sets the mapping mode of the pointer.
        /// </summary>
        public PointerMappingMode MappingMode
        {
            get { return (PointerMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(PointerTemplate),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the value of the pointer.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets the actual value of the pointer, which for a template is its <see cref="Value"/>.
        /// </summary>
        public double ActualValue
        {
            get { return Value; }
        }

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(PointerTemplate),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the offset of the pointer from its scale.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(PointerTemplate),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color stops of the pointer.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        /// <summary>
        /// Identifies the EnableAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register(
            "EnableAnimation",
            typeof(bool),
            typeof(PointerTemplate),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that determines whether animation is enabled.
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
            typeof(PointerTemplate),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that determines whether animation is enabled when the pointer is loaded.
        /// </summary>
        public bool EnableAnimationOnLoad
        {
            get { return (bool)GetValue(EnableAnimationOnLoadProperty); }
            set { SetValue(EnableAnimationOnLoadProperty, value); }
        }

        /// <summary>
        /// Creates a pointer from the template.
        /// </summary>
        /// <returns>A new <see cref="IPointer"/> object made from the current template.</returns>
        public abstract IPointer CreateInstance();

        #endregion Public members
    }
}
