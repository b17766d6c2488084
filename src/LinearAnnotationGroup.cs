/*
 * Generates one templated annotation element per scale step and places it on a canvas along a
 * LinearScale. Changes to Scale or Alignment, the current scale's ScaleChanged event, and template
 * application all lead to UpdateVisual, which does nothing until OnApplyTemplate has built the
 * canvas. UpdateVisual walks the scale's step values, skips or overwrites steps that crowd a
 * neighbour, reuses or creates elements by slot index, gives each one a fresh AnnotationContext,
 * and then removes surplus elements. PlotAnnotation turns a context's value into a canvas position
 * plus a rotate/center/align transform group, and each element's SizeChanged handler runs it
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a group of annotations that can be mapped to a linear scale.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public sealed class LinearAnnotationGroup : AnnotationGroup, IColorStopComponent
    {
        #region Private members

        /// <summary>
        /// Shared sentinel DataContext given to newly loaded elements; PlotAnnotation compares by
        /// reference and skips any element still holding it, so a SizeChanged before a real context
        /// is assigned positions nothing.
        /// </summary>
        private static readonly object EmptyDataContext = new AnnotationContext();

        /// <summary>
        /// Guards UpdateVisual; it is false until OnApplyTemplate has found LayoutRoot and added
        /// the canvas.
        /// </summary>
        private bool templateApplied;
        private Grid layoutRoot;
        /// <summary>
        /// Holds the annotation elements; a child's position in Children is the slot index used by
        /// GetOrCreateAnnotation and TrimAnnotations.
        /// </summary>
        private Canvas annotationContainer;

        #endregion Private members

        #region Constructors

        static LinearAnnotationGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearAnnotationGroup), new FrameworkPropertyMetadata(typeof(LinearAnnotationGroup)));
        }

        #endregion Constructors

        #region Public members

        /// <summary>
        /// Identifies the Scale dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(LinearScale),
            typeof(LinearAnnotationGroup),
            new PropertyMetadata(null, OnScaleChanged));

        /// <summary>
        /// Gets or sets a <see cref="LinearScale"/> that represents the scale that the annotation group is applied to.
        /// </summary>
        public LinearScale Scale
        {
            get { return (LinearScale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearAnnotationGroup source = (LinearAnnotationGroup)o;
            source.OnScaleChanged((LinearScale)e.OldValue, (LinearScale)e.NewValue);
        }

        /// <summary>
        /// Moves the ScaleChanged subscription from the old scale to the new one, so only the
        /// current scale triggers redraws, then redraws once for the swap itself.
        /// </summary>
        private void OnScaleChanged(LinearScale oldValue, LinearScale newValue)
        {
            // Detach old handler.
            if (oldValue != null)
            {
                oldValue.ScaleChanged -= OnScaleChanged;
            }

            // Attach new handler.
            if (newValue != null)
            {
                newValue.ScaleChanged += OnScaleChanged;
            }

            OnScaleChanged();
        }

        /// <summary>
        /// Called when the scale changed.
        /// </summary>
        /// <param name="sender">The object triggering the "ScaleChanged" event.</param>
        /// <param name="e">EventArgs.</param>
        void OnScaleChanged(object sender, EventArgs e)
        {
            OnScaleChanged();
        }

        void OnScaleChanged()
        {
            UpdateVisual();
        }

        /// <summary>
        /// Identifies the Alignment dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment",
            typeof(LinearAnnotationAlignment),
            typeof(LinearAnnotationGroup),
            new PropertyMetadata( LinearAnnotationAlignment.TopOrLeft, OnAlignmentChanged));

        /// <summary>
        /// Gets or sets a value that determines the alignment of the annotations in the group.
        /// </summary>
        public LinearAnnotationAlignment Alignment
        {
            get { return (LinearAnnotationAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearAnnotationGroup source = (LinearAnnotationGroup)o;
            source.OnAlignmentChanged((LinearAnnotationAlignment)e.OldValue, (LinearAnnotationAlignment)e.NewValue);
        }

        private void OnAlignmentChanged(LinearAnnotationAlignment oldValue, LinearAnnotationAlignment newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets the position of the group relative to its scale, independent of <see cref="MappingMode"/>.
        /// </summary>
        public double ActualOffset
        {
            get
            {
                // In absolute mode Offset is used as is; otherwise it is a fraction of the scale's
                // actual height, e.g. Offset 0.5 with height 40 gives 20, and no scale gives 0.
                if (MappingMode == AnnotationMappingMode.Absolute)
                {
                    return Offset;
                }

                LinearScale scale = Scale;

                if (scale == null)
                {
                    return 0;
                }

                return scale.GetActualHeight(this) * Offset;
            }
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="LinearAnnotationGroup"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Cleared first so that any UpdateVisual reached during base.OnApplyTemplate returns
            // early instead of using the previous template's canvas.
            templateApplied = false;

            base.OnApplyTemplate();

            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");

            // A new canvas is created for each applied template, so elements from an earlier
            // template are not carried over.
            annotationContainer = new Canvas();
            layoutRoot.Children.Add(annotationContainer);

            templateApplied = true;

            UpdateVisual();
        }

        /// <summary>
        /// Updates the visual.
        /// </summary>
        protected override void UpdateVisual()
        {
            if (!templateApplied)
            {
                return;
            }

            LinearScale scale = Scale;

            // Without a scale or an AnnotationTemplate there is nothing to generate, so every
            // existing element is removed.
            if (scale == null || AnnotationTemplate == null)
            {
                TrimAnnotations(0);
            }
            else
            {
                base.UpdateVisual();

                double stepSize = scale.GetStepSize(this);
                // Steps are copied into a list so each step can be compared with its predecessor
                // by index.
                IList<double> steps = new List<double>(scale.GetSteps(this, stepSize));
                // Next element slot to fill; it advances separately from i because skipped steps
                // use no slot and an overwriting step reuses the previous one.
                int index = 0;

                for (int i = 0; i < steps.Count; i++)
                {
                    double value = steps[i];

                    // Get rid of duplicate annotations.
                    if (i > 0 && i < steps.Count - 1)
                    {
                        // The first and last steps are always kept. An interior step closer than
                        // 0.75 step to its predecessor in the list is skipped, unless it sits at a
                        // color stop. In that case it takes over the predecessor's slot if the
                        // predecessor is not itself a stop and is not the first step. Example with
                        // stepSize 10, steps 0,10,13,20,30 and a stop at 13: 13 is 3 from 10, so
                        // it replaces 10's element. 20 is 7 from 13, so it is skipped, and 30 is
                        // kept as last.
                        double previousValue = steps[i - 1];
                        if (ColorStops.IsValueAtColorStop(value, scale.Minimum, scale.Maximum))
                        {
                            // If gap is less than step size, overwrite the last step.
                            if (i > 1 && !ColorStops.IsValueAtColorStop(previousValue, scale.Minimum, scale.Maximum) && value - previousValue < stepSize * .75)
                            {
                                index--;
                            }
                        }
                        else if (value - previousValue < stepSize * .75)
                        {
                            // Skipped without consuming a slot, so the next kept step fills this
                            // position.
                            continue;
                        }
                    }

                    // Slot index is post-incremented, so after an index-- above the same element
                    // is reused and rewritten.
                    FrameworkElement annotation = GetOrCreateAnnotation(index++);
                    annotation.DataContext = new AnnotationContext
                    {
                        Value = value,
                        ValueString = GetValueString(value),
                        Foreground = GetForeground(value)
                    };

                    // Positioning happens after the DataContext is set, because PlotAnnotation
                    // reads the value from it.
                    PlotAnnotation(annotation);
                }

                // Drops elements beyond the last slot used, e.g. when a narrower range yields
                // fewer steps than before.
                TrimAnnotations(index);
            }
        }

        /// <summary>
        /// A transparent SolidColorBrush Foreground means color by stops: the color comes from
        /// ColorStops using the value's ratio on the scale in relative mode, or the raw value
        /// otherwise. Any other Foreground, or an empty stop collection, returns Foreground
        /// unchanged.
        /// </summary>
        Brush GetForeground(double value)
        {
            ColorStopCollection colorStops = ColorStops;

            if (Foreground is SolidColorBrush && ((SolidColorBrush)Foreground).Color == Colors.Transparent && colorStops != null && colorStops.Count > 0)
            {
                return new SolidColorBrush(colorStops.GetColor(colorStops.MappingMode == ColorStopMappingMode.Relative ? Scale.GetValueRatio(value) : value));
            }

            return Foreground;
        }

        #endregion Public members

        #region Private members

        private void PlotAnnotation(FrameworkElement annotation)
        {
            // Elements still holding the sentinel have no value yet, so there is nothing to place.
            if (annotation.DataContext == EmptyDataContext)
            {
                return;
            }

            // The scale, for which the annotation is generated.
            LinearScale scale = Scale;
            // The context with the value to be positioned.
            AnnotationContext context = (AnnotationContext)annotation.DataContext;

            // The value goes through GetBoundedValue before GetPoint turns it into the canvas
            // point that the element's pivot is placed on.
            double bounded = scale.GetBoundedValue(context.Value);
            Point newPosition = scale.GetPoint(this, bounded);

            // Get the pivot in annotation to rotate it.
            Point pivot = FrameworkElementExtensions.GetPivot(annotation);
            bool horizontal = scale.Orientation == System.Windows.Controls.Orientation.Horizontal;
            double offset = ActualOffset;

            // Transforms apply in the order added: rotate about the pivot, then shift by minus the
            // pivot so the pivot lands on the scale point, plus ActualOffset across the scale (Y
            // for a horizontal scale, X for a vertical one).
            RotateTransform angularTransform = new RotateTransform { CenterX = pivot.X, CenterY = pivot.Y };
            TranslateTransform centeringTransform = new TranslateTransform
            {
                X = -1 * pivot.X + (horizontal ? 0 : offset),
                Y = -1 * pivot.Y + (horizontal ? offset : 0)
            };
            TranslateTransform alignmentTransform = new TranslateTransform();
            double alignment = 0;

            // Orientation picks the rotation and which pivot coordinate lies across the scale for
            // alignment, e.g. NormalToScale on a horizontal scale rotates -90 and uses pivot.X.
            switch (Orientation)
            {
                case AnnotationOrientation.Horizontal:
                    alignment = horizontal ? pivot.Y : pivot.X;
                    break;
                case AnnotationOrientation.NormalToScale:
                    alignment = pivot.X;
                    angularTransform.Angle = horizontal ? -90 : 0;
                    break;
                case AnnotationOrientation.TangentToScale:
                    alignment = pivot.Y;
                    angularTransform.Angle = horizontal ? 0 : -90;
                    break;
            }

            // Alignment
            switch (Alignment)
            {
                // BottomOrRight shifts the element by +alignment across the scale and TopOrLeft by
                // -alignment, e.g. horizontal scale with pivot.Y 8 and TopOrLeft gives Y = -8;
                // other values leave it centered on the offset line.
                case LinearAnnotationAlignment.BottomOrRight:
                    alignmentTransform.X = alignment * (horizontal ? 0 : 1);
                    alignmentTransform.Y = alignment * (horizontal ? 1 : 0);
                    break;
                case LinearAnnotationAlignment.TopOrLeft:
                    alignmentTransform.X = alignment * (horizontal ? 0 : -1);
                    alignmentTransform.Y = alignment * (horizontal ? -1 : 0);
                    break;
            }

            TransformGroup transforms = new TransformGroup();
            transforms.Children.Add(angularTransform);
            transforms.Children.Add(centeringTransform);
            transforms.Children.Add(alignmentTransform);

            annotation.RenderTransform = transforms;

            // Canvas Left/Top are the raw scale point; all centering and alignment come from the
            // RenderTransform.
            annotation.SetValue(Canvas.LeftProperty, newPosition.X);
            annotation.SetValue(Canvas.TopProperty, newPosition.Y);
        }

        /// <summary>
        /// Loads elements from AnnotationTemplate until the requested slot exists, giving each new
        /// one the sentinel context and a SizeChanged handler that replots it; existing elements
        /// are returned for reuse.
        /// </summary>
        private FrameworkElement GetOrCreateAnnotation(int index)
        {
            UIElementCollection annotations = annotationContainer.Children;

            while (annotations.Count < index + 1)
            {
                FrameworkElement annotation = AnnotationTemplate.LoadContent() as FrameworkElement;
                annotation.DataContext = EmptyDataContext;
                annotation.SizeChanged += (s, e) => { PlotAnnotation((FrameworkElement)s); };

                annotations.Add(annotation);
            }

            return (FrameworkElement)annotations[index];
        }

        /// <summary>
        /// Removes children from the end until exactly index remain; 0 clears the canvas.
        /// </summary>
        private void TrimAnnotations(int index)
        {
            UIElementCollection annotations = annotationContainer.Children;

            while (annotations.Count > index)
            {
                annotations.RemoveAt(annotations.Count - 1);
            }
        }

        #endregion Private members
    }
}
