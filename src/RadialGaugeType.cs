namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a radial gauge type.
    /// </summary>
    public enum RadialGaugeType
    {
        /// <summary>
        /// Represents the circular gauge type. Indicates that the sweep angle of the gauge is 360 degrees.
        /// </summary>
        Circular,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 270 and 180 degrees respectively.
        /// </summary>
        SemiCircleNorth,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 0 and 180 degrees respectively.
        /// </summary>
        SemiCircleEast,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 90 and 180 degrees respectively.
        /// </summary>
        SemiCircleSouth,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 180 and 180 degrees respectively.
        /// </summary>
        SemiCircleWest,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 270 and 90 degrees respectively.
        /// </summary>
        QuarterCircleNorth,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 315 and 90 degrees respectively.
        /// </summary>
        QuarterCircleNorthEast,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 360 and 90 degrees respectively.
        /// </summary>
        QuarterCircleEast,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 45 and 90 degrees respectively.
        /// </summary>
        QuarterCircleSouthEast,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 90 and 90 degrees respectively.
        /// </summary>
        QuarterCircleSouth,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 135 and 90 degrees respectively.
        /// </summary>
        QuarterCircleSouthWest,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 180 and 90 degrees respectively.
        /// </summary>
        QuarterCircleWest,

        /// <summary>
        /// Indicates that the start angle and sweep angle of the scale is 225 and 90 degrees respectively.
        /// </summary>
        QuarterCircleNorthWest,
    }
}
