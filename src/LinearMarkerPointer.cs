/*
 * Draws a pointer as a marker element built from a DataTemplate and places it on a linear scale.
 * OnApplyTemplate adds a new Canvas to the template's LayoutRoot grid. UpdateVisual loads the
 * marker lazily into that Canvas and positions it at the scale point for the bounded value. It
 * also scales, rotates and shifts the marker according to Size, Stretch, orientation, offset and
 * alignment. Changes to the template, Size or Stretch all lead back to UpdateVisual, which does
 * nothing until the template, a scale and a marker all exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// OnApplyTemplate casts this part straight to Grid and adds to its Children, so a template
    /// without a LayoutRoot Grid fails at that point.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class LinearMarkerPointer : LinearPointer
    {
        #region Private Members

        /// <summary>
        /// Guards UpdateVisual: it stays false until LayoutRoot and the pointer Canvas exist.
        /// </summary>
        private bool templateApplied;
        private Grid layoutRoot;
        private Canvas pointerContainer;
        /// <summary>
        /// Cached marker built from PointerTemplate. It is reset to null whenever the template
        /// changes or the control template is reapplied.
        /// </summary>
        private FrameworkElement marker;

        #endregion

        #region Dependency Properties

        #region PointerTemplate Dependency Property

        public static readonly DependencyProperty PointerTemplateProperty = DependencyProperty.Register(
            "PointerTemplate",
            typeof(DataTemplate),
            typeof(LinearMarkerPointer),
            new PropertyMetadata(null, OnPointerTemplateChanged));

        private static void OnPointerTemplateChanged(DependencyObject o,
                                                     DependencyPropertyChangedEventArgs e)
        {
            LinearMarkerPointer p = (LinearMarkerPointer)o;
            p.OnPointerTemplateChanged(
                (DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        #endregion

        #region Size Dependency Property

        /// <summary>
        /// Defaults to 1.0. In Absolute mapping mode it is used directly as the marker width.
        /// Otherwise it is multiplied by the scale's height for this pointer.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(double),
            typeof(LinearMarkerPointer),
            new PropertyMetadata(1.0, OnSizeChanged));

        private static void OnSizeChanged(DependencyObject o,
                                          DependencyPropertyChangedEventArgs e)
        {
            LinearMarkerPointer p = (LinearMarkerPointer)o;
            p.OnSizeChanged(
                (double)e.OldValue, (double)e.NewValue);
        }

        #endregion

        #region Stretch Dependency Property

        /// <summary>
        /// Defaults to Uniform, which scales the marker on both axes. None leaves it at its natural
        /// size, and any other value scales only the marker's width.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            "Stretch",
            typeof(PointerStretch),
            typeof(LinearMarkerPointer),
            new PropertyMetadata(PointerStretch.Uniform, OnStretchChanged));

        private static void OnStretchChanged(DependencyObject o,
                                             DependencyPropertyChangedEventArgs e)
        {
            LinearMarkerPointer p = (LinearMarkerPointer)o;
            p.OnStretchChanged(
                (PointerStretch)e.OldValue, (PointerStretch)e.NewValue);
        }

        #endregion

        #endregion

        #region Constructor

        static LinearMarkerPointer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LinearMarkerPointer),
                new FrameworkPropertyMetadata(typeof(LinearMarkerPointer)));
        }

        public LinearMarkerPointer()
            : base()
        {
        }

        #endregion

        #region Public Properties

        public DataTemplate PointerTemplate
        {
            get { return (DataTemplate)GetValue(PointerTemplateProperty); }
            set { SetValue(PointerTemplateProperty, value); }
        }

        /// <summary>
        /// Clears both the cached marker and the Canvas. UpdateVisual adds a marker only when the
        /// Canvas is empty, so this step is what lets the new template's content replace the old
        /// one.
        /// </summary>
        void OnPointerTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            marker = null;

            if (pointerContainer != null)
            {
                pointerContainer.Children.Clear();
            }

            UpdateVisual();
        }

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        void OnSizeChanged(double oldValue, double newValue)
        {
            UpdateVisual();
        }

        public PointerStretch Stretch
        {
            get { return (PointerStretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        void OnStretchChanged(PointerStretch oldValue, PointerStretch newValue)
        {
            UpdateVisual();
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Example: with relative mapping, a scale height of 30 for this pointer and Size 0.5, the
        /// result is 15. With no scale it returns 0.
        /// </summary>
        public double ActualSize
        {
            get
            {
                if (MappingMode == PointerMappingMode.Absolute)
                {
                    return Size;
                }

                LinearScale scale = Scale;
                if (scale == null)
                {
                    return 0;
                }
                else
                {
                    return scale.GetActualHeight(this) * Size;
                }
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The template content is loaded on first access and given the pointer's Context as its
        /// DataContext. If the template is null, or its root is not a FrameworkElement, the result
        /// stays null and loading is tried again on the next access.
        /// </summary>
        private FrameworkElement Marker
        {
            get
            {
                if (marker == null)
                {
                    DataTemplate template = PointerTemplate;
                    if (template != null)
                    {
                        marker = template.LoadContent() as FrameworkElement;
                    }

                    if (marker != null)
                    {
                        marker.DataContext = Context;
                    }
                }

                return marker;
            }
        }

        #endregion

        #region Public Methods

        public override void OnApplyTemplate()
        {
            templateApplied = false;
            marker = null;

            base.OnApplyTemplate();

            layoutRoot = (Grid)GetTemplateChild("LayoutRoot");

            // A new Canvas is created each time the template is applied, and it is empty, so the
            // next UpdateVisual adds the marker into it.
            pointerContainer = new Canvas();

            layoutRoot.Children.Add(pointerContainer);

            templateApplied = true;

            UpdateVisual();
        }

        #endregion

        #region Protected Methods

        protected override void UpdateVisual()
        {
            // If the template hasn't been applied or there is no scale
            // or marker yet, do nothing until called again.
            LinearScale scale = Scale;
            FrameworkElement marker = Marker;
            if (!templateApplied || scale == null || marker == null)
            {
                return;
            }

            base.UpdateVisual();

            // Adds the marker only once per Canvas. Later updates change only its transforms and
            // position.
            if (pointerContainer.Children.Count == 0)
            {
                pointerContainer.Children.Add(marker);
            }

            bool horizontal = scale.Orientation == Orientation.Horizontal;
            double offset = ActualOffset;

            double value = scale.GetBoundedValue(ActualValue);
            Point point = scale.GetPoint(this, value);
            Point center = new Point(marker.ActualWidth / 2.0, marker.ActualHeight / 2.0);
            double actualSize = ActualSize;

            // Divides the target size by the marker's natural width. For example, with width 20
            // and an ActualSize of 30, the factor is 1.5. Before layout, ActualWidth is 0, and
            // Math.Max keeps the divisor at 1.
            double stretchFactor = actualSize / Math.Max(1.0, center.X * 2.0);
            PointerStretch stretch = Stretch;
            ScaleTransform scaleTransform = new ScaleTransform()
            {
                CenterX = center.X,
                CenterY = center.Y,
                ScaleX = (stretch != PointerStretch.None) ? stretchFactor : 1,
                ScaleY = (stretch == PointerStretch.Uniform) ? stretchFactor : 1
            };

            // The template is drawn for a vertical scale. A horizontal scale turns the marker by
            // 90 degrees about its center.
            RotateTransform rotateTransform = new RotateTransform()
            {
                CenterX = center.X,
                CenterY = center.Y,
                Angle = horizontal ? 90 : 0
            };

            // Moves the marker by half its scaled width toward one side of the scale. For example,
            // center.X 10 with ScaleX 1.5 adds or subtracts 15. Any other alignment keeps the
            // marker centered on the offset line.
            switch (Alignment)
            {
                case LinearPointerAlignment.BottomOrRight:
                    offset += center.X * scaleTransform.ScaleX;
                    break;
                case LinearPointerAlignment.TopOrLeft:
                    offset -= center.X * scaleTransform.ScaleX;
                    break;
                default:
                    break;
            }
            
            // Subtracting the center places the marker's middle on the Canvas point. The offset is
            // applied across the scale: along X for a vertical scale and along Y for a horizontal
            // one.
            TranslateTransform translateTransform = new TranslateTransform()
            {
                X = -1.0 * center.X + (!horizontal ? offset : 0),
                Y = -1.0 * center.Y + (horizontal ? offset : 0)
            };

            // The transforms apply in the order added: scale, then rotate, both about the unscaled
            // center, then translate. This keeps the alignment shift above in screen units.
            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(translateTransform);

            marker.RenderTransform = transformGroup;

            // The Canvas point comes from scale.GetPoint for the bounded value. The render
            // transforms then place the marker relative to that point.
            marker.SetValue(Canvas.LeftProperty, point.X);
            marker.SetValue(Canvas.TopProperty, point.Y);
        }

        #endregion
    }
}
