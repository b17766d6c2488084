/*
 * Hosts a radial gauge's ranges, tick mark groups, annotation groups and pointers, and wires each
 * item to the gauge. Each collection property subscribes to its collection's change events. Every
 * item already present or newly added gets one-way bindings to the gauge's Scale and ColorStops
 * unless it sets or binds them itself, and pointers also take Value, EnableAnimation and
 * EnableAnimationOnLoad. The constructor fills all four properties with empty default collections.
 * OnApplyTemplate later drops an empty default so a value from a style can apply, and puts the
 * default back if nothing else does. Changing Type merges a named resource dictionary and
 * reapplies the template, and a size change on any bound pointer triggers
 * RebuildActualsAndColorStops.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a gauge that has a circular <see cref="RadialScale"/>.
    /// </summary>
    public class RadialGauge : RadialGaugeBase
    {
        /// <summary>
        /// Identifies the <see cref="Type"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(RadialGaugeType), typeof(RadialGauge), new PropertyMetadata(RadialGaugeType.Circular, OnTypeChanged));

        /// <summary>
        /// Identifies the <see cref="Ranges"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangesProperty = DependencyProperty.Register("Ranges", typeof(RadialRangeCollection), typeof(RadialGauge), new PropertyMetadata(null, OnRangesChanged));

        /// <summary>
        /// Identifies the <see cref="TickMarks"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TickMarksProperty = DependencyProperty.Register("TickMarks", typeof(RadialTickMarkCollection), typeof(RadialGauge), new PropertyMetadata(null, OnTickMarksChanged));

        /// <summary>
        /// Identifies the <see cref="Annotations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations", typeof(RadialAnnotationCollection), typeof(RadialGauge), new PropertyMetadata(null, OnAnnotationsChanged));

        /// <summary>
        /// Identifies the <see cref="Pointers"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointersProperty = DependencyProperty.Register("Pointers", typeof(RadialPointerCollection), typeof(RadialGauge), new PropertyMetadata(null, OnPointersChanged));

        /// <summary>
        /// Cleared at the start of OnApplyTemplate and set only after the base template work and
        /// the license check have run, just before UpdateVisual.
        /// </summary>
        private bool templateApplied;
        /// <summary>
        /// The last size reported by any bound pointer's SizeChanged event. All pointers share it,
        /// so a rebuild happens only when a reported size differs from the previous report.
        /// </summary>
        private Size lastInternalElementSize;
        private ColorStopCollection defaultColorStops;
        /// <summary>
        /// The collections created by the constructor. OnApplyTemplate compares the current
        /// property values against these references to tell whether anything has replaced them.
        /// </summary>
        private RadialRangeCollection defaultRanges;
        private RadialTickMarkCollection defaultTickMarks;
        private RadialAnnotationCollection defaultAnnotations;
        private RadialPointerCollection defaultPointers;

        #region Constructors

        static RadialGauge()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialGauge), new FrameworkPropertyMetadata(typeof(RadialGauge)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialGauge"/> class.
        /// </summary>
        public RadialGauge()
        {
            // Assigning the properties here runs their change callbacks, which subscribe to each
            // empty collection. Items added later, for example from XAML, are therefore bound as
            // they arrive.
            this.defaultRanges = new RadialRangeCollection();
            this.defaultTickMarks = new RadialTickMarkCollection();
            this.defaultAnnotations = new RadialAnnotationCollection();
            this.defaultPointers = new RadialPointerCollection();
            this.Ranges = this.defaultRanges;
            this.TickMarks = this.defaultTickMarks;
            this.Annotations = this.defaultAnnotations;
            this.Pointers = this.defaultPointers;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public RadialGaugeType Type
        {
            get { return (RadialGaugeType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// The static callbacks cast the sender to RadialGauge and forward typed old and new values
        /// to instance handlers, and every property in this class follows the same pattern.
        /// </summary>
        private static void OnTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)o;
            gauge.OnTypeChanged((RadialGaugeType)e.OldValue, (RadialGaugeType)e.NewValue);
        }

        private void OnTypeChanged(RadialGaugeType oldValue, RadialGaugeType newValue)
        {
            // Each Type value selects a resource dictionary by name in SetStyle.
            SetStyle(newValue);
        }

        /// <summary>
        /// Gets or sets the ranges.
        /// </summary>
        /// <value>The ranges.</value>
        public RadialRangeCollection Ranges
        {
            get { return (RadialRangeCollection)GetValue(RangesProperty); }
            set { SetValue(RangesProperty, value); }
        }

        private static void OnRangesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)o;
            gauge.OnRangesChanged((RadialRangeCollection)e.OldValue, (RadialRangeCollection)e.NewValue);
        }

        private void OnRangesChanged(RadialRangeCollection oldValue, RadialRangeCollection newValue)
        {
            // Detaches from the replaced collection so its later changes no longer rebind items to
            // this gauge.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnRangesChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnRangesChanged;
                // Items already in the new collection are bound now, because no change event will
                // report them.
                BindRanges(newValue);
            }
        }

        private void OnRangesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Ranges = Ranges;
            // Binds the first item listed in NewItems. A pure removal has no NewItems, so nothing
            // is bound.
            if (e.NewItems != null)
            {
                BindRange((RadialRange)e.NewItems[0]);
            }
        }

        private void BindRanges(RadialRangeCollection ranges)
        {
            foreach (RadialRange range in ranges)
            {
                BindRange(range);
            }
        }

        private void BindRange(RadialRange range)
        {
            // A Scale that the range sets locally or through its own binding is left alone.
            // Otherwise the range follows the gauge's Scale.
            if (!range.IsPropertySetOrHasBinding(RadialRange.ScaleProperty))
            {
                range.CreateBinding(RadialRange.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }
            // ColorStops is bound to the gauge when the range provides none, and also when its
            // current collection reports IsDefault. A default collection therefore gives way to
            // the gauge's color stops.
            if (!range.IsPropertySetOrHasBinding(Range.ColorStopsProperty) || (range.ColorStops != null && range.ColorStops.IsDefault))
            {
                range.CreateBinding(Range.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// Gets or sets the scale tickMarks.
        /// </summary>
        /// <value>The scale tickMarks.</value>
        public RadialTickMarkCollection TickMarks
        {
            get { return (RadialTickMarkCollection)GetValue(TickMarksProperty); }
            set { SetValue(TickMarksProperty, value); }
        }

        private static void OnTickMarksChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)o;
            gauge.OnTickMarksChanged((RadialTickMarkCollection)e.OldValue, (RadialTickMarkCollection)e.NewValue);
        }

        private void OnTickMarksChanged(RadialTickMarkCollection oldValue, RadialTickMarkCollection newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnTickMarksChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnTickMarksChanged;
                BindTickMarks(newValue);
            }
        }

        private void OnTickMarksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TickMarks = TickMarks;
            if (e.NewItems != null)
            {
                BindTickMarkGroup((RadialTickMarkGroup)e.NewItems[0]);
            }
        }

        private void BindTickMarks(RadialTickMarkCollection tickmarks)
        {
            // Binds every group already in the collection. BindTickMarkGroup also handles single
            // groups added later through the change event.
            foreach (RadialTickMarkGroup tickmarkGroup in tickmarks)
            {
                BindTickMarkGroup(tickmarkGroup);
            }
        }

        private void BindTickMarkGroup(RadialTickMarkGroup tickmarkGroup)
        {
            // Applies the same rules as BindRange to tick mark groups: Scale and ColorStops follow
            // the gauge unless the group provides its own, and a collection marked IsDefault
            // counts as not provided.
            if (!tickmarkGroup.IsPropertySetOrHasBinding(RadialTickMarkGroup.ScaleProperty))
            {
                tickmarkGroup.CreateBinding(RadialTickMarkGroup.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }
            if (!tickmarkGroup.IsPropertySetOrHasBinding(TickMarkGroup.ColorStopsProperty) || (tickmarkGroup.ColorStops != null && tickmarkGroup.ColorStops.IsDefault))
            {
                tickmarkGroup.CreateBinding(TickMarkGroup.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// Gets or sets the annotations.
        /// </summary>
        /// <value>The annotations.</value>
        public RadialAnnotationCollection Annotations
        {
            get { return (RadialAnnotationCollection)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }

        private static void OnAnnotationsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)o;
            gauge.OnAnnotationsChanged((RadialAnnotationCollection)e.OldValue, (RadialAnnotationCollection)e.NewValue);
        }

        private void OnAnnotationsChanged(RadialAnnotationCollection oldValue, RadialAnnotationCollection newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnAnnotationsChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnAnnotationsChanged;
                BindAnnotations(newValue);
            }
        }

        private void OnAnnotationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Annotations = Annotations;
            if (e.NewItems != null)
            {
                BindAnnotationGroup((RadialAnnotationGroup)e.NewItems[0]);
            }
        }

        private void BindAnnotations(RadialAnnotationCollection annotations)
        {
            foreach (RadialAnnotationGroup annotationGroup in annotations)
            {
                BindAnnotationGroup(annotationGroup);
            }
        }

        private void BindAnnotationGroup(RadialAnnotationGroup annotationGroup)
        {
            // Applies the same rules to annotation groups: Scale and ColorStops come from the
            // gauge unless set or bound on the group, with an IsDefault collection replaced.
            if (!annotationGroup.IsPropertySetOrHasBinding(RadialAnnotationGroup.ScaleProperty))
            {
                annotationGroup.CreateBinding(RadialAnnotationGroup.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }
            if (!annotationGroup.IsPropertySetOrHasBinding(AnnotationGroup.ColorStopsProperty) || (annotationGroup.ColorStops != null && annotationGroup.ColorStops.IsDefault))
            {
                annotationGroup.CreateBinding(AnnotationGroup.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// Gets or sets the pointers.
        /// </summary>
        /// <value>The pointers.</value>
        public RadialPointerCollection Pointers
        {
            get { return (RadialPointerCollection)GetValue(PointersProperty); }
            set { SetValue(PointersProperty, value); }
        }

        private static void OnPointersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)o;
            gauge.OnPointersChanged((RadialPointerCollection)e.OldValue, (RadialPointerCollection)e.NewValue);
        }

        private void OnPointersChanged(RadialPointerCollection oldValue, RadialPointerCollection newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnPointersChanged;
                // Every pointer of the outgoing collection loses its SizeChanged handler, so those
                // pointers no longer trigger rebuilds on this gauge.
                foreach (RadialPointer pointer in oldValue)
                {
                    pointer.SizeChanged -= FrameworkElement_SizeChanged;
                }
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnPointersChanged;
                BindPointers(newValue);
            }
        }

        /// <summary>
        /// The collection-level handler for pointers. Unlike the other three, it also detaches the
        /// size handler from a removed pointer.
        /// </summary>
        private void OnPointersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Pointers = Pointers;
            // When an event carries both old and new items, as a replace does, both branches run:
            // the first old pointer is detached and the first new pointer is bound.
            if (e.OldItems != null)
            {
                ((RadialPointer)e.OldItems[0]).SizeChanged -= FrameworkElement_SizeChanged;
            }
            if (e.NewItems != null)
            {
                BindPointer((RadialPointer)e.NewItems[0]);
            }
        }

        private void BindPointers(RadialPointerCollection pointers)
        {
            foreach (RadialPointer pointer in pointers)
            {
                BindPointer(pointer);
            }
        }

        private void BindPointer(RadialPointer pointer)
        {
            // Scale, EnableAnimation, EnableAnimationOnLoad and Value are each bound one-way to
            // the gauge property of the same name, but only when the pointer neither sets nor
            // binds that property itself. A pointer can therefore show its own Value instead of
            // the gauge's.
            if (!pointer.IsPropertySetOrHasBinding(RadialPointer.ScaleProperty))
            {
                pointer.CreateBinding(RadialPointer.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }
            if (!pointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationProperty))
            {
                pointer.CreateBinding(Pointer.EnableAnimationProperty, this, "EnableAnimation", BindingMode.OneWay);
            }
            if (!pointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationOnLoadProperty))
            {
                pointer.CreateBinding(Pointer.EnableAnimationOnLoadProperty, this, "EnableAnimationOnLoad", BindingMode.OneWay);
            }
            if (!pointer.IsPropertySetOrHasBinding(Pointer.ValueProperty))
            {
                pointer.CreateBinding(Pointer.ValueProperty, this, "Value", BindingMode.OneWay);
            }
            if (!pointer.IsPropertySetOrHasBinding(Pointer.ColorStopsProperty) || (pointer.ColorStops != null && pointer.ColorStops.IsDefault))
            {
                pointer.CreateBinding(Pointer.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
            // Removing the handler before adding it keeps a single subscription per pointer, even
            // when the same pointer is bound twice, for example by a collection assignment
            // followed by a change event.
            pointer.SizeChanged -= FrameworkElement_SizeChanged;
            pointer.SizeChanged += FrameworkElement_SizeChanged;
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
            // An empty default collection is cleared so that a collection from a style or the
            // template can take effect. A default that already holds items, such as ones added in
            // XAML, is kept. Clearing runs the change callback with whatever the new effective
            // value is.
            if (this.Ranges == this.defaultRanges && this.defaultRanges.Count == 0)
            {
                ClearValue(RangesProperty);
            }
            // If clearing leaves no collection, the default is put back so the property is not
            // null past this point. The callback then resubscribes to it and binds its items.
            if (this.Ranges == null)
            {
                this.Ranges = this.defaultRanges;
            }
            if (this.TickMarks == this.defaultTickMarks && this.defaultTickMarks.Count == 0)
            {
                ClearValue(TickMarksProperty);
            }
            if (this.TickMarks == null)
            {
                this.TickMarks = this.defaultTickMarks;
            }
            if (this.Annotations == this.defaultAnnotations && this.defaultAnnotations.Count == 0)
            {
                ClearValue(AnnotationsProperty);
            }
            if (this.Annotations == null)
            {
                this.Annotations = this.defaultAnnotations;
            }
            if (this.Pointers == this.defaultPointers && this.defaultPointers.Count == 0)
            {
                ClearValue(PointersProperty);
            }
            if (this.Pointers == null)
            {
                this.Pointers = this.defaultPointers;
            }
            // The base template work runs only after all four collections are settled.
            base.OnApplyTemplate();
            // Runs while templateApplied is still false. If it throws, the flag stays false and
            // UpdateVisual is never reached.
            ComponentArt.Win.DataVisualization.Gauges.Licensing.VerifyLicense(this);
            templateApplied = true;
            UpdateVisual();
        }

        /// <summary>
        /// Called when OnThemeUpdated.
        /// </summary>
        public override void OnThemeUpdated()
        {
            base.OnThemeUpdated();
            // Merges the style dictionary for the current Type again so the gauge picks up
            // resources after a theme update.
            SetStyle(this.Type);
        }

        /// <summary>
        /// Gets the default step size.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <returns>The default step size.</returns>
        protected override double GetDefaultStepSize(double minimum, double maximum)
        {
            RadialScale scale = Scale;
            RadialPointerCollection pointers = Pointers;
            // Pointers are tried in collection order, and the first nonzero step size returned by
            // the scale wins. With no scale, no pointers or only zero results, the base step size
            // is used.
            if (scale != null && pointers != null)
            {
                foreach (var pointer in pointers)
                {
                    double stepSize = scale.GetStepSize(pointer, minimum, maximum, 1);
                    if (stepSize != 0)
                    {
                        return stepSize;
                    }
                }
            }
            return base.GetDefaultStepSize(minimum, maximum);
        }

        private void SetStyle(RadialGaugeType type)
        {
            // The key is a fixed prefix plus the enum name, so a Type of Circular looks up
            // "ComponentArt_RadialGauge_Circular".
            string name = "ComponentArt_RadialGauge_" + type.ToString();
            // Nothing happens when the key is missing or when its value is not a
            // ResourceDictionary.
            if (this.Resources.Contains(name))
            {
                ResourceDictionary styles = this.Resources[name] as ResourceDictionary;
                if (styles != null)
                {
                    // The entries are copied into a fresh dictionary, which is merged into this
                    // control's resources. WPF lookup gives later merged dictionaries precedence
                    // over earlier ones, so where keys overlap the most recently applied Type
                    // wins. Each call adds one more merged dictionary.
                    ResourceDictionary copy = new ResourceDictionary();
                    foreach (var key in styles.Keys)
                    {
                        copy.Add(key, styles[key]);
                    }
                    this.Resources.MergedDictionaries.Add(copy);
                    // Reapplying the template lets the newly merged styles take effect.
                    this.ApplyTemplate();
                }
            }
        }

        private void FrameworkElement_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                ((FrameworkElement)e.OldItems[0]).SizeChanged -= FrameworkElement_SizeChanged;
            }
            if (e.NewItems != null)
            {
                ((FrameworkElement)e.NewItems[0]).SizeChanged += FrameworkElement_SizeChanged;
            }
        }

        private void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            // For example, if two pointers each report 200 by 200 in turn, only the first report
            // triggers a rebuild, because the second size equals lastInternalElementSize.
            if (newSize != lastInternalElementSize)
            {
                lastInternalElementSize = newSize;
                RebuildActualsAndColorStops();
            }
        }

        #endregion
    }

    #region RadialRangeCollection class definition

    /// <summary>
    /// Represents a collection of <see cref="RadialRange"/> objects.
    /// </summary>
    public class RadialRangeCollection : FrameworkElementCollection<RadialRange>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadialRangeCollection"/> class.
        /// </summary>
        public RadialRangeCollection()
        {
        }
    }

    #endregion

    #region RadialTickMarkCollection class definition

    /// <summary>
    /// Represents a collection of <see cref="RadialTickMarkGroup"/> objects.
    /// </summary>
    public class RadialTickMarkCollection : FrameworkElementCollection<RadialTickMarkGroup>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadialTickMarkCollection"/> class.
        /// </summary>
        public RadialTickMarkCollection()
        {
        }
    }

    #endregion

    #region RadialAnnotationCollection class definition

    /// <summary>
    /// Represents a collection of <see cref="RadialAnnotationGroup"/> objects.
    /// </summary>
    public class RadialAnnotationCollection : FrameworkElementCollection<RadialAnnotationGroup>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadialAnnotationCollection"/> class.
        /// </summary>
        public RadialAnnotationCollection()
        {
        }
    }

    #endregion

    #region RadialPointerCollection class definition

    /// <summary>
    /// Represents a collection of <see cref="RadialPointer"/> objects.
    /// </summary>
    public class RadialPointerCollection : FrameworkElementCollection<RadialPointer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadialPointerCollection"/> class.
        /// </summary>
        public RadialPointerCollection()
        {
        }
    }

    #endregion
}
