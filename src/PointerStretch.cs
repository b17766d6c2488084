namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the algorithm for stretching a pointer's image.
    /// </summary>
    public enum PointerStretch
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
        /// Specifies that the image is stretched to the length of a pointer while maintaining its original aspect ratio.
        /// </summary>
        Lengthwise,
    }
}
