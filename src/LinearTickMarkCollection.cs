namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A collection of Linear TickMark Groups.
    /// </summary>
    public class LinearTickMarkCollection : FrameworkElementCollection<LinearTickMarkGroup>
    {
    }
}
