namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a color stop's mapping mode.
    /// </summary>
    public enum ColorStopMappingMode
    {
        /// <summary>
        /// Specifies that the color stop is mapped relative to absolute coordinates.
        /// </summary>
        Absolute,
        /// <summary>
        /// Specifies that the color stop is mapped relative to other color stop(s).
        /// </summary>
        Relative
    }
}
