namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A collection of linear ranges.
    /// </summary>
    public class LinearRangeCollection : FrameworkElementCollection<LinearRange>
    {
    }
}
