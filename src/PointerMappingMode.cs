namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a pointer's mapping mode.
    /// </summary>
    public enum PointerMappingMode
    {
        /// <summary>
        /// Specifies that the pointer has an absolute position in the layout.
        /// </summary>
        Absolute,
        /// <summary>
        /// Specifies that the pointer has a position that is relative to the scale's position in the layout.
        /// </summary>
        RelativeToScale,
    }
}
