namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A collection of LinearAnnotationGroups.
    /// </summary>
    public class LinearAnnotationCollection : FrameworkElementCollection<LinearAnnotationGroup>
    {
    }
}
