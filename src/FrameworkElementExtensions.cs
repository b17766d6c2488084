using System.Windows;
using ComponentArt.Win.DataVisualization.Gauges.Primitives;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Provides the point about which the gauges turn and place their elements.
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Gets the center of an element, from its Width and Height where both are set, else
        /// from its ActualWidth and ActualHeight.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The center of the element, relative to its top left corner.</returns>
        public static Point GetPivot(this FrameworkElement element)
        {
            Size size = element.GetSize();
            return new Point(size.Width / 2, size.Height / 2);
        }
    }
}
