namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// A collection of linear pointers.
    /// </summary>
    public class LinearPointerCollection : FrameworkElementCollection<LinearPointer>
    {
    }
}
