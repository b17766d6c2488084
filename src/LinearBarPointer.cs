/*
 * Draws a LinearPointer as one rectangle running from the scale's minimum point to the pointer's
 * value, with thickness across the scale given by Size. OnApplyTemplate creates the rectangle,
 * binds its Fill to the Context's Brush, and puts it in a canvas inside LayoutRoot. UpdateVisual
 * then sizes and positions it, and does nothing before the template is applied or while there is
 * no scale. Size changes and the base class's triggers both lead to UpdateVisual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a bar pointer that can be placed relative to a <see cref="LinearScale"/>.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class LinearBarPointer : LinearPointer
    {
        /// <summary>
        /// Guards UpdateVisual until OnApplyTemplate has created the bar.
        /// </summary>
        private bool templateApplied = false;

        private Grid layoutRoot;
        private Rectangle bar;
        #region Public members

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(double),
            typeof(LinearBarPointer),
            new PropertyMetadata(0.0, OnSizeChanged));

        /// <summary>
        /// Gets or sets the size of the pointer.
        /// </summary>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearBarPointer source = (LinearBarPointer)o;
            source.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets the length of the pointer, independent of <see cref="MappingMode"/>.
        /// </summary>
        public double ActualSize
        {
            get
            {
                // In absolute mode Size is used as is; otherwise it is a fraction of the scale's
                // actual height, e.g. Size 0.1 with height 50 gives 5, and no scale gives 0.
                if (MappingMode == PointerMappingMode.Absolute)
                {
                    return Size;
                }

                LinearScale scale = Scale;

                if (scale == null)
                {
                    return 0;
                }

                return scale.GetActualHeight(this) * Size;
            }
        }

        #endregion Public members

        #region Constructors

        static LinearBarPointer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearBarPointer), new FrameworkPropertyMetadata(typeof(LinearBarPointer)));
        }

        #endregion Constructors

        /// <summary>
        /// Builds the visual tree for the <see cref="LinearBarPointer"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Cleared so that any UpdateVisual reached during base.OnApplyTemplate returns before
            // the new bar exists.
            templateApplied = false;

            base.OnApplyTemplate();

            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");

            #region Bar binding

            // OneWay binding to Context.Brush, so brush changes (such as those LinearPointer makes
            // on scale changes) recolor the bar without a redraw.
            Binding barBrushBinding = new Binding
            {
                Path = new PropertyPath("Brush"),
                Source = Context,
                Mode = BindingMode.OneWay
            };

            bar = new Rectangle();
            bar.SetBinding(Rectangle.FillProperty, barBrushBinding);

            #endregion Bar

            // The bar sits in a canvas so that the Canvas.Left/Top values set in UpdateVisual
            // place it.
            Canvas barTranslater = new Canvas();
            barTranslater.Children.Add(bar);
            layoutRoot.Children.Add(barTranslater);
            
            templateApplied = true;
            UpdateVisual();
        }

        /// <summary>
        /// Updates the <see cref="LinearBarPointer"/>'s visual appearance. 
        /// This must be called after any change to the <see cref="LinearBarPointer"/>'s value 
        /// so that the visual is updated when the <see cref="LinearBarPointer"/> is rendered.
        /// </summary>
        protected override void UpdateVisual()
        {
            LinearScale scale = Scale;

            if (!templateApplied ||
                scale == null)
            {
                return;
            }

            base.UpdateVisual();

            double value = scale.GetBoundedValue(ActualValue);
            Point point = scale.GetPoint(this, value);
            Point scaleStartPoint = scale.GetPoint(this, scale.Minimum);
            double actualSize = ActualSize;
            double actualOffset = ActualOffset;
            bool horizontal = scale.Orientation == Orientation.Horizontal;
            bool reversed = scale.IsReversed;

            // The length along the scale is the distance between the minimum point and the value
            // point; the thickness across it is ActualSize.
            bar.Width = horizontal ? System.Math.Abs(scaleStartPoint.X - point.X) : actualSize;
            bar.Height = !horizontal ? System.Math.Abs(scaleStartPoint.Y - point.Y) : actualSize;

            // Alignment
            Point pivot = bar.GetPivot();

            // Moves the offset by the bar's pivot coordinate across the scale, so the bar lies on
            // one side of the offset line instead of centered on it.
            switch (Alignment)
            {
                case LinearPointerAlignment.BottomOrRight:
                    actualOffset += horizontal ? pivot.Y : pivot.X;
                    break;
                case LinearPointerAlignment.TopOrLeft:
                    actualOffset -= horizontal ? pivot.Y : pivot.X;
                    break;
            }

            // The bar's canvas origin is the value point, so along the scale it is shifted back
            // toward the minimum. For example, with a horizontal, non-reversed scale whose minimum
            // point is x=0 and value point x=120, the width is 120, Left is 120 and X is -120,
            // covering 0 to 120. A vertical, non-reversed bar needs no shift because it extends
            // downward from the value point.
            TranslateTransform centeringTransform = new TranslateTransform
            {
                X = horizontal ? (reversed ? 0 : -1 * bar.Width) : -1 * pivot.X + actualOffset,
                Y = !horizontal ? (!reversed ? 0 : -1 * bar.Height) : -1 * pivot.Y + actualOffset
            };

            bar.RenderTransform = centeringTransform;
            bar.SetValue(Canvas.LeftProperty, point.X);
            bar.SetValue(Canvas.TopProperty, point.Y);
        }
    }
}
