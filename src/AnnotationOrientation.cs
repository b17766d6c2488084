namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents an annotation's orientation.
    /// </summary>
    public enum AnnotationOrientation
    {
        /// <summary>
        /// Specifies that the annotation has a horizontal orientation.
        /// </summary>
        Horizontal,
        /// <summary>
        /// Specifies that the annotation's orientation is normal to its scale.
        /// </summary>
        NormalToScale,
        /// <summary>
        /// Specifies that the annotation's orientation is tangent to its scale.
        /// </summary>
        TangentToScale,
    }
}
