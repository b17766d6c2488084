namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the algorithm for stretching a tick mark's image.
    /// </summary>
    public enum TickMarkStretch
    {
        /// <summary>
        /// Specifies that the image is not stretched.
        /// </summary>
        None,
        /// <summary>
        /// Specifies that the image is stretched while maintaining its original aspect ratio.
        /// </summary>
        Uniform,
        /// <summary>
        /// Specifies that the image is stretched to the length of a tick mark while maintaining its original aspect ratio.
        /// </summary>
        Lengthwise,
    }
}
