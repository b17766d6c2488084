namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a scale's mapping mode.
    /// </summary>
    public enum ScaleMappingMode 
    {
        /// <summary>
        /// Specifies that the scale has an absolute position in the layout.
        /// </summary>
        Absolute,
        /// <summary>
        /// Specifies that the scale's position in the layout is relative to the gauge's bounds.
        /// </summary>
        RelativeToBounds,
    }
}
