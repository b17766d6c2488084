namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="LinearTickMarkGroup"/> alignment.
    /// </summary>
    public enum LinearTickMarkAlignment
    {
        /// <summary>
        /// Specifies that the tick mark is aligned to the outer side of the scale.
        /// </summary>
        TopOrLeft,

        /// <summary>
        /// Specifies that the tick mark is aligned to the inner side of the scale.
        /// </summary>
        BottomOrRight,

        /// <summary>
        /// Specifies that the tick mark is aligned at the center of the scale.
        /// </summary>
        Center,
    }
}
