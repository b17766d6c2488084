using System.Windows;
using System.Windows.Data;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Provides the binding helpers that the gauges use to join their parts to themselves.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Binds a dependency property of the target to a path of a source object.
        /// </summary>
        /// <param name="target">The object whose property is bound.</param>
        /// <param name="property">The property that is bound.</param>
        /// <param name="source">The source of the binding.</param>
        /// <param name="path">The path of the source's property.</param>
        /// <param name="mode">The direction of the binding.</param>
        public static void CreateBinding(this DependencyObject target, DependencyProperty property, object source, string path, BindingMode mode)
        {
            BindingOperations.SetBinding(target, property, new Binding(path) { Source = source, Mode = mode });
        }

        /// <summary>
        /// Gets a value that indicates whether a dependency property has a local value or a binding.
        /// </summary>
        /// <param name="target">The object whose property is read.</param>
        /// <param name="property">The property that is read.</param>
        /// <returns>true if the property is set locally or bound; otherwise false.</returns>
        public static bool IsPropertySetOrHasBinding(this DependencyObject target, DependencyProperty property)
        {
            return target.ReadLocalValue(property) != DependencyProperty.UnsetValue;
        }
    }
}
