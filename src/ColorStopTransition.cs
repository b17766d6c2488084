using System.ComponentModel;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a color stop's brush transition.
    /// </summary>
    public enum ColorStopTransition
    {
        /// <summary>
        /// Gradient brush where each segment transitions gradually from one color to
        /// the next.
        /// </summary>
        Gradient,
        /// <summary>
        /// Solid brush where each segment has a uniform color that transitions
        /// instantly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Solid
    }
}
