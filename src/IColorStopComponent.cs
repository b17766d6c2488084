namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a component to which a list of color stops applies. 
    /// </summary>
    public interface IColorStopComponent
    {
        /// <summary>
        /// Gets or sets the list of color stops applicable to the component. 
        /// </summary>
        ColorStopCollection ColorStops { get; set; }
    }
}
