namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a scale's direction.
    /// </summary>
    public enum ScaleDirection
    {
        /// <summary>
        /// Indicates that the scale is in the normal direction.
        /// </summary>
        Normal,
        /// <summary>
        /// Indicates that the scale's direction is reversed.
        /// </summary>
        Reversed,
    }
}
