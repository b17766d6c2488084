namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="RadialTickMarkGroup"/> alignment.
    /// </summary>
    public enum RadialTickMarkAlignment
    {
        /// <summary>
        /// Specifies that the tick mark is aligned to the outer side of a scale. The length then extends in the inner direction.
        /// </summary>
        Inside,

        /// <summary>
        /// Specifies that the tick mark is aligned to the inner side of a scale. The length then extends in the outer direction.
        /// </summary>
        Outside,

        /// <summary>
        /// Specifies that the tick mark is aligned to the center of a scale. The length therefore extends equally in the inner and outer lengths by a factor of 0.5.
        /// </summary>
        Center,
    }
}
