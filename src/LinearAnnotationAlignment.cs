namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the <see cref="LinearAnnotationGroup"/> alignment.
    /// </summary>
    public enum LinearAnnotationAlignment
    {
        /// <summary>
        /// Specifies that the annotation is aligned to the outer side of the scale.
        /// </summary>
        TopOrLeft,

        /// <summary>
        /// Specifies that the annotation is aligned to the inner side of the scale.
        /// </summary>
        BottomOrRight,

        /// <summary>
        /// Specifies that the annotation is aligned at the center of the scale.
        /// </summary>
        Center,
    }
}
