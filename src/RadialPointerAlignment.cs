namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="RadialPointer"/> alignment.
    /// </summary>
    public enum RadialPointerAlignment
    {
        /// <summary>
        /// Specifies that the thickness extends from a scale's outer edge towards inner edge.
        /// </summary>
        Inside,

        /// <summary>
        /// Specifies that the thickness extends from a scale's inner edge towards the outer edge.
        /// </summary>
        Outside,

        /// <summary>
        /// Specified that the thickness extends towards both inner and outer sides of a scale equally.
        /// </summary>
        Center,
    }
}
