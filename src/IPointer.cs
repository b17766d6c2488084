namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the contract of a pointer.
    /// </summary>
    public interface IPointer
    {
        /// <summary>
        /// Gets or sets the <see cref="MappingMode"/> of the pointer.
        /// </summary>
        PointerMappingMode MappingMode { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Value"/> of the pointer.
        /// </summary>
        double Value { get; set; }

        /// <summary>
        /// Gets the actual <see cref="Value"/> of the pointer.
        /// </summary>
        double ActualValue { get; }

        /// <summary>
        /// Gets or sets the renderring offset of the pointer from its original location.
        /// </summary>
        double Offset { get; set; }

        /// <summary>
        /// Gets or sets the list of <see cref="ColorStopCollection"/> of the pointer.
        /// </summary>
        ColorStopCollection ColorStops { get; set; }
        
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
