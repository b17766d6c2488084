using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the data context of a tick mark, to which a tick mark template binds.
    /// </summary>
    public class TickMarkContext
    {
        /// <summary>
        /// Gets or sets the value of the scale at which the tick mark stands.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Gets or sets the brush of the tick mark's outline.
        /// </summary>
        public Brush Stroke { get; set; }

        /// <summary>
        /// Gets or sets the brush of the tick mark's interior.
        /// </summary>
        public Brush Fill { get; set; }
    }
}
