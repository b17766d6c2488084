namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="RadialAnnotationGroup"/> alignment.
    /// </summary>
    public enum RadialAnnotationAlignment
    {
        /// <summary>
        /// Specified that the depth extends from the scale's outer edge towards the inner edge.
        /// </summary>
        Inside,

        /// <summary>
        /// Specified that the depth extends from the scale's inner edge towards the outer edge.
        /// </summary>
        Outside,

        /// <summary>
        /// Specified that the depth extends towards both the inner and outer sides of a scale.
        /// </summary>
        Center,
    }
}
