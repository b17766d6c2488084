namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="LinearPointer"/> alignment. 
    /// </summary>
    public enum LinearPointerAlignment
    {
        /// <summary>
        /// Specifies that the pointer is aligned to the outer side of the scale.
        /// </summary>
        TopOrLeft,

        /// <summary>
        /// Specifies that the pointer is aligned to the inner side of the scale.
        /// </summary>
        BottomOrRight,

        /// <summary>
        /// Specifies that the pointer is aligned at the center of the scale.
        /// </summary>
        Center,
    }
}
