namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="LinearRange"/> alignment. 
    /// </summary>
    public enum LinearRangeAlignment
    {
        /// <summary>
        /// Specifies that the range is aligned to the outer side of the scale. The depth then extends towards the inner side of the scale. 
        /// </summary>
        TopOrLeft,

        /// <summary>
        /// Specifies that the range is aligned to the inner side of the scale. The depth then extends towards the outer side of the scale.
        /// </summary>
        BottomOrRight,

        /// <summary>
        /// Specifies that the range is aligned at the center of the scale, with half depth extending towards the outer side of the scale and half depth towards the inner side of the scale. 
        /// </summary>
        Center,
    }
}
