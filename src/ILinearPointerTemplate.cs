namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the contract of a template of a linear pointer.
    /// </summary>
    public interface ILinearPointerTemplate : ILinearPointer, IPointerTemplate
    {
    }
}
