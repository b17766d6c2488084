namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the range's mapping mode.
    /// </summary>
    public enum RangeMappingMode
    {
        /// <summary>
        /// Specifies that the range has an absolute position in the layout.
        /// </summary>
        Absolute,
        /// <summary>
        /// Specifies that the range has a position that is relative to its scale's position in the layout.
        /// </summary>
        RelativeToScale,
    }
}
