using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents an abstract base class for linear <see cref="Gauge"/>s.
    /// </summary>
    public abstract class LinearGaugeBase : Gauge, IColorStopComponent
    {
        #region Public members

        /// <summary>
        /// Identifies the Scale dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(LinearScale),
            typeof(LinearGaugeBase),
            new PropertyMetadata(null, OnScaleChanged));

        /// <summary>
        /// Gets or sets a <see cref="LinearScale"/> that represents the scale.
        /// </summary>
        public LinearScale Scale
        {
            get { return (LinearScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearGaugeBase source = (LinearGaugeBase)o;
            source.OnScaleChanged((LinearScale)e.OldValue, (LinearScale)e.NewValue);
        }

        /// <summary>
        /// Called when the scale changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnScaleChanged(LinearScale oldValue, LinearScale newValue)
        {
            // Update the scale's data.
            if (newValue != null)
            {
                // The scale's range follows the gauge's ActualMinimum and ActualMaximum one way,
                // so the gauge drives the scale and never the reverse.
                newValue.CreateBinding(LinearScale.MinimumProperty, this, "ActualMinimum", BindingMode.OneWay);
                newValue.CreateBinding(LinearScale.MaximumProperty, this, "ActualMaximum", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="LinearGaugeBase"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Bind to the scale.
            LinearScale scale = Scale;
            // The same bindings are made again after each template application so the scale's
            // range stays tied to the gauge.
            if (scale != null)
            {
                scale.CreateBinding(LinearScale.MinimumProperty, this, "ActualMinimum", BindingMode.OneWay);
                scale.CreateBinding(LinearScale.MaximumProperty, this, "ActualMaximum", BindingMode.OneWay);
            }
        }

        #endregion Public members
    }
}
