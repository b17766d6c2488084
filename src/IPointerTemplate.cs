namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the contract of a pointer template.
    /// </summary>
    public interface IPointerTemplate : IPointer
    {
        /// <summary>
        /// Creates a copy of the template.
        /// </summary>
        /// <returns>Returns a new <see cref="IPointer"/> object that represents a copy of the current template.</returns>
        IPointer CreateInstance();
    }
}
