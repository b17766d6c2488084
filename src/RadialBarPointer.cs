/*
 * Draws a pointer as a filled ring segment that runs along a radial scale, from the scale's
 * minimum angle to the angle of the pointer's current value. OnApplyTemplate builds a Path inside
 * the template's LayoutRoot grid and binds its fill one-way to Brush on Context. UpdateVisual then
 * rebuilds the Path geometry, and changes to Size or Alignment also call UpdateVisual. No geometry
 * is produced until the template is applied and a Scale is present, so the template must come
 * first and every later redraw depends on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a radial pointer that indicates a value on a radial
    /// scale by rendering a circular bar.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class RadialBarPointer : RadialPointer
    {
        /// <summary>
        /// Identifies the <see cref="Size"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(RadialBarPointer), new PropertyMetadata(0.0, OnSizeChanged));

        /// <summary>
        /// Identifies the <see cref="Alignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register("Alignment", typeof(RadialPointerAlignment), typeof(RadialBarPointer), new PropertyMetadata(RadialPointerAlignment.Inside, OnAlignmentChanged));

        /// <summary>
        /// Set only at the end of OnApplyTemplate. UpdateVisual returns early while it is false, so
        /// drawing never runs against a half-built template.
        /// </summary>
        private bool templateApplied;
        private Grid layoutRoot;
        /// <summary>
        /// The Path whose Data UpdateVisual replaces with a new geometry on every successful call.
        /// </summary>
        private System.Windows.Shapes.Path bar;

        #region Constructors

        static RadialBarPointer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialBarPointer), new FrameworkPropertyMetadata(typeof(RadialBarPointer)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialBarPointer"/> class.
        /// </summary>
        public RadialBarPointer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the size of the bar.
        /// </summary>
        /// <value>The size.</value>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialBarPointer pointer = (RadialBarPointer)o;
            pointer.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        /// <value>The alignment.</value>
        public RadialPointerAlignment Alignment
        {
            get { return (RadialPointerAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialBarPointer pointer = (RadialBarPointer)o;
            pointer.OnAlignmentChanged((RadialPointerAlignment)e.OldValue, (RadialPointerAlignment)e.NewValue);
        }

        private void OnAlignmentChanged(RadialPointerAlignment oldValue, RadialPointerAlignment newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets the size of the bar in device-independent units.
        /// </summary>
        public double ActualSize
        {
            get
            {
                // In any mode other than RelativeToScale, Size is taken as an absolute thickness
                // in device-independent units.
                if (MappingMode != PointerMappingMode.RelativeToScale)
                {
                    return Size;
                }
                else
                {
                    // In RelativeToScale mode, Size is a fraction of the pointer's smaller
                    // dimension. For example, Size 0.1 on a 300 by 200 pointer gives 0.1 * 200 =
                    // 20 units.
                    return Size * Math.Min(ActualWidth, ActualHeight);
                }
            }
        }

        #endregion

        #region Methods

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
            // Cleared first so that any UpdateVisual call reached during base.OnApplyTemplate
            // returns without touching a bar that is stale or not yet created.
            templateApplied = false;
            base.OnApplyTemplate();
            // The template must contain a Grid named LayoutRoot. Otherwise layoutRoot is null and
            // adding the canvas below throws.
            this.layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
            Binding brushBinding = new Binding
            {
                Path = new PropertyPath("Brush"),
                Source = this.Context,
                Mode = BindingMode.OneWay
            };
            bar = new System.Windows.Shapes.Path();
            // The data context and the fill binding's source are both Context, so the bar's fill
            // follows Context.Brush.
            bar.DataContext = Context;
            bar.SetBinding(System.Windows.Shapes.Shape.FillProperty, brushBinding);
            Canvas barContainer = new Canvas();
            barContainer.Children.Add(bar);
            layoutRoot.Children.Add(barContainer);
            templateApplied = true;
            // Draws immediately now that the bar exists and the flag allows drawing.
            UpdateVisual();
        }

        /// <summary>
        /// Updates the visual representation of this pointer.
        /// </summary>
        protected override void UpdateVisual()
        {
            RadialScale scale = Scale;
            // Without an applied template or a scale there is nothing to draw into or measure
            // against, so the previous geometry stays as it is.
            if (!templateApplied || scale == null)
            {
                return;
            }
            base.UpdateVisual();
            double value = scale.GetBoundedValue(this.ActualValue);
            // The scale supplies angles in degrees, which are converted here. Start is the angle
            // of the scale's Minimum, so the bar always grows out from the minimum end.
            double start = RadialExtensions.ToRadians(scale.GetAngle(scale.Minimum));
            double angle = RadialExtensions.ToRadians(scale.GetAngle(value));
            // IsLargeArc tells each ArcSegment which of the two possible arcs to take, and a span
            // above π needs the large one. For example, a start of 225° and a value at 0° differ
            // by 225°, which is above 180°, so the large arc is used.
            bool isLargeArc = Math.Abs(angle - start) > Math.PI;
            // Alignment places the band relative to the scale radius plus ActualOffset. With
            // radius 100, offset 0 and ActualSize 10, Outside gives outer 110 and inner 100,
            // Center gives 105 and 95, and Inside gives 100 and 90. Math.Max keeps both radii from
            // going negative.
            double outer = Math.Max(0, scale.GetActualRadius(this) + ActualOffset + ActualSize * (Alignment == RadialPointerAlignment.Outside ? 1 : Alignment == RadialPointerAlignment.Center ? 0.5 : 0));
            double inner = Math.Max(0, outer - ActualSize);
            SweepDirection outerSweepDirection = scale.SweepDirection;
            // The inner arc is traced back from the value angle to the start, so it must run
            // opposite to the scale's sweep direction.
            SweepDirection innerSweepDirection = outerSweepDirection == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
            Point center = scale.GetActualCenterPoint(this);

            // Y is subtracted because screen Y grows downward, so angles turn counterclockwise
            // from the positive X axis. For example, centre (100,100), radius 80 and 225° give
            // about (43.4, 156.6).
            Point outerStart = new Point
            {
                X = center.X + outer * Math.Cos(start),
                Y = center.Y - outer * Math.Sin(start)
            };

            Point outerEnd = new Point
            {
                X = center.X + outer * Math.Cos(angle),
                Y = center.Y - outer * Math.Sin(angle)
            };

            Point innerEnd = new Point
            {
                X = center.X + inner * Math.Cos(angle),
                Y = center.Y - inner * Math.Sin(angle)
            };

            Point innerStart = new Point
            {
                X = center.X + inner * Math.Cos(start),
                Y = center.Y - inner * Math.Sin(start)
            };

            // The figure outlines a closed band in four steps: the outer arc from start to value,
            // a line inward to the inner radius, the inner arc back to the start angle, and a line
            // out to the first point.
            PathFigure figure = new PathFigure();
            figure.StartPoint = outerStart;
            figure.Segments = new PathSegmentCollection();
            figure.Segments.Add(new ArcSegment
            {
                Point = outerEnd,
                Size = new Size(outer, outer),
                SweepDirection = outerSweepDirection,
                IsLargeArc = isLargeArc
            });
            figure.Segments.Add(new LineSegment { Point = innerEnd });
            figure.Segments.Add(new ArcSegment
            {
                Point = innerStart,
                Size = new Size(inner, inner),
                SweepDirection = innerSweepDirection,
                IsLargeArc = isLargeArc
            });
            figure.Segments.Add(new LineSegment { Point = outerStart });
            bar.Data = new PathGeometry { Figures = new PathFigureCollection { figure } };
        }

        #endregion
    }
}
