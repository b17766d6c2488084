namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the contract of a gauge.
    /// </summary>
    public interface IGauge
    {
        /// <summary>
        /// Gets or sets the <see cref="Value"/> of gauge.
        /// </summary>
        double Value { get; set; }

        /// <summary>
        /// Gets or sets the value that determines whether animation is enabled.
        /// </summary>
        bool EnableAnimation { get; set; }

        /// <summary>
        /// Gets or sets the value that determines whether animation is enabled when the gauge is loaded.
        /// </summary>
        bool EnableAnimationOnLoad { get; set; }
    }
}
