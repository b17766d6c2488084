using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the data context of an annotation, to which an annotation template binds.
    /// </summary>
    public class AnnotationContext
    {
        /// <summary>
        /// Gets or sets the value of the scale that the annotation shows.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Gets or sets the value as text.
        /// </summary>
        public string ValueString { get; set; }

        /// <summary>
        /// Gets or sets the brush of the annotation's text.
        /// </summary>
        public Brush Foreground { get; set; }
    }
}
