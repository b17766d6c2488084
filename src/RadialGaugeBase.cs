using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the base class for gauges that have a circular
    /// <see cref="RadialScale"/>.
    /// </summary>
    public abstract class RadialGaugeBase : Gauge, IColorStopComponent
    {
        /// <summary>
        /// Identifies the <see cref="Scale"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(RadialScale), typeof(RadialGaugeBase), new PropertyMetadata(null, OnScaleChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialGaugeBase"/> class.
        /// </summary>
        public RadialGaugeBase()
        {
        }

        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        /// <value>The scale.</value>
        public RadialScale Scale
        {
            get { return (RadialScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialGaugeBase gauge = (RadialGaugeBase)o;
            gauge.OnScaleChanged((RadialScale)e.OldValue, (RadialScale)e.NewValue);
        }

        /// <summary>
        /// Each scale assigned to the gauge gets its Minimum and Maximum driven one way by the
        /// gauge's ActualMinimum and ActualMaximum.
        /// </summary>
        private void OnScaleChanged(RadialScale oldValue, RadialScale newValue)
        {
            if (newValue != null)
            {
                newValue.CreateBinding(RadialScale.MinimumProperty, this, "ActualMinimum", BindingMode.OneWay);
                newValue.CreateBinding(RadialScale.MaximumProperty, this, "ActualMaximum", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked
        /// whenever application code or internal processes (such as a
        /// rebuilding layout pass) call <see
        /// cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In
        /// simplest terms, this means the method is called just before a
        /// UI element displays in an application. For more information,
        /// see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The same bindings are recreated after the template is applied, covering a scale that
            // is already present then.
            base.OnApplyTemplate();
            RadialScale scale = this.Scale;
            if (scale != null)
            {
                // Bind minimum and maximum of scale to gauge
                scale.CreateBinding(RadialScale.MinimumProperty, this, "ActualMinimum", BindingMode.OneWay);
                scale.CreateBinding(RadialScale.MaximumProperty, this, "ActualMaximum", BindingMode.OneWay);
            }
        }
    }
}
