using System;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Provides the conversions between degrees and radians of the radial parts.
    /// </summary>
    public static class RadialExtensions
    {
        /// <summary>
        /// Converts an angle in degrees to radians.
        /// </summary>
        /// <param name="degrees">The angle in degrees.</param>
        /// <param name="unbounded">true to convert the angle as it is; false to bring it within one
        /// turn first, keeping its sign, so that 360 becomes 0 and -45 stays -45.</param>
        /// <returns>The angle in radians.</returns>
        public static double ToRadians(this double degrees, bool unbounded = false)
        {
            return (unbounded ? degrees : degrees % 360) * Math.PI / 180;
        }

        /// <summary>
        /// Converts an angle in radians to degrees.
        /// </summary>
        /// <param name="radians">The angle in radians.</param>
        /// <param name="unbounded">true to convert the angle as it is; false to bring it within one
        /// turn first, keeping its sign.</param>
        /// <returns>The angle in degrees.</returns>
        public static double ToDegrees(this double radians, bool unbounded = false)
        {
            return (unbounded ? radians : radians % (2 * Math.PI)) * 180 / Math.PI;
        }
    }
}
