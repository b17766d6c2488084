using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ComponentArt.Win.DataVisualization.Gauges.Primitives;
using System.Windows.Media.Animation;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class RadialAnnotationGroup : AnnotationGroup, IColorStopComponent
    {
        /// <summary>
        /// Placeholder context. PlotAnnotation skips elements still holding it, because SizeChanged
        /// can fire before real data is assigned.
        /// </summary>
        private static readonly object EmptyDataContext = new AnnotationContext();
        private bool templateApplied;
        private Grid layoutRoot;
        private Canvas annotationContainer;

        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(RadialScale),
            typeof(RadialAnnotationGroup),
            new PropertyMetadata(null, OnScaleChanged));

        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment",
            typeof(RadialAnnotationAlignment),
            typeof(RadialAnnotationGroup),
            new PropertyMetadata(RadialAnnotationAlignment.Inside, OnAlignmentChanged));

        static RadialAnnotationGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialAnnotationGroup), new FrameworkPropertyMetadata(typeof(RadialAnnotationGroup)));
        }

        public RadialAnnotationGroup()
        {
        }

        public RadialScale Scale
        {
            get { return (RadialScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialAnnotationGroup source = (RadialAnnotationGroup)o;
            source.OnScaleChanged((RadialScale)e.OldValue, (RadialScale)e.NewValue);
        }

        private void OnScaleChanged(RadialScale oldValue, RadialScale newValue)
        {
            if (oldValue != null)
            {
                oldValue.ScaleChanged -= OnScaleChanged;
            }
            if (newValue != null)
            {
                newValue.ScaleChanged += OnScaleChanged;
            }
            OnScaleChanged();
        }

        private void OnScaleChanged(object sender, EventArgs e)
        {
            OnScaleChanged();
        }

        private void OnScaleChanged()
        {
            UpdateVisual();
        }

        public RadialAnnotationAlignment Alignment
        {
            get { return (RadialAnnotationAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialAnnotationGroup source = (RadialAnnotationGroup)o;
            source.OnAlignmentChanged((RadialAnnotationAlignment)e.OldValue, (RadialAnnotationAlignment)e.NewValue);
        }

        private void OnAlignmentChanged(RadialAnnotationAlignment oldValue, RadialAnnotationAlignment newValue)
        {
            UpdateVisual();
        }

        public double ActualOffset
        {
            get
            {
                if (MappingMode == AnnotationMappingMode.Absolute)
                {
                    return Offset;
                }

                RadialScale scale = Scale;
                if (scale == null)
                {
                    return 0;
                }

                return scale.GetActualRadius(this) * Offset;
            }
        }

        public override void OnApplyTemplate()
        {
            templateApplied = false;
            base.OnApplyTemplate();
            // Cleared and set around the rebuild, so UpdateVisual only runs once the container
            // exists.
            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
            annotationContainer = new Canvas();
            layoutRoot.Children.Add(annotationContainer);
            templateApplied = true;
            UpdateVisual();
        }

        protected override void UpdateVisual()
        {
            if (!templateApplied)
            {
                return;
            }

            RadialScale scale = Scale;
            if (scale == null || AnnotationTemplate == null)
            {
                TrimAnnotations(0);
                return;
            }

            base.UpdateVisual();

            double stepSize = scale.GetStepSize(this);
            // Copied into a list because the filter below needs indexed look-back at the previous
            // step.
            IList<double> steps = new List<double>(scale.GetSteps(this, stepSize));

            int annotationCounter = 0;
            for (int i = 0; i < steps.Count; i++)
            {
                double value = steps[i];
                // The first and last steps are always annotated. Inner steps closer than 0.75 of a
                // step to their predecessor are skipped unless they sit on a colour stop.
                if (i > 0 && i < steps.Count - 1)
                {
                    double previousValue = steps[i - 1];
                    var colorStops = ColorStops;
                    if (colorStops != null && colorStops.IsValueAtColorStop(value, scale.Minimum, scale.Maximum))
                    {
                        // A colour-stop value that follows a crowded, non-stop value overwrites
                        // that value's annotation. For step 10 and values 10 and 15 (a stop), 15
                        // replaces 10. With i > 1, the first annotation is never overwritten.
                        if (i > 1 && (!ColorStops.IsValueAtColorStop(previousValue, scale.Minimum, scale.Maximum) && value - previousValue < stepSize * .75))
                        {
                            annotationCounter--;
                        }
                    }
                    else if (value - previousValue < stepSize * .75)
                    {
                        continue;
                    }
                }

                FrameworkElement annotation = GetOrCreateAnnotation(annotationCounter++);
                annotation.DataContext = new AnnotationContext { Value = value, ValueString = GetValueString(value), Foreground = GetForeground(value) };
                PlotAnnotation(annotation);
            }

            TrimAnnotations(annotationCounter);
        }

        /// <summary>
        /// Colour stops only apply when Foreground is a SolidColorBrush that is exactly
        /// Transparent. Any other foreground is used as is.
        /// </summary>
        private Brush GetForeground(double value)
        {
            ColorStopCollection colorStops = ColorStops;
            if (!(Foreground is SolidColorBrush) || ((SolidColorBrush)Foreground).Color != Colors.Transparent || colorStops == null || colorStops.Count == 0)
            {
                return Foreground;
            }

            return new SolidColorBrush(colorStops.GetColor(colorStops.MappingMode == ColorStopMappingMode.Absolute ? value : Scale.GetValueRatio(value)));
        }

        /// <summary>
        /// Called both from UpdateVisual and on SizeChanged, because the pivot and size used here
        /// depend on the element's measured size.
        /// </summary>
        private void PlotAnnotation(FrameworkElement annotation)
        {
            if (annotation.DataContext == EmptyDataContext)
            {
                return;
            }

            var scale = Scale;
            var context = (AnnotationContext)annotation.DataContext;

            double bounded = scale.GetBoundedValue(context.Value);
            // Y is subtracted because screen Y grows downward while the angle runs
            // counter-clockwise from the positive X axis.
            double theta = (scale.GetAngle(bounded)).ToRadians();
            double length = scale.GetActualRadius(this) + this.ActualOffset;
            Point center = scale.GetActualCenterPoint(this);

            Point position = new Point(
                    center.X + (length * Math.Cos(theta)),
                    center.Y - (length * Math.Sin(theta)));

            Point pivot = annotation.GetPivot();

            var rotateTransform = new RotateTransform { CenterX = pivot.X, CenterY = pivot.Y };
            var positioner = new TranslateTransform { X = -1 * pivot.X, Y = -1 * pivot.Y };
            var alignmentTransform = new TranslateTransform();
            double degrees = theta.ToDegrees(true);
            while (degrees < 0) degrees += 360;
            double offsetPivot = 0D;

            Size size = Size.Empty;

            switch (Orientation)
            {
                case AnnotationOrientation.Horizontal:
                    size = annotation.GetSize();
                    break;
                case AnnotationOrientation.NormalToScale:
                    {
                        offsetPivot = pivot.X;
                        rotateTransform.Angle = ((-1) * theta.ToDegrees()) % 360;
                        // On the left half of the dial, the radial label is turned by 180° toward
                        // zero so that the text is not upside down.
                        if (degrees > 90 && degrees < 270)
                        {
                            rotateTransform.Angle += Math.Sign(rotateTransform.Angle) * -180;
                        }
                    }
                    break;
                case AnnotationOrientation.TangentToScale:
                    offsetPivot = pivot.Y;
                    // Rotated 90° from the radial direction, so the label runs along the arc.
                    rotateTransform.Angle = (((-1) * theta.ToDegrees()) + 90) % 360;
                    break;
            }

            switch (this.Alignment)
            {
                case RadialAnnotationAlignment.Inside:
                    if (Orientation == AnnotationOrientation.Horizontal)
                    {
                        // Horizontal labels are moved toward the centre. At 0° the box sits left
                        // of the point and is vertically centred; at 90° it sits just below the
                        // point.
                        positioner.X = -1 * size.Width * (0.5 + 0.5 * Math.Cos(theta));
                        positioner.Y = -1 * size.Height * (1 - (0.5 + (0.5 * Math.Sin(theta))));
                    }
                    else
                    {
                        // Rotated labels shift half their extent along the radius, toward the
                        // centre here and away from it for Outside.
                        alignmentTransform.X = -1 * offsetPivot * Math.Cos(theta);
                        alignmentTransform.Y = (offsetPivot) * Math.Sin(theta);
                    }
                    break;
                case RadialAnnotationAlignment.Outside:
                    if (Orientation == AnnotationOrientation.Horizontal)
                    {
                        positioner.X = (-1) * size.Width * (1 - (0.5 + 0.5 * Math.Cos(theta)));
                        positioner.Y = (-1) * size.Height * (0.5 + 0.5 * Math.Sin(theta));
                    }
                    else
                    {
                        alignmentTransform.X = offsetPivot * Math.Cos(theta);
                        alignmentTransform.Y = (-1) * offsetPivot * Math.Sin(theta);
                    }
                    break;
            }

            // Order matters: the rotation happens around the pivot before the pivot is moved to
            // the origin, and the alignment shift is applied last in screen space.
            var transform = new TransformGroup();
            transform.Children.Add(rotateTransform);
            transform.Children.Add(positioner);
            transform.Children.Add(alignmentTransform);

            annotation.RenderTransform = transform;
            annotation.SetValue(Canvas.LeftProperty, position.X);
            annotation.SetValue(Canvas.TopProperty, position.Y);
        }

        private FrameworkElement GetOrCreateAnnotation(int index)
        {
            while (annotationContainer.Children.Count < index + 1)
            {
                FrameworkElement annotation = AnnotationTemplate.LoadContent() as FrameworkElement;
                annotation.DataContext = EmptyDataContext;
                // Re-plots once the template content has been measured, because the first plot may
                // have seen a zero size.
                annotation.SizeChanged += (s, e) => PlotAnnotation((FrameworkElement)s);
                annotationContainer.Children.Add(annotation);
            }
            return (FrameworkElement)annotationContainer.Children[index];
        }

        private void TrimAnnotations(int index)
        {
            var annotations = annotationContainer.Children;
            while (annotations.Count > index)
            {
                annotations.RemoveAt(annotations.Count - 1);
            }
        }
    }

}
