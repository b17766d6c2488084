using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a color at an offset of a <see cref="ColorStopCollection"/>.
    /// </summary>
    public class ColorStop : DependencyObject
    {
        #region Public members

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(ColorStop),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the offset of the color stop: a ratio of the scale from 0 to 1 when the
        /// collection's mapping mode is Relative, a value of the scale when it is Absolute.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Identifies the Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(Color),
            typeof(ColorStop),
            new PropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Gets or sets the color of the color stop.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        #endregion Public members
    }
}
