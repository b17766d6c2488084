/*
 * Shows a value on a radial scale by placing and rotating a marker element created from
 * PointerTemplate. OnApplyTemplate adds an empty Canvas to the template's LayoutRoot grid.
 * UpdateVisual loads the marker on first use through the Marker property, adds it to that canvas,
 * and positions it with Canvas.Left and Canvas.Top plus a rotate-then-translate transform so it
 * lies along the value's angle. Changing PointerTemplate discards the current marker so the next
 * UpdateVisual builds a new one, and Alignment and Stretch changes also call UpdateVisual.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a pointer that indicates a value on a radial scale
    /// by a rotating marker.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    public class RadialMarkerPointer : RadialPointer
    {
        /// <summary>
        /// Identifies the <see cref="PointerTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointerTemplateProperty = DependencyProperty.Register("PointerTemplate", typeof(DataTemplate), typeof(RadialMarkerPointer), new PropertyMetadata(null, OnPointerTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="Alignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register("Alignment", typeof(RadialPointerAlignment), typeof(RadialMarkerPointer), new PropertyMetadata(RadialPointerAlignment.Inside, OnAlignmentChanged));

        /// <summary>
        /// Identifies the <see cref="Stretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(PointerStretch), typeof(RadialMarkerPointer), new PropertyMetadata(PointerStretch.Uniform, OnStretchChanged));

        /// <summary>
        /// False while the template is being rebuilt. UpdateVisual does nothing until
        /// OnApplyTemplate sets it.
        /// </summary>
        private bool templateApplied;
        private Grid layoutRoot;
        /// <summary>
        /// Holds at most the one marker, because UpdateVisual adds the marker only when the canvas
        /// is empty.
        /// </summary>
        private Canvas pointerContainer;
        private FrameworkElement marker;

        #region Constructors

        static RadialMarkerPointer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialMarkerPointer), new FrameworkPropertyMetadata(typeof(RadialMarkerPointer)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialMarkerPointer"/> class.
        /// </summary>
        public RadialMarkerPointer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the pointer template.
        /// </summary>
        /// <value>The pointer template.</value>
        public DataTemplate PointerTemplate
        {
            get { return (DataTemplate)GetValue(PointerTemplateProperty); }
            set { SetValue(PointerTemplateProperty, value); }
        }

        private static void OnPointerTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialMarkerPointer pointer = (RadialMarkerPointer)o;
            pointer.OnPointerTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        private void OnPointerTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            // Dropping the cached marker and emptying the canvas makes the Marker getter load the
            // new template on the next UpdateVisual, which then adds the fresh element.
            marker = null;
            if (pointerContainer != null)
            {
                pointerContainer.Children.Clear();
            }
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
            RadialMarkerPointer pointer = (RadialMarkerPointer)o;
            pointer.OnAlignmentChanged((RadialPointerAlignment)e.OldValue, (RadialPointerAlignment)e.NewValue);
        }

        private void OnAlignmentChanged(RadialPointerAlignment oldValue, RadialPointerAlignment newValue)
        {
            UpdateVisual();
        }

        /// <summary>
        /// Gets or sets the stretch.
        /// </summary>
        /// <value>The stretch.</value>
        public PointerStretch Stretch
        {
            get { return (PointerStretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        private static void OnStretchChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialMarkerPointer pointer = (RadialMarkerPointer)o;
            pointer.OnStretchChanged((PointerStretch)e.OldValue, (PointerStretch)e.NewValue);
        }

        private void OnStretchChanged(PointerStretch oldValue, PointerStretch newValue)
        {
            UpdateVisual();
        }

        private FrameworkElement Marker
        {
            get
            {
                // The marker is loaded lazily and cached. With no template, or with a template
                // whose root is not a FrameworkElement, it stays null, UpdateVisual draws nothing,
                // and loading is retried on each call.
                if (marker == null)
                {
                    DataTemplate template = this.PointerTemplate;
                    if (template != null)
                    {
                        marker = template.LoadContent() as FrameworkElement;
                    }
                    if (marker != null)
                    {
                        // Elements inside the template resolve their bindings against Context.
                        marker.DataContext = Context;
                    }
                }
                return marker;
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
            templateApplied = false;
            // A new template brings a new canvas, so the cached marker is dropped and recreated
            // rather than reused while it is still a child of the previous canvas.
            marker = null;
            base.OnApplyTemplate();
            // The template must provide a Grid named LayoutRoot. Otherwise layoutRoot is null and
            // adding the canvas throws.
            this.layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
            pointerContainer = new Canvas();
            layoutRoot.Children.Add(pointerContainer);
            templateApplied = true;
            UpdateVisual();
        }

        /// <summary>
        /// Updates the visual representation of this pointer.
        /// </summary>
        protected override void UpdateVisual()
        {
            RadialScale scale = Scale;
            FrameworkElement marker = Marker;
            if (!templateApplied || scale == null || marker == null)
            {
                return;
            }
            base.UpdateVisual();
            // The marker is added only once per canvas, so repeated updates move the same element
            // instead of stacking copies.
            if (pointerContainer.Children.Count == 0)
            {
                pointerContainer.Children.Add(marker);
            }
            // Half the marker's laid-out size. Both values are 0 until the marker has been
            // measured, so no centring applies before that.
            Point offsetToCenter = new Point(marker.ActualWidth / 2, marker.ActualHeight / 2);
            double value = scale.GetBoundedValue(this.ActualValue);
            double angle = RadialExtensions.ToRadians(scale.GetAngle(value));
            // Placing the marker's left edge half its width inside the scale radius plus offset
            // puts its middle on that radius.
            double distanceFromCenter = scale.GetActualRadius(this) + ActualOffset - offsetToCenter.X;
            Point center = scale.GetActualCenterPoint(this);
            Point location = new Point
            {
                X = center.X + distanceFromCenter * Math.Cos(angle),
                Y = center.Y - distanceFromCenter * Math.Sin(angle),
            };
            // Rotation is applied first, then translation. RotateTransform turns clockwise on
            // screen, so the angle is negated to match the scale's counterclockwise angle. The
            // shift of half the height toward angle plus 90 degrees centres the marker across the
            // ray. For example, with centre (150,150), radius 100, a 20 by 10 marker and angle 0,
            // the distance is 90, Left/Top is (240,150) and the shift is (0,-5), so the marker
            // covers x 240 to 260 and y 145 to 155 and is centred at (250,150).
            TranslateTransform offset = new TranslateTransform();
            var angleFix = angle + Math.PI / 2;
            offset.X = offsetToCenter.Y * Math.Cos(angleFix);
            offset.Y = -1 * offsetToCenter.Y * Math.Sin(angleFix);
            RotateTransform rotate = new RotateTransform();
            rotate.Angle = -1 * RadialExtensions.ToDegrees(angle);
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(rotate);
            transform.Children.Add(offset);
            marker.RenderTransform = transform;
            marker.SetValue(Canvas.LeftProperty, location.X);
            marker.SetValue(Canvas.TopProperty, location.Y);
        }

        #endregion
    }
}
