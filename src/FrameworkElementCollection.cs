using System.Collections.ObjectModel;
using System.Windows;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents an observable collection of the parts of a gauge, such as its ranges,
    /// tick mark groups, annotation groups and pointers.
    /// </summary>
    /// <typeparam name="T">The type of the parts in the collection.</typeparam>
    public class FrameworkElementCollection<T> : ObservableCollection<T> where T : FrameworkElement
    {
        /// <summary>
        /// Removes the parts one at a time, so that the gauge is told of each part that leaves it.
        /// </summary>
        protected override void ClearItems()
        {
            // The base Clear raises one Reset event naming no parts; removing singly raises a
            // Remove event carrying each part.
            while (Count > 0)
            {
                // Taking the last item shifts no others.
                RemoveAt(Count - 1);
            }
        }
    }
}
