namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="RadialRange"/> alignment.
    /// </summary>
    public enum RadialRangeAlignment
    {
        /// <summary>
        /// Specifies that the range is aligned to the outer side of the scale. The depth then extends towards the inner side of the scale.
        /// </summary>
        Inside,

        /// <summary>
        /// Specifies that the range is aligned to the inner side of the scale. The depth then extends towards the outer side of the scale.
        /// </summary>
        Outside,

        /// <summary>
        /// Specifies that the range is aligned at the center of the scale, with half depth extending towards the outer side of the scale and half depth towards the inner side of the scale.
        /// </summary>
        Center,
    }
}
