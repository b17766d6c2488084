namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a tick mark's mapping mode.
    /// </summary>
    public enum TickMarkMappingMode 
    {
        /// <summary>
        /// Specifies that the tick mark has an absolute position in the layout.
        /// </summary>
        Absolute,
        /// <summary>
        /// Specifies that the tick mark has a position that is relative to its scale's position in the layout.
        /// </summary>
        RelativeToScale,
    }
}
