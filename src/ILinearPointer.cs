namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the contract of a linear pointer.
    /// </summary>
    public interface ILinearPointer : IPointer
    {
       /// <summary>
       /// Gets or sets the scale to which the pointer belongs.
       /// </summary>
        LinearScale Scale { get; set; }

       /// <summary>
       /// Gets or sets the alignment of the pointer relative to its scale.
       /// </summary>
        LinearPointerAlignment Alignment { get; set; }
    }
}
