namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents an annotation's mapping mode.
    /// </summary>
    public enum AnnotationMappingMode
    {
        /// <summary>
        /// Specifies that the annotation has an absolute position in the layout.
        /// </summary>
        Absolute,
        /// <summary>
        /// Specifies that the annotation has a position that can vary with the scale it belongs to.
        /// </summary>
        RelativeToScale,
    }
}
