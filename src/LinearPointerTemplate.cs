using System.Windows.Controls;
using System.Windows;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a template that can be used by a <see cref="LinearPointer"/>.
    /// </summary>
    public abstract class LinearPointerTemplate : PointerTemplate, ILinearPointerTemplate
    {
        #region Public members

        /// <summary>
        /// Identifies the Scale dependency property.
        /// </summary>
        /// <value>The scale dp.</value>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(LinearScale),
            typeof(LinearPointerTemplate),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a <see cref="LinearScale"/> that represents the scale that the pointer is based on.
        /// </summary>
        public LinearScale Scale
        {
            // No change callback is registered, so setting this does not update any visual by
            // itself.
            get { return (LinearScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>
        /// Identifies the Alignment dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment",
            typeof(LinearPointerAlignment),
            typeof(LinearPointerTemplate),
            new PropertyMetadata(LinearPointerAlignment.BottomOrRight));

        /// <summary>
        /// Gets or sets a value that determines the alignment of the pointer.
        /// </summary>
        public LinearPointerAlignment Alignment
        {
            // The default BottomOrRight matches the LinearPointer default. As with Scale, a change
            // here triggers no update on its own.
            get { return (LinearPointerAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        #endregion Public members
    }
}
