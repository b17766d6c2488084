using System.Windows;

namespace ComponentArt.Win.DataVisualization.Gauges.Primitives
{
    /// <summary>
    /// Provides the size of an element as the gauges lay it out.
    /// </summary>
    public static class FrameworkElementSizeExtensions
    {
        /// <summary>
        /// Gets the size of an element: its Width and Height where both are set, else its
        /// ActualWidth and ActualHeight.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The size of the element.</returns>
        public static Size GetSize(this FrameworkElement element)
        {
            return !double.IsNaN(element.Width) && !double.IsNaN(element.Height)
                ? new Size(element.Width, element.Height)
                : new Size(element.ActualWidth, element.ActualHeight);
        }
    }
}
